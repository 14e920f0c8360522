using System;

/// <summary>
/// Base stats, abilities, effects and look of a unit.
/// </summary>
[Serializable]
public class UnitPrefab
{
    public string name;
    public float health;
    public int points;
    public int hits;
    public int range;
    public int attacks;
    public int defense;
    public string[] abilities = new string[0];
    public string[] effects = new string[0];
    public int skillPoints;
    public float scale = 1f;
    public UnitLook unitLook = new UnitLook();

    public bool HasSkill(string id)
    {
        return Array.IndexOf(abilities, id) >= 0;
    }
}
