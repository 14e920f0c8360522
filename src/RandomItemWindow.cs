/*
 * Sends a party of campaign units on a paid expedition from a tile and shows its odds, risk and
 * loot. InitTile seeds the party with one unit and registers it with CampainMaster, and clicking
 * another unit replaces the party. Refresh reads the tile's Cost, Block and three Chanse values to
 * draw the chance wheel, the hurt chance and the button state. Explore pays, blocks the tile, may
 * halve the party's health, rolls one to five items by price tier, merges duplicates into the save
 * and the loot panel, then raises the tile's cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomItemWindow : CampainTileWindow
{
    public Text windowName;
    public CampainMoneyText cost;

    public Text BlockTile;
    public Text HurtChance;
    public Image HighChance;
    public Image MediumChance;
    public Image LowChance;
    public Text Chance;
    public List<CampainUnit> units;

    public Button go;

    public TooltipParser ChanceWheel;

    public GameObject resultObj;
    public Text result;

    public Inventory lootInventory;

    internal override void InitTile(CampainTile campainTile)
    {
        resultObj.SetActive(false);
        base.InitTile(campainTile);


        // Only the first campaign unit is taken; the list is then registered with CampainMaster as
        // the party.
        foreach (var u in CampainMaster.Instance.GetCampainUnits())
        {
            units.Add(u);
            break;
        }
        CampainMaster.Instance.RegisterBattleUnits(units);
        Refresh();
    }


    void Refresh()
    {
        cost.amount = campainTile.tileData.GetInt("Cost");
        BlockTile.text = campainTile.tileData.GetInt("Block").ToString();

        float S = campainTile.tileData.GetInt("Chanse_S");
        float M = campainTile.tileData.GetInt("Chanse_M");
        float L = campainTile.tileData.GetInt("Chanse_L");
        float chanse = L + M + S;

        // The images are stacked fills: with S 50, M 30 and L 20 the high image fills 0.2, the
        // medium one 0.5 and the low one the whole circle, giving bands of 20%, 30% and 50%.
        HighChance.fillAmount = (L / chanse);
        MediumChance.fillAmount = (L / chanse) + (M / chanse);
        LowChance.fillAmount = 1;

        Chance.text = Parse("#green=" + Mathf.Round(L / chanse * 100) + "%#\n#yellow=" + Mathf.Round(M / chanse * 100) + "%#\n#red=" + Mathf.Round(S / chanse * 100) + "%#");
        ChanceWheel.tooltip = "Chance gets the most valuable items: #green=" + Mathf.Round(L / chanse * 100) + "%#\n" + "Chance gets mediocre items: #yellow=" + Mathf.Round(M / chanse * 100) + "%#\n" + "Chance get not expensive items: #red=" + Mathf.Round(S / chanse * 100) + "%#\n\nYou can get multiple items.";

        windowName.text = campainTile.tileData.GetString("Name");
        CampainMaster.Instance.RefreshUnits();
        // Exploring needs the tile's cost in gold, at least one unit and a tile that is not
        // blocked.
        go.interactable = SaveManager.Instance.HasMoney(campainTile.tileData.GetInt("Cost")) && units.Count > 0 && !campainTile.IsBlocked();

        HurtChance.text = "0";

        if (units.Count > 0)
        {
            HurtChance.text = GetHurtChance().ToString() + "%";
        }
    }

    int GetHurtChance()
    {
        // Half of the first unit's defense gap from 100, rounded: defense 30 gives 35%.
        return (int)Mathf.Round((100 - units[0].unit.UnitPrefab.defense) / 2f);
    }

    /// <summary>
    /// Clicking a campaign unit makes it the only member of the party.
    /// </summary>
    public override void ClickEvent(CampainUnit campainUnit)
    {
        RegisterUnit(campainUnit);
    }

    void RegisterUnit(CampainUnit campainUnit)
    {
        units.Clear();
        units.Add(campainUnit);
        Refresh();
    }

    public void Explore()
    {
        SaveManager.Instance.SubMoney(campainTile.tileData.GetInt("Cost"));
        campainTile.Block(campainTile.tileData.GetInt("Block"));

        if (UnityEngine.Random.Range(0, 100) < GetHurtChance())
        {
            foreach (var u in units)
            {
                // Each hurt unit loses half its health but never drops below 1.
                u.unit.UnitState.health = Mathf.Max(1f, u.unit.UnitState.health / 2f);
            }

            result.text = units[0].unit.UnitPrefab.name + " and others were hurt during this expedition to the mine." +
                "Their health is now lower, and they need medical care.";
            result.color = Color.red;
        }
        else
        {
            result.text = "The expedition was a huge success. Miners dig through tons of rocks to find this item. " +
              units[0].unit.UnitPrefab.name + " transported it to your guild hall.";
            result.color = Color.green;
        }

        int roll = UnityEngine.Random.Range(0, 100);
        float S = campainTile.tileData.GetInt("Chanse_S");
        float M = campainTile.tileData.GetInt("Chanse_M");
        float L = campainTile.tileData.GetInt("Chanse_L");
        // The integer Random.Range excludes its upper bound, so a roll of 60 picks 1 to 29 items,
        // capped at 5.
        int itemCount = Mathf.Min(5, UnityEngine.Random.Range(1, roll / 2));

        List<ItemJar> loot = new List<ItemJar>();

        for (int i = 0; i < itemCount; i++)
        {
            roll = UnityEngine.Random.Range(0, 100);
            // The raw Chanse values are compared with a 0–99 roll: with L 20 and M 30, rolls 0–19
            // pick items priced over 50, 20–49 items priced over 20 up to 50, and the rest items
            // priced 20 or less, except that an empty loot list also takes the middle tier.
            if (roll < L)
            {
                List<Item> found = Database.Instance.items.FindAll(x => x.price > 50 && x.Generatable);
                loot.Add(new ItemJar(found[UnityEngine.Random.Range(0, found.Count)].id,1));
            }
            else if (roll < L + M || loot.Count == 0)
            {
                List<Item> found = Database.Instance.items.FindAll(x => x.price > 20 && x.price <= 50 && x.Generatable);
                loot.Add(new ItemJar(found[UnityEngine.Random.Range(0, found.Count)].id,1));
            }
            else
            {
                List<Item> found = Database.Instance.items.FindAll(x => x.price <= 20 && x.Generatable);
                loot.Add(new ItemJar(found[UnityEngine.Random.Range(0, found.Count)].id,1));
            }
        }

        List<ItemJar> cloned = new List<ItemJar>();

        // Entries already present are folded into the first jar with the same id by adding their
        // amount.
        foreach(ItemJar item in loot)
        {
            if (cloned.Contains(item))
            {
                cloned.Find(x => x.id == item.id).amount += item.amount;
                continue;
            }
            cloned.Add(item);
        }

        foreach(ItemJar item in cloned)
        {
            SaveManager.Instance.GetSave().AddItem(item);
        }

        lootInventory.SetItems(cloned);
        resultObj.SetActive(true);
        CampainMaster.Instance.HideUnitList();
        // Each expedition raises the tile's price by 5 before the window redraws.
        campainTile.tileData.Set("Cost", campainTile.tileData.GetInt("Cost") + 5);
        // A new seed for the tile, so the next expedition rolls its own hurt and loot.
        RefreshSeed();
        Refresh();
        SaveManager.Instance.UnlockAchivments(Achievement.DWARF_LIFE);
    }

    /// <summary>
    /// Hides the loot panel before closing the window.
    /// </summary>
    public void CloseReword()
    {
        resultObj.SetActive(false);
        CloseWindow();
    }
}
