using System;
using UnityEngine;

/// <summary>
/// A skill row of the Database, keyed by the ability or effect id.
/// </summary>
[Serializable]
public class Skill
{
    public string id;
    public string name;
    public string description;
    public Sprite icon;
    public bool Active;
    /// <summary>
    /// Permanent stat upgrade: raises attribute by Amount.
    /// </summary>
    public bool Neverending;
    public Unit.Type unitType = Unit.Type.All;
    public bool ItemUsable;
    public int pointsRequired = 1;
    public Unit.Attribute attribute;
    public int Amount;
}
