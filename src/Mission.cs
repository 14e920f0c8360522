using System;
using System.Collections.Generic;

/// <summary>
/// A battle offered in the campaign: where, against whom, and for which reword.
/// </summary>
[Serializable]
public class Mission
{
    public enum Place
    {
        Home,
        Plains,
        Snow,
        Vulcanic,
        Water,
        Desert
    }

    public enum Type
    {
        Regural,
        Boss,
        Event,
        Raid,
        Conquest,
        ConquestTile
    }

    public string title;
    public string description;
    public Reword reword;
    public List<Unit> enemies;
    public Type type;
    public Place place;
    public BattleRunner.BATTLE_TYPE battle;
    public MissionGenerator.Dificulty dificulty;
    public int ID;
    public int TTL;

    public Mission(string title, string description, Reword reword)
    {
        this.title = title;
        this.description = description;
        this.reword = reword;
        enemies = new List<Unit>();
    }

    /// <summary>
    /// Sum of the enemies' mission costs.
    /// </summary>
    public int GetTeamCost(Save save = null)
    {
        float cost = 0;
        foreach (Unit enemy in enemies)
        {
            cost += enemy.GetCostInMission(save);
        }
        return (int)cost;
    }

    /// <summary>
    /// Listing priority: conquest, then boss, then event, then the rest.
    /// </summary>
    public int GetSort()
    {
        switch (type)
        {
            case Type.Conquest:
                return 3;
            case Type.Boss:
                return 2;
            case Type.Event:
                return 1;
        }
        return 0;
    }
}
