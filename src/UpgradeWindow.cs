using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Castle, temple and training field: the selected unit spends skill points on skills and stat
/// upgrades. An upgrade blocks the tile for a turn.
/// </summary>
public class UpgradeWindow : CampainTileWindow, IUnitSelectorCaller
{
    public Text WindowName;
    public Text skillPoints;
    public UnitsSelector unitsSelector;
    public GameObject abilityPrefab;
    public Transform abilityParent;

    /// <summary>
    /// A tile with a "type" value teaches only units of that type; otherwise every unit.
    /// </summary>
    internal override void InitTile(CampainTile campainTile)
    {
        base.InitTile(campainTile);
        unitsSelector.unitSelectorCaller = this;
        WindowName.text = campainTile.tileData.building.name;
        List<Unit> units = SaveManager.Instance.GetSave().units;
        if (campainTile.tileData.HasInt("type"))
        {
            Unit.Type type = (Unit.Type)campainTile.tileData.GetInt("type");
            units = units.FindAll(x => x.type == type);
        }
        Inventory.Clear(abilityParent, abilityPrefab);
        skillPoints.text = "";
        unitsSelector.Init(units);
    }

    /// <summary>
    /// Lists the skills of the unit's type with a row each (named by skill id). Skills whose
    /// permission exists but is not in the save yet are shown as not discovered.
    /// </summary>
    public void Refresh(Unit selected)
    {
        CampainMaster.Instance.SetSelectedUnit(selected);
        skillPoints.text = selected.UnitPrefab.skillPoints.ToString();
        Inventory.Clear(abilityParent, abilityPrefab);
        Save save = SaveManager.Instance.GetSave();
        foreach (Skill skill in Database.Instance.Skills)
        {
            if (skill.id.Length == 0 || !(skill.Active || skill.Neverending) || (skill.unitType != Unit.Type.All && skill.unitType != selected.type))
            {
                continue;
            }
            GameObject obj = Instantiate(abilityPrefab, abilityParent);
            obj.name = skill.id;
            obj.SetActive(true);
            AbilityList row = obj.GetComponent<AbilityList>();
            row.window = this;
            row.SetSkill(skill);
            Permission permission = new Permission(skill.id) { type = Permission.Type.SKILL };
            if (Database.Instance.Permissions.Contains(permission) && !save.permissions.Contains(permission))
            {
                row.NotDiscovered();
            }
            row.Refresh(selected, IsBlocked());
        }
    }

    /// <summary>
    /// Pays the skill's points; a stat upgrade raises the stat up to its cap, any other skill is
    /// added to the unit's abilities.
    /// </summary>
    public void Add(Skill skill)
    {
        Unit unit = unitsSelector.GetSelected();
        unit.UnitPrefab.skillPoints -= skill.pointsRequired;
        if (skill.Neverending)
        {
            Raise(unit, skill.attribute, skill.Amount);
        }
        else
        {
            List<string> abilities = new List<string>(unit.UnitPrefab.abilities);
            abilities.Add(skill.id);
            unit.UnitPrefab.abilities = abilities.ToArray();
        }
        MusicMaster.Instance.PlaySet("success");
        SaveManager.Instance.UnlockAchivments(Achievement.TEACHER);
        Block(1);
        Refresh(unit);
        CampainMaster.Instance.Refresh();
    }

    /// <summary>
    /// The caps are those at which the upgrade rows count the skill as owned.
    /// </summary>
    private static void Raise(Unit unit, Unit.Attribute attribute, int amount)
    {
        UnitPrefab prefab = unit.UnitPrefab;
        switch (attribute)
        {
            case Unit.Attribute.Attack:
                prefab.hits = Mathf.Min(prefab.hits + amount, 30);
                break;
            case Unit.Attribute.Health:
                float health = Mathf.Min(prefab.health + amount, 50);
                unit.UnitState.health += health - prefab.health;
                prefab.health = health;
                break;
            case Unit.Attribute.Defense:
                prefab.defense = Mathf.Min(prefab.defense + amount, 100);
                break;
            case Unit.Attribute.Points:
                prefab.points = Mathf.Min(prefab.points + amount, 20);
                break;
            case Unit.Attribute.Attacks:
            case Unit.Attribute.MaxAttacks:
                prefab.attacks = Mathf.Min(prefab.attacks + amount, 3);
                break;
            case Unit.Attribute.Range:
                prefab.range = Mathf.Min(prefab.range + amount, 15);
                break;
        }
    }
}
