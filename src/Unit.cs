/*
 * Serializable unit record that pairs a type with prefab stats and saved state. It derives a
 * recruitment cost, a mission cost and a sort score from those stats. Reset and BoostToMinimum
 * write directly to the prefab stats.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Unit : BaseSaveItem
{
    public enum Type { Soldier, Archer, Mage, Boss, None, All}
    public enum EnemyType {None, Soldier, Week_Soldier, Strong_Soldier, Pusher, Quick_Soldier, Archer, Week_Archer, Strong_Archer, Double_Shotter, Mage, Week_Mage, Strong_Mage, Fire_Mage, Buff_Mage, Curse_Mage}
    public enum Attribute {Health, Attack, Attacks, Defense, Points, Range, MaxAttacks}
    public UnitPrefab UnitPrefab;
    public UnitState UnitState;
    public Type type;
    public int ID;
    public int Uses;
    public bool LastInBattle;
    public bool Important;
    public bool LastSelected;

    public Unit(Type type, UnitPrefab unitPrefab, UnitState unitState = null)
    {
        this.type = type;
        this.UnitPrefab = unitPrefab;
        this.UnitState = unitState;
        this.InitLists();
    }

    protected override void InitSave()
    {
    }

    public float GetCost()
    {
        // Weighted sum of the prefab stats, halved. Health 5, points 2, hits 1, defense 0, attacks
        // 1 and no abilities give (1+10+6+10+0+15+0)/2 = 21.
        return ((
            1 +
            this.UnitPrefab.health * 2 +
            this.UnitPrefab.points * 3 +
            this.UnitPrefab.hits * 10 +
            this.UnitPrefab.defense +
            this.UnitPrefab.attacks * 15 +
            this.UnitPrefab.abilities.Length * 6) / 2);
    }

    public float GetSort()
    {
        // LastSelected adds 100000 and LastInBattle adds 10000, so both outrank uses (100 each)
        // and the health-scaled cost. UnitState must be set for this to work.
        return Uses * 100 + GetCost() * (this.UnitState.health / this.UnitPrefab.health) + (LastInBattle ? 10000 : 0) + (LastSelected ? 100000 : 0);
    }

    /// <summary>
    /// Archers add 5 and Mages add 10 to the base cost; other types add nothing.
    /// </summary>
    public float GetCostInMission(Save save = null)
    {
        int additionalCost = 0;
        switch (this.type)
        {
            case Type.Archer:
                additionalCost = 5;
                break;
            case Type.Mage:
                additionalCost = 10;
                break;
        }
        return additionalCost + GetCost();
    }

    /// <summary>
    /// Overwrites the prefab with baseline stats: health 5, points 2, hits 1, range 1, attacks 1,
    /// defense 0.
    /// </summary>
    internal void Reset()
    {
        this.UnitPrefab.health = 5;
        this.UnitPrefab.points = 2; 
        this.UnitPrefab.hits = 1;
        this.UnitPrefab.range = 1;
        this.UnitPrefab.attacks = 1;
        this.UnitPrefab.defense = 0;
    }

    /// <summary>
    /// Raises points to at least 2. Archers and Mages get range at least 3, and every other type is
    /// set to range 1, even if its range was higher.
    /// </summary>
    internal void BoostToMinimum()
    {
        this.UnitPrefab.points = Math.Max(this.UnitPrefab.points, 2);
        if(type == Type.Archer || type == Type.Mage)
        {
            this.UnitPrefab.range = Math.Max(this.UnitPrefab.range, 3);
        }else
        {
            this.UnitPrefab.range = 1;
        }
    }
}
