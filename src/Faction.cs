/// <summary>
/// Serializable pairing of a faction name with its side; the constructor leaves type at Player.
/// </summary>
[System.Serializable]
public class Faction
{
    /// <summary>
    /// Friend reuses Player's value, so the two compare equal.
    /// </summary>
    public enum Type { Player, Enemy, None, Friend = Player }
    public string Name;
    public Type type;

    public Faction(string name)
    {
        Name = name;
    }
}
