using System;
using UnityEngine;

/// <summary>
/// An item row of the Database; data holds its use values (heal, effect, amount, ability, sound...).
/// </summary>
[Serializable]
public class Item
{
    /// <summary>
    /// Other items (map, gem, poison) have no use in battle and are only consumed there.
    /// </summary>
    public enum Type
    {
        Potion,
        Effect,
        PotionEffect,
        Skill,
        Other
    }

    public string id;
    public string name;
    public string description;
    public Sprite icon;
    public Type type;
    public BaseSaveItem data;
    public int price;
    public bool Generatable = true;

    /// <summary>
    /// Traders pay half the price.
    /// </summary>
    public int GetSellPrice()
    {
        return price / 2;
    }
}
