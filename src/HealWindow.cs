/*
 * Lists the player's saved units that are below full health, lets one be picked through a
 * UnitsSelector, and pays to restore it. InitTile wires this window as the selector's caller and
 * builds the list, and the selected unit feeds Refresh(Unit), which updates the bar, price and
 * button. After Heal the list is rebuilt, so the healed unit drops out, and the "no" panel
 * replaces the content once no one is hurt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealWindow : CampainTileWindow, IUnitSelectorCaller
{
    public CampainMoneyText unitCost;
    List<Unit> units;

    public Text WindowName;

    public Button heal;
    public GameObject content;
    public GameObject no;

    public Image progress;
    public Text healthInfo;

    public UnitsSelector unitsSelector;

    internal override void InitTile(CampainTile campainTile)
    {
        base.InitTile(campainTile);
        unitsSelector.unitSelectorCaller = this;
        content.SetActive(true);
        no.SetActive(false);
        WindowName.text = campainTile.tileData.GetString("name");
        GenerateUnits();
    }

    void GenerateUnits()
    {
        // Only units whose current health is below their prefab's health are kept.
        units = SaveManager.Instance.GetSave().units.FindAll(x => x.UnitState.health < x.UnitPrefab.health);

        if (units.Count == 0)
        {
            NoUnits();
            return;
        }

        unitsSelector.Init(units);
    }

    void NoUnits()
    {
        content.SetActive(false);
        no.SetActive(true);
    }

    public void Refresh(Unit selected)
    {
        progress.fillAmount = selected.UnitState.health / selected.UnitPrefab.health;
        healthInfo.text = Math.Round(selected.UnitState.health, 2) + " / " + Math.Round(selected.UnitPrefab.health, 2);
        unitCost.amount = GetCost();
        // The button also stays off at cost 0, which GetCost returns for a unit already at full
        // health.
        heal.interactable = SaveManager.Instance.HasMoney(GetCost()) && GetCost() > 0 && !IsBlocked();
    }

    int GetCost()
    {
        Unit target = unitsSelector.GetSelected();

        if(target.UnitPrefab.health == target.UnitState.health)
        {
            return 0;
        }

        // The missing health is truncated to an int before halving, then tripled with a floor of
        // 1: prefab 100 and current 91.5 give 8 / 2 = 4, so 12 gold; current 99 gives 1 / 2 = 0,
        // raised to 1, so 3.
        int cost = (int)(target.UnitPrefab.health - target.UnitState.health) / 2;
        return Math.Max(1, cost) * 3;
    }

    public void Heal()
    {
        Unit u = unitsSelector.GetSelected();

        if (SaveManager.Instance.HasMoney(GetCost()) && u != null && GetCost() > 0)
        {
            SaveManager.Instance.SubMoney(GetCost());
            MusicMaster.Instance.PlaySet("heal");
            u.UnitState.health = u.UnitPrefab.health;
            Refresh();
            CampainMaster.Instance.Refresh(true);
        }
    }

    void Refresh()
    {
        GenerateUnits();
    }
}
