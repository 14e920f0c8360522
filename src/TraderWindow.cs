/*
 * Runs a two-way shop between the player's saved items and gold and the tile's item list and
 * "Gold" value. Both Inventory panels report clicks and hovers to this window, which tells them
 * apart by id. A click on the player's side sells at the sell price and one on the trader's side
 * buys at the full price, each moving gold and one item across before Refresh redraws both sides
 * and Animate replays the trade panel. Hovering shows the price on the matching side, and IsActive
 * decides which items can be traded at all.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TraderWindow : CampainTileWindow, IInventoryReciever
{
    public Inventory playerInventory;
    public Inventory traderInventory;

    public Text playerGold;
    public Text traderGold;
    public Text traderName;

    public GameObject tradeObject;
    public GameObject tradeObjectLeft;
    public GameObject tradeObjectRight;
    public Text tradeCost;
    public Text tradeInfo;
    public Color sellColor = Color.yellow;
    public Color buyColor = Color.red;

    void Awake()
    {
        // Registering here routes both panels' events to this window.
        playerInventory.reciever = this;
        traderInventory.reciever = this;
    }

    internal override void InitTile(CampainTile campainTile)
    {
        base.InitTile(campainTile);
        traderName.text = campainTile.tileData.GetString("Name");
        Refresh();
    }

    void Refresh()
    {
        playerGold.text = SaveManager.Instance.GetSave().Gold.ToString();
        traderGold.text = campainTile.tileData.GetInt("Gold").ToString();
        playerInventory.SetItems(SaveManager.Instance.GetSave().items);
        InitTrader();
        CampainMaster.Instance.HideTooltip();
        tradeObject.SetActive(false);
    }

    void InitTrader()
    {
        traderInventory.SetItems(campainTile.tileData.items);
    }

    public void OnInventoryClick(Inventory inventory, ItemControl itemControl)
    {
        switch (inventory.id)
        {
            case "player":
                SellItem(itemControl);
                break;
            case "trader":
                BuyItem(itemControl);
                Tutorial.InfoChain("trader_buy", "You just buy your first #yellow=item#. All items in your possessions you can find in your #yellow=guild#.", false, TutorialStep.Servant.Helpfull);
                break;
            default:
                // Only the ids "player" and "trader" are handled; any other id throws.
                throw new Exception("No trader of this ID: " + inventory.id);
        }
    }

    public void Animate()
    {
        // Refresh has just hidden the trade panel; it is shown again for its animation.
        tradeObject.SetActive(true);
        tradeObject.GetComponent<Animation>().Play();
    }

    void SellItem(ItemControl itemControl)
    {
        int cost = itemControl.ItemFromDB.GetSellPrice();
        // A sale goes through only if the trader holds enough gold for the sell price; that gold
        // moves from the tile's "Gold" value to the player and the item from the save to the
        // tile's items.
        if (campainTile.tileData.GetInt("Gold") >= cost)
        {
            MusicMaster.Instance.PlaySet("coin");
            SaveManager.Instance.AddMoney(cost);
            SaveManager.Instance.GetSave().SubItem(itemControl.ItemFromDB, 1);
            campainTile.tileData.AddItem(itemControl.ItemFromDB, 1);
            campainTile.tileData.Set("Gold", campainTile.tileData.GetInt("Gold") - cost);
            Refresh();
            Animate();
            SaveManager.Instance.UnlockAchivments(Achievement.SELL_ITEM);
        }
        else
        {
            MusicMaster.Instance.PlaySet("error");
            // A failed sale shows the price with no side panel.
            SetInfo("No money", cost.ToString(), buyColor, "none");
        }
    }

    void BuyItem(ItemControl itemControl)
    {
        int cost = itemControl.ItemFromDB.price;
        // Buying uses the full price, which goes from the player to the trader's gold while the
        // item moves into the save.
        if (SaveManager.Instance.HasMoney(cost))
        {
            MusicMaster.Instance.PlaySet("coin");
            SaveManager.Instance.SubMoney(cost);
            SaveManager.Instance.GetSave().AddItem(itemControl.ItemFromDB, 1);
            campainTile.tileData.SubItem(itemControl.ItemFromDB, 1);
            campainTile.tileData.Set("Gold", campainTile.tileData.GetInt("Gold") + cost);
            Refresh();
            Animate();
            SaveManager.Instance.UnlockAchivments(Achievement.BUY_ITEM);
        }
        else
        {
            MusicMaster.Instance.PlaySet("error");
            tradeObject.GetComponent<Animation>().Play();
            SetInfo("No money", itemControl.ItemFromDB.price.ToString(), buyColor, "none");
        }
    }

    public void OnInventoryHoverIn(Inventory inventory, ItemControl itemControl)
    {
        if (inventory.id == "player")
        {
            SetInfo("Sell", itemControl.ItemFromDB.GetSellPrice().ToString(), sellColor, "left");
        }
        if (inventory.id == "trader")
        {
            SetInfo("Buy", itemControl.ItemFromDB.price.ToString(), buyColor, "right");
        }
        // The trade panel becomes visible on any hover, and leaving an item hides it again.
        tradeObject.SetActive(true);
    }

    /// <summary>
    /// Both side panels are hidden first and only the one named by type is shown, so "none" leaves
    /// both hidden.
    /// </summary>
    void SetInfo(string info, string cost, Color color, string type = "none")
    {
        tradeObjectLeft.SetActive(false);
        tradeObjectRight.SetActive(false);

        if (type == "left")
        {
            tradeObjectLeft.SetActive(true);
        }
        else if (type == "right")
        {
            tradeObjectRight.SetActive(true);
        }

        tradeCost.text = cost;
        tradeInfo.text = info;
        tradeCost.color = color;
        tradeInfo.color = color;
    }

    public void OnInventoryHoverOut(Inventory inventory, ItemControl itemControl)
    {
        tradeObject.SetActive(false);
    }

    public bool IsActive(Inventory inventory, ItemControl itemControl)
    {
        // Trader items are enabled when the player can pay their price, player items when the
        // trader's gold covers their sell price.
        return (inventory.id == "trader") ? SaveManager.Instance.HasMoney(itemControl.ItemFromDB.price) :
                campainTile.tileData.GetInt("Gold") >= itemControl.ItemFromDB.GetSellPrice();
    }
}
