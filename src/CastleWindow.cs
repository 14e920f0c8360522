/*
 * Shows, on a castle tile, the next building plan that a boss expedition could earn, and lets the
 * player pay to start that expedition. InitTile first resets the icon, name and button to a
 * no-more-buildings state. It then asks a MissionGenerator, created once and reused on later
 * openings, for the next building permission and fills in that building's details. The expedition
 * button is enabled only when a building was found, the save allows a boss mission and enough gold
 * is held. Otherwise the panel is dimmed and a tooltip explains the wait, a ready boss mission or
 * a preparation in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class CastleWindow : CampainTileWindow, IInventoryReciever
{
    public CampainMoneyText unitCost;

    public Button MakeBossButton;

    public GameObject noMoreMissions;

    /// <summary>
    /// Boss cost captured in InitTile; MakeBossFight subtracts this stored value.
    /// </summary>
    public int cost;

    public Image buildingIcon;

    public Sprite defaultIcon;

    public TooltipParser iconTooltip;

    public Text buildingName;

    public Inventory inventory;

    public Text buildingDescription;
    public CanvasGroup ExpeditionGroup;
    public GameObject NoExpeditionInfo;
    public Text NoExpeditionInfoText;

    private MissionGenerator missionGenerator;

    private void Start()
    {
        // Registers this window to receive the inventory's callbacks.
        inventory.reciever = this;
    }

    internal override void InitTile(CampainTile campainTile)
    {
        base.InitTile(campainTile);

        cost = SaveManager.Instance.GetBossCost();
        unitCost.amount = cost;

        // These defaults are set before the lookup, so a missing permission or building leaves the
        // no-more-buildings state showing.
        MakeBossButton.gameObject.SetActive(true);
        MakeBossButton.interactable = false;

        buildingIcon.sprite = defaultIcon;
        string tootlip = "There is no more expeditions to make!";
        iconTooltip.tooltip = tootlip;

        buildingName.text = "No more buildings";

        inventory.SetItems(SaveManager.Instance.GetSave().items);

        // The generator is built from the save on the first opening and kept for later ones.
        if (missionGenerator == null)
        {
            missionGenerator = new MissionGenerator(SaveManager.Instance.GetSave());
        }

        var buildingPermission = missionGenerator.GetNextPermission(Permission.Type.BUILDING);

        if (buildingPermission != null)
        {
            noMoreMissions.SetActive(false);

            var building = Database.Instance.Buildings.Find(x => x.id == buildingPermission.id);

            if (building != null)
            {
                buildingIcon.sprite = building.icon;
                tootlip = "#green=" + building.name + "#\n\n" + building.description;
                iconTooltip.tooltip = tootlip;
                buildingDescription.text = Parse(building.description);
                buildingName.text = building.name;
            }

            // A found building is required here as well, because the enabled branch's tooltip uses
            // its name.
            if (building != null && SaveManager.Instance.CanBuyBossMission())
            {
                if(SaveManager.Instance.HasMoney(SaveManager.Instance.GetBossCost()))
                {
                    MakeBossButton.interactable = true;
                } else
                {
                    MakeBossButton.interactable = false;
                }

                ExpeditionGroup.alpha = 1.0f;

                var tip = "You can prerere expedition for " + building.name + " building plan";
                MakeBossButton.GetComponent<TooltipParser>().tooltip = tip;

                NoExpeditionInfo.SetActive(false);
            }
            else
            {
                ExpeditionGroup.alpha = 0.4f;

                NoExpeditionInfo.SetActive(true);

                // The wait is clamped at zero, so a counter that has run past zero shows 0 turns.
                // The checks below override this tip in order: first an existing Boss mission in
                // the save, then a current AddBossFight event, which wins if both hold.
                var tip = "To prepare an expedition you #red=cannot host any events# and wait #yellow=" + Mathf.Max(0, SaveManager.Instance.GetSave().TurnToNextBossMission) + "# turns. \nEstimating cost will be #yellow=" + cost + " gold#";
                if(SaveManager.Instance.GetSave().missions.Find(x => x.type == Mission.Type.Boss) != null)
                {
                    tip = "#green=You are ready for expedition! Go to missions window to see more.#";
                }

                if (SaveManager.Instance.HasEvent() && SaveManager.Instance.GetEvent().type == CampainEvent.Type.AddBossFight)
                {
                    tip = "#yellow=You currently prepering for expedition!#";
                }

                MakeBossButton.GetComponent<TooltipParser>().tooltip = tip;

                NoExpeditionInfoText.text = Parse(tip);
            }
        }
        else
        {
            // Shown only when the generator returns no building permission; the button stays
            // disabled from the reset above.
            noMoreMissions.SetActive(true);
        }
    }

    public void MakeBossFight()
    {
        // The money check uses the current boss cost, while the amount taken is the cost stored by
        // InitTile. The boss event is added and the counter raised before the windows close and
        // the campaign refreshes.
        if (SaveManager.Instance.HasMoney(SaveManager.Instance.GetBossCost()))
        {
            SaveManager.Instance.SubMoney(cost);
            SaveManager.Instance.AdBossEvent();
            SaveManager.Instance.IncBossBost();
            CampainMaster.Instance.HideWindows();
            CampainMaster.Instance.Refresh(false);
            MusicMaster.Instance.PlaySet("success", 1.0f);
        }
    }

    public void OnInventoryClick(Inventory inventory, ItemControl itemControl)
    {
        
    }

    public void OnInventoryHoverIn(Inventory inventory, ItemControl itemControl)
    {
        
    }

    public void OnInventoryHoverOut(Inventory inventory, ItemControl itemControl)
    {
        
    }

    /// <summary>
    /// Every inventory item is reported as active; the click and hover callbacks above do nothing.
    /// </summary>
    public bool IsActive(Inventory inventory, ItemControl itemControl)
    {
        return true;
    }
}
