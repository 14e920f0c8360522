/// <summary>
/// Serializable integer counters for battle results, damage and lost health.
/// </summary>
[System.Serializable]
public class Statistics
{
    public int Battles;
    public int WinBattles;
    public int LostBattles;
    public int Damage;
    public int LostHealth;
}
