using System;

/// <summary>
/// Current health and points of a unit; points -1 means start the battle with full points.
/// </summary>
[Serializable]
public class UnitState
{
    public float health;
    public int points = -1;
}
