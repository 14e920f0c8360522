/*
 * Holds one serializable campaign event: its kind, optional target, outcome texts and a countdown
 * that NeedExecute reports as due once it drops to zero or below.
 */
using System;
using UnityEngine;

[Serializable]
public class CampainEvent
{
    public enum Type
    {
        Basic,
        TileDestroy,
        UnitDestroy,
        AddBossFight
    }
    public enum TargetType
    {
        None,
        Tile,
        Unit
    }

    public string eventName;
    public int countdown = 1;
    public int time = 1;
    public string win;
    public string lose;
    public int targetId = 0;
    public Type type = Type.Basic;

    public string Description = "";
    public string Title = "";
    public TargetType targetType = TargetType.None;
    public bool isPositive = false;

    /// <summary>
    /// The constructor copies countdown into time as well, so both start equal; for example,
    /// countdown 3 gives time 3.
    /// </summary>
    public CampainEvent(Type type, string eventName, int countdown = 1)
    {
        this.type = type;
        this.eventName = eventName;
        this.countdown = countdown;
        this.time = countdown;
    }

    internal bool NeedExecute()
    {
        return countdown <= 0;
    }
}
