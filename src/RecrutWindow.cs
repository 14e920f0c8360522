/*
 * Offers a set of freshly made units of one type for hire from a tile. InitTile reads the tile's
 * cost, amount, type and name, then GenerateUnits builds that many units and hands them to a
 * UnitsSelector, which reports the chosen one to Refresh(Unit). Refresh prices the unit, enables
 * the button and rebuilds the skill icons, and AddSolider hires it, charges the price, blocks the
 * tile and renews its seed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecrutWindow : CampainTileWindow, IUnitSelectorCaller
{
    public CampainMoneyText unitCost;
    private int cost;
    public GameObject unitsContent;
    List<Unit> unitsToRecrut;
    Unit.Type type;
    private int amount = 4;

    public Text WindowName;

    public Button Recrut;
    public Text infoText;

    public GameObject skillParent;
    public GameObject skillPrefab;

    public UnitsSelector unitsSelector;

    internal override void InitTile(CampainTile campainTile)
    {
        base.InitTile(campainTile);
        unitsSelector.unitSelectorCaller = this;
        SetCost(campainTile.tileData.GetInt("cost"));
        amount = campainTile.tileData.GetInt("amount");
        type = (Unit.Type)campainTile.tileData.GetInt("type");
        WindowName.text = campainTile.tileData.GetString("name");
        GenerateUnits();
    }

    void GenerateUnits()
    {
        UnitPrefabs unitPrefab = new UnitPrefabs(SaveManager.Instance.GetSave());

        // Soldiers, archers and mages have their own base value and any other type uses 200; the
        // save's turn count is added and the total is passed to MakeUnit for every unit.
        int baseCost = 200;
        switch (type)
        {
            case Unit.Type.Soldier:
                baseCost = 95;
                break;
            case Unit.Type.Archer:
                baseCost = 120;
                break;
            case Unit.Type.Mage:
                baseCost = 130;
                break;
        }
        int level = SaveManager.Instance.GetSave().Turns;

        unitsToRecrut = new List<Unit>();
        for (int i = 0; i < amount; i++)
        {
            unitsToRecrut.Add(unitPrefab.MakeUnit(type, baseCost + level));
        }

        unitsSelector.Init(unitsToRecrut);
    }

    public void SetCost(int cost = 10)
    {
        this.cost = cost;
        unitCost.amount = cost;
    }

    public void SetCost(Unit unit)
    {
        // The tile's cost plus the unit's own cost, scaled and truncated: tile 10 and unit 150
        // give 160 * 0.7 = 112.
        float cost = campainTile.tileData.GetInt("cost");
        cost += unit.GetCost();
        SetCost((int)(cost * 0.7f)); // 30% recruit discount.
    }

    public void Refresh(Unit selected)
    {
        SetCost(selected);
        Recrut.interactable = SaveManager.Instance.HasMoney(cost) && !IsBlocked();

        // The selected unit is also passed to CampainMaster.
        CampainMaster.Instance.SetSelectedUnit(selected);

        infoText.text = Parse("You can here recruit #yellow=" + selected.type.ToString() + "#.");

        // Old skill icons are destroyed before the selected unit's skills are shown.
        for (int i = 0; i < skillParent.transform.childCount; i++)
        {
            Destroy(skillParent.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < selected.UnitPrefab.abilities.Length; i++)
        {
            Skill skill = Database.Instance.Skills.Find(x => x.id == selected.UnitPrefab.abilities[i]);

            // Abilities with no matching database skill, or whose skill is not active, get no
            // icon.
            if (skill == null || !skill.Active)
            {
                continue;
            }

            var o = Instantiate(skillPrefab, skillParent.transform);
            o.GetComponent<SkillDisplayer>().SetSkill(skill);
        }
    }

    public void AddSolider()
    {
        // Hiring needs both the money for the current price and a selected unit.
        if (SaveManager.Instance.HasMoney(cost) && unitsSelector.GetSelected() != null)
        {
            MusicMaster.Instance.PlaySet("recrut");
            CampainMaster.Instance.AddUnit(unitsSelector.GetSelected());
            CampainMaster.Instance.HideWindows();
            SaveManager.Instance.SubMoney(cost);
            Block(1);
            RefreshSeed();
        }
    }
}
