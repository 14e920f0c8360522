using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building row of the Database; data and items are the defaults copied onto a tile that gets it.
/// </summary>
[Serializable]
public class Building
{
    public enum Type
    {
        Nothing,
        Empty,
        Guild,
        EnemyGuild,
        Camp,
        Castle,
        Temple,
        TrainingField,
        Villiage,
        City,
        MageGuild,
        Infirmary,
        Inn,
        Smithy,
        Henge,
        LocalVendor,
        Mine,
        MountainMine
    }

    public string id;
    public string name;
    public string description;
    public Sprite icon;
    public Type type;
    public int cost;
    public int sort;
    public BaseSaveItem data;
    public List<ItemJar> items;

    /// <summary>
    /// Building on enemy territory costs a tenth of the price.
    /// </summary>
    public int GetCost()
    {
        return SaveManager.Instance.IsConquesting() ? cost / 10 : cost;
    }
}
