/*
 * Runs the campaign map scene and keeps it in step with the save held by SaveManager.Instance.
 * Awake collects the tiles tagged "Tile", seeds a just-started save by randomly toggling tiles
 * until the present and owned counts match the constants, registers the windows under two holder
 * objects, then runs PostTurn and a forced Refresh. A skipped turn flows through SkipTurn,
 * SaveManager.Turn, PostTurn (event creation and execution) and SafePostTurn (buttons, win and
 * game-over checks, tutorial hints), then Refresh. Windows live in a name-keyed dictionary, and
 * every Show method hides them all first, so the active one found afterwards is the one that
 * receives tile and unit clicks. Unit GameObjects are looked up by the name "unit_<ID>" and
 * rebuilt from the save's unit list.
 */
using System.Collections;
using System.Collections.Generic;
using Unitycoding.UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CampainMaster : MonoParser, ParserInterface, IPopupChecker
{
    /// <summary>
    /// Target for SaveManager.GetPresentCount() that Awake toggles tiles toward when the save has
    /// just started.
    /// </summary>
    public const int PERFECT_FALLEN = 10;
    /// <summary>
    /// Target for SaveManager.GetOwnedCount() that Awake reaches after the present count is
    /// settled.
    /// </summary>
    public const int PERFECT_FALLEN_OWNED = 7;

    [Header("References")]
    public GameObject unitPrefab;
    public GameObject loading;
    public GameObject gameSavedObject;
    public GameObject UnitParent;

    public GameObject UnitWindows;
    public GameObject NonUnitWindows;
    public GameObject UnitList;
    public CanvasGroup ifWindowCanvas;
    public GameObject factionsButton;
    public GameObject dealButton;
    public Text dealText;
    public GameObject buildingName;
    public Text buildingNameText;
    public Options Options;
    public GameObject OnTop;

    /// <summary>
    /// Set in the constructor, so the most recently constructed component is the one that static
    /// helpers such as OrderRefresh reach.
    /// </summary>
    public static CampainMaster Instance;

    /// <summary>
    /// Maps CampainWindow.UniqueName to its window object; filled by RegisterWindows in Awake, and
    /// for a repeated name the first window registered is kept.
    /// </summary>
    private Dictionary<string, GameObject> windows = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds the list reference passed to RegisterBattleUnits rather than a copy, so the Clear in
    /// HideWindows also empties the caller's list; RefreshUnit selects exactly the units in it.
    /// </summary>
    private List<CampainUnit> battleUnits;
    public GameObject GUI;

    public Animator mainCameraAnimator;
    public Camera mainCamera;

    public GameObject missionsButton;
    public GameObject ConquerDialog;

    public DealControl dealControl;

    /// <summary>
    /// Stays false until the end of Start, so the SafePostTurn reached from Awake's PostTurn
    /// returns before touching buttons or scenes.
    /// </summary>
    private bool running;

    public UnitLookDatabase UnitLookDatabase;
    public Database Database;
    public List<GoldIcon> GoldRewordIcons;
    public Sprite GoldRewordIcon;
    public Sprite ExceptionRewordIcon;


    public Text money;
    public GameObject exit;

    private List<CampainTile> tiles;
    public Tooltip tooltip;
    public Tooltip tooltipStatic;
    public Save save;
    public GameObject goldSmallPrefab;
    public Transform goldSmallParent;
    public Unit selectedUnit;
    public CampainTile guildTile;
    public GameObject bossMissionInfo;
    public MusicMaster musicMaster;

    [Header("Event")]
    public GameObject eventObject;
    public GameObject eventObjectWarning;
    public Slider eventSlider;
    public Text eventTurnToEvent;
    public Text eventName;
    public Color positiveEvent;
    public Color negativeEvent;
    public Color defaultSkyColor;
    public Color conquestSkyColor;
    public GameObject tileInDanger;
    [Header("Notification")]
    public NotificationControl notificationControl;

    /// <summary>
    /// Raised while SkipTurn and PostTurn run; SkipTurn proceeds only when it is zero, so a skip
    /// requested in the middle of turn processing is ignored.
    /// </summary>
    int TurnBlock = 0;
    /// <summary>
    /// Written by Conqure and read by AcceptConqureDialog once the player confirms.
    /// </summary>
    private Mission.Place conquerPlace;

    public CampainMaster()
    {
        Instance = this;
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    /// <summary>
    /// Does nothing when no instance exists, so callers need no check of their own.
    /// </summary>
    internal static void OrderRefresh()
    {
        if (Instance != null)
        {
            Instance.Refresh();
        }
    }

    /// <summary>
    /// Linear search comparing each tile's tileData to the argument with ==; returns null when no
    /// tile matches.
    /// </summary>
    internal CampainTile GetCampainTile(CampainTileData tile)
    {
        foreach (var item in tiles)
        {
            if (item.tileData == tile)
            {
                return item;
            }
        }
        return null;
    }

    internal void ShowName(string name)
    {
        buildingName.SetActive(true);
        buildingNameText.text = name;

    }

    internal void HideName()
    {
        buildingName.SetActive(false);
    }

    void Awake()
    {
        OnTop.SetActive(true);
        Cursor.visible = true;
        global::Database.Instance = Database;
        UnitList.SetActive(true);

        // With no loaded game, a new save is created and written at once, so the GetSave calls
        // below always have data to work on.
        if (!SaveManager.Instance.GameIsLoaded())
        {
            SaveManager.Instance.NewGame(new SaveData("Editor", "editor", 0));
            SaveManager.Instance.SaveGame();
        }

        // GetTileData(false) runs on every tile before the seeding loops below, because those
        // loops read tileData.
        tiles = new List<CampainTile>();
        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("Tile"))
        {
            CampainTile campainTile = tile.GetComponent<CampainTile>();
            tiles.Add(campainTile);
            campainTile.GetTileData(false);
        }

        // Each FallToggleRandom call flips Present on one random eligible tile and shifts the
        // present count by one, so the loop stops only when the count lands exactly on
        // PERFECT_FALLEN; the owned count is settled afterwards from the resulting present tiles.
        if (SaveManager.Instance.GetSave().JustStarted)
        {
            while (!FallenPerfect())
            {
                FallToggleRandom();
            }

            while (!OwnedPerfect())
            {
                ToggleOwnedRandom();
            }
            // Cleared so the seeding runs only once for a given save.
            SaveManager.Instance.GetSave().JustStarted = false;
        }

        if (SaveManager.Instance.IsConquesting())
        {
            mainCamera.backgroundColor = conquestSkyColor;
        }
        else
        {
            mainCamera.backgroundColor = defaultSkyColor;
        }

        PlaceProgress progress = SaveManager.Instance.GetPlaceProgress();

        // AtackFlag records that the "success" set has been played for this place progress, so it
        // plays once and never again for a non-capital place.
        if (!progress.PlayerCapital && !progress.AtackFlag)
        {
            MusicMaster.Instance.PlaySet("success");
            progress.AtackFlag = true;
        }

        // Runs after the conquest/default choice, so a place-specific sky color overrides both.
        if (progress.useSkyColor)
        {
            mainCamera.backgroundColor = progress.skyColor;
        }

        exit.SetActive(false);

        // Windows are registered before HideWindows, which needs UnitList and the holders ready;
        // PostTurn then handles any pending event before Refresh(true) forces every tile to
        // redraw.
        RegisterWindows();
        HideWindows();

        PostTurn();

        Refresh(true);
        save = SaveManager.Instance.GetSave();
    }

    /// <summary>
    /// Finds each saved unit's scene object by its generated name and sorts the result with the
    /// highest GetSort first: for sorts 5 and 3 the comparer returns 3 - 5 = -2, placing 5 ahead;
    /// the difference is cast to int, so gaps below 1 in a fractional sort value count as equal.
    /// </summary>
    internal System.Collections.Generic.List<CampainUnit> GetCampainUnits()
    {
        List<CampainUnit> result = new List<CampainUnit>();
        foreach (Unit item in SaveManager.Instance.GetSave().units)
        {
            CampainUnit unit = GameObject.Find(GetUnitName(item.ID)).GetComponent<CampainUnit>();
            result.Add(unit);
        }

        result.Sort((CampainUnit a, CampainUnit b)=> { return (int)(b.GetUnit().GetSort() - a.GetUnit().GetSort()); });

        return result;
    }

    /// <summary>
    /// Returns the sprite of the first entry whose maxAmount is at least the amount, so the list is
    /// read in order: with limits 10 and 50, an amount of 30 picks the second; amounts above every
    /// limit fall back to GoldRewordIcon.
    /// </summary>
    internal Sprite GetGoldRewordIcon(int amount)
    {
        foreach (var item in GoldRewordIcons)
        {
            if (amount <= item.maxAmount)
            {
                return item.sprite;
            }
        }
        return GoldRewordIcon;
    }

    /// <summary>
    /// Only tiles that can fall and are not forced fallen are candidates; with none, nothing
    /// changes.
    /// </summary>
    internal void FallToggleRandom()
    {
        List<CampainTile> tiles = this.tiles.FindAll(x => x.CanBeFallen && !x.ForceFallen);
        if (tiles.Count > 0)
        {
            CampainTile randomTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
            randomTile.tileData.Present = !randomTile.tileData.Present;
        }
    }

    internal void ToggleOwnedRandom()
    {
        // Candidates must already be owned, so each call can only clear ownership, lowering the
        // owned count by one; empty buildings and ring 2 or higher are also required.
        List<CampainTile> tiles = this.tiles.FindAll(x => x.tileData.Owned && x.tileData.Present && x.tileData.building.type == Building.Type.Nothing && x.ring >= 2);
        if (tiles.Count > 0)
        {
            CampainTile randomTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
            randomTile.tileData.Owned = !randomTile.tileData.Owned;
        }
    }

    private bool FallenPerfect()
    {
        return SaveManager.Instance.GetPresentCount() == PERFECT_FALLEN;
    }

    private bool OwnedPerfect()
    {
        return SaveManager.Instance.GetOwnedCount() == PERFECT_FALLEN_OWNED;
    }

    /// <summary>
    /// CheckUnits runs before RefreshUnits so the scene objects follow the checked unit list; force
    /// reaches only the tiles.
    /// </summary>
    public void Refresh(bool force = false)
    {
        SaveManager.Instance.CheckUnits();
        RefreshUnits();
        RefreshMoney();
        RefreshEventInfo();
        RefreshTiles(force);
        ShowNotifications();
        HideTooltip();
    }

    /// <summary>
    /// Shows only the most recent notification; older ones appear one by one as NotificationOK
    /// removes the newest.
    /// </summary>
    public void ShowNotifications()
    {
        if (SaveManager.Instance.HasNotification())
        {
            notificationControl.Show(SaveManager.Instance.GetLastNotification());
        }
        else
        {
            notificationControl.Hide();
        }
    }

    public void AddNotification(Notification.Type type, string title, string text)
    {
        SaveManager.Instance.AddNotification(type, title, text);
        ShowNotifications();
    }

    internal void NotificationOK()
    {
        SaveManager.Instance.RemoveLastNotification();
        ShowNotifications();
    }

    /// <summary>
    /// A positive event fills the slider as the countdown falls (time 5, countdown 2 gives value
    /// 3), while a negative one drains with the countdown (value 2); the warning shows from a
    /// countdown of 1 or less.
    /// </summary>
    private void RefreshEventInfo()

    {
        if (SaveManager.Instance.HasEvent())
        {
            eventObject.SetActive(true);

            CampainEvent campainEvent = SaveManager.Instance.GetEvent();
            eventTurnToEvent.text = campainEvent.countdown + " turn remaining";
            eventName.text = campainEvent.eventName;
            if(campainEvent.countdown <=1)
			{
                eventObjectWarning.SetActive(true);
            }
			else
			{
                eventObjectWarning.SetActive(false);
            }

            if (campainEvent.isPositive)
            {
                eventSlider.targetGraphic.color = positiveEvent;
                eventSlider.maxValue = campainEvent.time;
                eventSlider.value = campainEvent.time - campainEvent.countdown;
            }
            else
            {
                eventSlider.targetGraphic.color = negativeEvent;
                eventSlider.maxValue = campainEvent.time;
                eventSlider.value = campainEvent.countdown;
            }
        }
        else
        {
            eventObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after Awake, so the tooltip lookup, music and tutorial hints come once the scene state
    /// is built; running is set just before SafePostTurn so its UI pass now takes effect.
    /// </summary>
    private void Start()
    {
        tooltip = UIUtility.Find<Tooltip>("Tooltip");

        if (SaveManager.Instance.GetSave().lastBattleWon)
        {
            MusicMaster.Instance.Play("Campain");
        }else
        {
            MusicMaster.Instance.Play("Campain");
        }

        Tutorial.NoticeEvent("start");

        Options.Refresh();

        // This hint is requested only when the battle statistic equals exactly 3.
        if (SaveManager.Instance.GetSave().statistics.Battles == 3) {
            Tutorial.InfoChain("gameplay_upgrade", "You fought in several fights already. Your units gain some #yellow=skill points#. It's an excellent time to check what they can learn.\nFind on map building called #yellow=Castle#.", false, TutorialStep.Servant.Helpfull);
        }

        running = true;

        SafePostTurn();

        // Any place other than Home counts as enemy territory for this hint.
        if(SaveManager.Instance.GetSave().place != Mission.Place.Home)
		{
            Tutorial.InfoChain("invaide", "#red=You are now on an enemy territory!# Your goal here is to conquer their guildhall. #red=You don't have access to your buildings in your realm. #The only building in your control is #yellow=Camp#. \nIn #yellow=Camp#, you can only #green=heal your units#. Gain control over new lands and expand your outpost. #red=Remember!# #yellow=Buildings on the enemy territory are incredibly cheap.#", false, TutorialStep.Servant.Helpfull);
        }

    }

    private void RefreshTiles(bool force = false)
    {
        foreach (CampainTile tile in tiles)
        {
            tile.Refresh(force);
        }
    }

    /// <summary>
    /// The getter picks the empty-tile list for the save's current place, with every other place
    /// using the default list; the setter writes only the default list.
    /// </summary>
    public List<int> EmptyTiles
    {
        get
        {
            switch (SaveManager.Instance.GetSave().place)
            {
                case Mission.Place.Desert:
                    return global::Database.Instance.emptyTilesDesert;
                case Mission.Place.Snow:
                    return global::Database.Instance.emptyTilesSnow;
                case Mission.Place.Water:
                    return global::Database.Instance.emptyTilesWater;
                case Mission.Place.Vulcanic:
                    return global::Database.Instance.emptyTilesVulcanic;
                default:
                    return global::Database.Instance.emptyTiles;
            }
        }
        set
        {
            global::Database.Instance.emptyTiles = value;
        }
    }

    /// <summary>
    /// Order matters: windows close, reputation is lowered, the save advances a turn, events are
    /// handled in PostTurn, and only then does the UI refresh from the new state.
    /// </summary>
    public void SkipTurn()
    {
        if (TurnBlock==0) {
            TurnBlock++;
            HideWindows();
            SaveManager.Instance.DeacreaseRep(null);
            SaveManager.Instance.Turn();
            PostTurn();
            Refresh();
            TurnBlock--;
            Tutorial.InfoChain("skipping_turn", "Skipping turn is useful for making some gold without a fight but beware! #red=If you don't help other kingdoms, their reputation about you decrease.# ", false, TutorialStep.Servant.Helpfull);
        }
    }

    /// <summary>
    /// TurnBlock is held while events are created or run; the integer Random.Range excludes its
    /// upper bound, so a new event gets 3, 4 or 5.
    /// </summary>
    private void PostTurn()
    {
        TurnBlock++;
        if (SaveManager.Instance.NeedMakeEvent())
        {
            SaveManager.Instance.GenerateEvent(UnityEngine.Random.Range(3, 6));
        }

        // A due event is run and then removed, so it cannot fire a second time on a later turn.
        if (SaveManager.Instance.HasEvent() && SaveManager.Instance.GetEvent().NeedExecute())
        {
            ExecuteEvent(SaveManager.Instance.GetEvent());
            SaveManager.Instance.RemoveEvent();
        }

        SaveManager.Instance.CanBuyBossMission();
        TurnBlock--;

        SafePostTurn();
    }

    /// <summary>
    /// Updates the turn-dependent UI and checks win and loss; before Start has set running it
    /// returns at once.
    /// </summary>
    public void SafePostTurn()
    {
        if (!running)
            return;

        if (SaveManager.Instance.CanAccessFaction())
        {
            factionsButton.SetActive(true);
        }
        else
        {
            factionsButton.SetActive(false);
        }

        if (SaveManager.Instance.HasDeal())
        {
            dealButton.SetActive(true);
            // The deal's TTL is embedded in the markup passed to Parse before the text is shown on
            // the trade button.
            dealText.text = Parse("Trader #red=(" + SaveManager.Instance.GetSave().deal.TTL + ")#");
        }
        else
        {
            dealButton.SetActive(false);
            dealControl.Hide();
        }

        SaveManager.Instance.CheckWin();

        ShowNotifications();
        RefreshUnits();

        // Losing every important unit loads the Gameover scene; the rest of this method still runs
        // in the current frame.
        if (!SaveManager.Instance.HasImportantUnit())
        {
            Instance.loading.SetActive(true);
            SceneManager.LoadScene("Gameover");
        }

        // Once the faction question is decided, any pending event is dropped.
        if (SaveManager.Instance.IsFactionDesided())
        {
            SaveManager.Instance.RemoveEvent();
        }

        missionsButton.SetActive(SaveManager.Instance.InHome());

        // Hint keys include the place, so each non-capital place that picked a side has its own
        // friend or enemy message.
        foreach (PlaceProgress progress in SaveManager.Instance.GetSave().placeProgress)
        {
            if (progress.faction != Faction.Type.None && !progress.PlayerCapital)
            {
                if (progress.faction == Faction.Type.Friend)
                {
                    Tutorial.InfoChain("new_faction_friend_" + progress.place, "#green=Good job! " + progress.Name + "# joined to your #yellow=faction#!", true, TutorialStep.Servant.Helpfull);
                }
                if (progress.faction == Faction.Type.Enemy)
                {
                    Tutorial.InfoChain("new_faction_enemy_" + progress.place, "Unfortunately, " + progress.Name + " join a faction to #red=defeat you!# ", true, TutorialStep.Servant.Helpfull);
                }
            }
        }

        if (SaveManager.Instance.CanAccessFaction())
        {
            Tutorial.InfoChain("new_faction_friend", "From now on you have to access to #yellow=factions panel#. Keep swaying other kingdoms to join you!", true, TutorialStep.Servant.Helpfull);
        }

    }

    /// <summary>
    /// A TileDestroy event sinks its target tile and plays its fall animation; an AddBossFight
    /// event adds a Building mission and notifies the player; other event types do nothing here.
    /// </summary>
    private void ExecuteEvent(CampainEvent campainEvent)
    {
        switch (campainEvent.type)
        {
            case CampainEvent.Type.TileDestroy:
                MusicMaster.Instance.PlaySet("error");
                CampainTile campainTile = FindTileByID(campainEvent.targetId);
                campainTile.tileData.Present = false;
                campainTile.RunFallenAnimation();
                campainTile.Refresh();
                break;

            case CampainEvent.Type.AddBossFight:
                SaveManager.Instance.GetSave().AddMission(MissionGenerator.RouterType.Building);
                RefreshMissions();
                AddNotification(Notification.Type.Success, "New expedition", "Your expedition is ready! In #green=Mission Window# you can find a quest for acquiring #red=new building# plans!");
                break;
        }
    }

    /// <summary>
    /// Returns null when no tile has the given ID.
    /// </summary>
    private CampainTile FindTileByID(int ID)
    {
        foreach (CampainTile tile in tiles)
        {
            if (tile.tileData.ID == ID)
            {
                return tile;
            }
        }
        return null;
    }

    internal void ShowWindow(CampainWindow window)
    {
        ShowWindow(window.UniqueName);
    }

    internal void RegisterBattleUnits(List<CampainUnit> units)
    {
        battleUnits = units;
    }

    internal void ShowSmallGold(string title, string text)
    {
        StartCoroutine(SmallGold(title, text));
    }

    /// <summary>
    /// Spawns a popup under goldSmallParent, keeps it visible for two seconds, then destroys it.
    /// </summary>
    private IEnumerator SmallGold(string title, string text)
    {
        GameObject smallGoldObj = Instantiate(goldSmallPrefab, goldSmallParent);
        SmallGold script = smallGoldObj.GetComponent<SmallGold>();

        script.title.text = title;
        script.amount.text = text;

        smallGoldObj.SetActive(true);

        yield return new WaitForSeconds(2);

        smallGoldObj.SetActive(false);
        Destroy(smallGoldObj);
        yield return null;
    }

    /// <summary>
    /// Clicks on tiles go to the active window only; with no window open only the sound plays.
    /// </summary>
    internal void ClickEvent(CampainTile campainTile)
    {
        MusicMaster.Instance.PlaySet("click");
        CampainWindow activeWindow = GetActiveWindow();
        if (activeWindow != null)
        {
            activeWindow.ClickEvent(campainTile);
        }
    }

    /// <summary>
    /// The unit's highlight is refreshed after the window reacts, since the window may have changed
    /// battleUnits.
    /// </summary>
    internal void ClickEvent(CampainUnit campainUnit, bool playSound = true)
    {
        if (playSound)
        {
            MusicMaster.Instance.PlaySet("click");
        }
        CampainWindow activeWindow = GetActiveWindow();
        if (activeWindow != null)
        {
            activeWindow.ClickEvent(campainUnit);
        }

        RefreshUnit(campainUnit);
    }

    /// <summary>
    /// The indexer throws if the name was never registered; InitWindow runs before InitUnit, and
    /// the window must carry both components.
    /// </summary>
    public void ShowUnitWindow(CampainUnit campainUnit, string windowName)
    {
        MusicMaster.Instance.PlaySet("window");
        HideWindows();
        GameObject window = windows[windowName];
        window.SetActive(true);
        window.GetComponent<CampainWindow>().InitWindow();
        window.GetComponent<CampaiUnitWindow>().InitUnit(campainUnit);
    }

    public void ShowWindow(string windowName)
    {
        HideWindows();
        GameObject window = windows[windowName];
        window.SetActive(true);
        window.GetComponent<CampainWindow>().InitWindow();
        Tutorial.NoticeEvent("show_window_" + windowName);
    }

    /// <summary>
    /// Animation components are switched on or off before the window becomes active, so
    /// EnableAnimation decides whether its opening animations play.
    /// </summary>
    public void ShowTileWindow(CampainTile campainTile, string windowName, bool EnableAnimation = true)
    {
        MusicMaster.Instance.PlaySet("window");
        HideWindows();

        GameObject window = windows[windowName];

        foreach (Animation item in window.GetComponentsInChildren<Animation>())
        {
            item.enabled = EnableAnimation;
        }

        window.SetActive(true);
        window.GetComponent<CampainWindow>().InitWindow();
        window.GetComponent<CampainTileWindow>().InitTile(campainTile);

        Tutorial.NoticeEvent("show_window_" + windowName);
        Tutorial.NoticeEvent("show_tile_" + campainTile.tileData.building.type.ToString());

        // HideWindows has already hidden the marker, so it shows only for a tile targeted by the
        // current event.
        if (IsTileInDanger(campainTile))
        {
            tileInDanger.SetActive(true); ;
        }
    }

    /// <summary>
    /// True only when an event exists, targets a tile, and its targetId equals this tile's ID.
    /// </summary>
    private bool IsTileInDanger(CampainTile campainTile)
    {
        if (!SaveManager.Instance.HasEvent())
        {
            return false;
        }

        return (SaveManager.Instance.GetEvent().targetType == CampainEvent.TargetType.Tile) && (SaveManager.Instance.GetEvent().targetId == campainTile.tileData.ID);
    }

    /// <summary>
    /// Missions are refreshed together with the gold display, because the boss mission offer is
    /// checked whenever gold changes.
    /// </summary>
    public void RefreshMoney()
    {
        money.text = SaveManager.Instance.GetSave().Gold.ToString();
        RefreshMissions();
    }

    public void RefreshMissions()
    {
        if (SaveManager.Instance.CanBuyBossMission())
        {
            bossMissionInfo.SetActive(true);
            Tutorial.InfoChain("new_expedition", "You are doing great! You have now the opportunity to #yellow=go on an expedition# to gain #green=schematics for new buildings#! Go to your #yellow=guild hall# to see more details.", false, TutorialStep.Servant.Basic);
        }
        else
        {
            bossMissionInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the window for the first tile whose building is the Guild.
    /// </summary>
    public void ShowGuild()
    {
        ShowTileWindow(tiles.Find(x => x.tileData.building.type == Building.Type.Guild), "GuildWindow");
    }

    /// <summary>
    /// Returns the scene to its default view: camera zoom reset, GUI on, both window holders
    /// emptied, unit list closed, and the battle selection cleared before units refresh.
    /// </summary>
    public void HideWindows()
    {
        tileInDanger.SetActive(false);
        mainCameraAnimator.SetBool("Out", false);
        GUI.SetActive(true);
        HideWindows(NonUnitWindows);
        HideWindows(UnitWindows);
        HideUnitList();

        if (battleUnits != null)
        {
            battleUnits.Clear();
        }

        RefreshUnits();
        HideTooltip();
    }

    // Update is called once per frame
    void Update()
    {
        // The canvas is hidden while any registered window is open.
        if (IsActiveWindow())
        {
            ifWindowCanvas.alpha = 0;
        }
        else
        {
            ifWindowCanvas.alpha = 1;
        }

        // Escape closes an open window first; otherwise it toggles the exit panel.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (IsShowingWindow())
            {
                HideWindows();
            }
            else if (IsShowingExit())
            {
                HideExit();
            }
            else
            {
                ShowExit();
            }
        }
    }

    internal void SetSelectedUnit(Unit selected)
    {
        selectedUnit = selected;
    }

    /// <summary>
    /// Non-unit windows are registered first, so they keep a name that also appears among unit
    /// windows.
    /// </summary>
    private void RegisterWindows()
    {
        RegisterWindows(NonUnitWindows);
        RegisterWindows(UnitWindows);
    }

    private void HideWindows(GameObject windowsholder)
    {
        for (int i = 0; i < windowsholder.transform.childCount; i++)
        {
            windowsholder.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every child of the holder must carry a CampainWindow, as its UniqueName becomes the key.
    /// </summary>
    private void RegisterWindows(GameObject windowsholder)
    {
        for (int i = 0; i < windowsholder.transform.childCount; i++)
        {
            GameObject window = windowsholder.transform.GetChild(i).gameObject;
            string name = window.GetComponent<CampainWindow>().UniqueName;
            if (!windows.ContainsKey(name))
            {
                windows.Add(name, window);
            }
        }
    }

    /// <summary>
    /// Passes force so every unit object is rebuilt after the new unit is added.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        SaveManager.Instance.GetSave().AddUnit(unit);
        RefreshUnits(true);
    }

    /// <summary>
    /// Removes units with zero or negative health from the save, sorts the rest, then reuses or
    /// creates each unit's object; force destroys existing objects first, and the last loop
    /// destroys tagged unit objects whose unit is no longer in the list.
    /// </summary>
    public void RefreshUnits(bool force = false)
    {
        List<Unit> units = SaveManager.Instance.GetSave().units;
        List<Unit> fixedUnits = new List<Unit>();
        foreach (Unit item in units)
        {
            if (item.UnitState.health > 0)
            {
                fixedUnits.Add(item);
            }
        }

        units = fixedUnits;

        SaveManager.Instance.GetSave().units = units;
        SortUnits();

        foreach (Unit unit in SaveManager.Instance.GetSave().units)
        {
            GameObject unitObject = GameObject.Find(GetUnitName(unit.ID));

            if (force && unitObject != null)
            {
                Destroy(unitObject);
                unitObject = null;
            }

            if (!unitObject)
            {
                unitObject = ShowUnit(unit);
            }
            CampainUnit campainUnit = unitObject.GetComponent<CampainUnit>();
            campainUnit.Refresh();
            RefreshUnit(campainUnit);
        }

        foreach (GameObject item in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (!units.Contains(item.GetComponent<CampainUnit>().GetUnit()))
            {
                Destroy(item);
            }
        }
    }

    /// <summary>
    /// Sorts the save's list in place with the highest GetSort first, using the same int-cast
    /// comparison as GetCampainUnits.
    /// </summary>
    static void SortUnits()
    {
        SaveManager.Instance.GetSave().units.Sort((Unit x, Unit y) => { return (int)(y.GetSort() - x.GetSort()); });
    }

    /// <summary>
    /// A unit counts as selected only while it is in the registered battle list.
    /// </summary>
    public void RefreshUnit(CampainUnit campainUnit)
    {
        if (battleUnits != null && battleUnits.Contains(campainUnit))
        {
            campainUnit.Select();
        }
        else
        {
            campainUnit.Deselect();
        }
    }

    internal void ShowNotOwnedBuilding(CampainTile campainTile)
    {
        MusicMaster.Instance.PlaySet("window");
        ShowTileWindow(campainTile, "ConquestWindow");
    }

    /// <summary>
    /// Maps each building type to its window, falling back to InfoWindow for unmatched types; the
    /// window just shown then receives the click, as all others were hidden.
    /// </summary>
    internal void ShowBuilding(CampainTile campainTile, bool EnableAnimation = true)
    {
        MusicMaster.Instance.PlaySet("window");
        switch (campainTile.tileData.building.type)
        {
            case Building.Type.Guild:
                ShowTileWindow(campainTile, "GuildWindow", EnableAnimation);
                break;
            case Building.Type.EnemyGuild:
                ShowTileWindow(campainTile, "EnemyGuildWindow");
                break;
            case Building.Type.Camp:
                ShowTileWindow(campainTile, "CampWindow");
                break;
            case Building.Type.Castle:
            case Building.Type.Temple:
            case Building.Type.TrainingField:
                ShowTileWindow(campainTile, "UpgradeWindow", EnableAnimation);
                break;
            case Building.Type.Villiage:
            case Building.Type.City:
            case Building.Type.MageGuild:
                ShowTileWindow(campainTile, "RecrutWindow", EnableAnimation);
                break;
            case Building.Type.Infirmary:
                ShowTileWindow(campainTile, "HealWindow", EnableAnimation);
                break;
            case Building.Type.Inn:
            case Building.Type.Smithy:
            case Building.Type.Henge:
            case Building.Type.LocalVendor:
                ShowTileWindow(campainTile, "TraderWindow", EnableAnimation);
                break;
            case Building.Type.Mine:
            case Building.Type.MountainMine:
                ShowTileWindow(campainTile, "RandomItemWindow", EnableAnimation);
                break;
        }
        if (GetActiveWindow() == null)
            ShowTileWindow(campainTile, "InfoWindow", EnableAnimation);
        GetActiveWindow().ClickEvent(campainTile);
    }

    /// <summary>
    /// Returns the first active window in dictionary order, or null when none is open.
    /// </summary>
    private CampainWindow GetActiveWindow()
    {
        foreach (GameObject item in windows.Values)
        {
            if (item.activeSelf)
            {
                return item.GetComponent<CampainWindow>();
            }
        }
        return null;
    }

    public bool IsActiveWindow()
    {
        foreach (GameObject item in windows.Values)
        {
            if (item.activeSelf)
            {
                return true;
            }
        }
        return false;
    }


    private bool IsShowingWindow()
    {
        foreach (GameObject item in windows.Values)
        {
            if (item.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    internal void ShowBuildMode(CampainTile campainTile)
    {
        ShowTileWindow(campainTile, "BuildWindow");
    }

    /// <summary>
    /// Naming the object with GetUnitName lets GameObject.Find locate it on later refreshes.
    /// </summary>
    private GameObject ShowUnit(Unit unit)
    {
        GameObject unitObj = Instantiate(unitPrefab, UnitParent.transform);
        unitObj.GetComponent<CampainUnit>().unit = unit;
        unitObj.name = GetUnitName(unit.ID);
        return unitObj;
    }

    private string GetUnitName(int ID)
    {
        return "unit_" + ID.ToString();
    }

    public void ShowUnitList()
    {
        UnitList.GetComponent<Animator>().SetBool("Show", true);
    }

    public void HideUnitList()
    {
        UnitList.GetComponent<Animator>().SetBool("Show", false);
    }

    public void ToggleUnitList()
    {
        MusicMaster.Instance.PlaySet("click");
        UnitList.GetComponent<Animator>().SetBool("Show", !UnitList.GetComponent<Animator>().GetBool("Show"));
    }

    /// <summary>
    /// ShowWindow already reset the GUI and camera through HideWindows, so the missions view must
    /// switch them afterwards.
    /// </summary>
    public void ShowMissions()
    {
        MusicMaster.Instance.PlaySet("click");
        ShowWindow("MissionsWindow");
        GUI.SetActive(false);
        mainCameraAnimator.SetBool("Out", true);
    }

    public void HideMissions()
    {
        HideWindows();
        MusicMaster.Instance.PlaySet("click");
    }

    /// <summary>
    /// Resolves the keys for the selected unit's prefab stats, with "attack" reading hits; any
    /// other key returns a marker string containing the key.
    /// </summary>
    public string GetString(string key)
    {
        switch (key)
        {
            case "selectedUnit.health":
                return selectedUnit.UnitPrefab.health.ToString();
            case "selectedUnit.defense":
                return selectedUnit.UnitPrefab.defense.ToString();
            case "selectedUnit.attack":
                return selectedUnit.UnitPrefab.hits.ToString();
            case "selectedUnit.points":
                return selectedUnit.UnitPrefab.points.ToString();
            default:
                return "[UPS:CM:GS:" + key + "]";
        }
    }

    public void ShowExit()
    {
        MusicMaster.Instance.PlaySet("click");
        exit.SetActive(true);
        HideTooltip();
    }

    /// <summary>
    /// A null exit reference counts as not showing.
    /// </summary>
    public bool IsShowingExit()
    {
        if (exit == null)
        {
            return false;
        }
        return exit.activeSelf;
    }

    public void HideExit()
    {
        MusicMaster.Instance.PlaySet("click");
        exit.SetActive(false);
        HideTooltip();
    }
    /// <summary>
    /// Either tooltip may be null; any exception thrown by Close is caught and ignored, so callers
    /// continue.
    /// </summary>
    public void HideTooltip()
    {
        try
        {
            if (tooltip != null)
            {
                tooltip.Close();
            }

            if (tooltipStatic != null)
            {
                tooltipStatic.Close();
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Saves and shows the confirmation for three seconds while staying in the scene.
    /// </summary>
    public void SaveExit()
    {
        MusicMaster.Instance.PlaySet("click");
        SaveManager.Instance.SaveGame();
        HideExit();
        HideTooltip();
        StartCoroutine(GameSaved());
    }

    private IEnumerator GameSaved()
    {
        gameSavedObject.SetActive(true);
        yield return new WaitForSeconds(3);
        gameSavedObject.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Saves before loading the main menu; ExitNoSave below loads it without saving.
    /// </summary>
    public void Exit()
    {
        MusicMaster.Instance.PlaySet("click");
        SaveManager.Instance.SaveGame();
        SceneManager.LoadScene("MainMenu");
        HideTooltip();
    }

    public void ExitNoSave()
    {
        MusicMaster.Instance.PlaySet("click");
        SceneManager.LoadScene("MainMenu");
        HideTooltip();
    }

    /// <summary>
    /// Matches by building id and accepts only owned, present tiles; tiles without data are
    /// skipped, and null is returned when none match.
    /// </summary>
    internal CampainTile Find(Building building)
    {
        foreach (var item in tiles)
        {
            if ((item.tileData != null) && item.tileData.building.id == building.id && item.tileData.Owned && item.tileData.Present)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The event and deal are cleared before the Campain scene reloads, so the new Awake starts the
    /// place without them.
    /// </summary>
    internal void LoadIsland(Mission.Place place)
    {
        HideTooltip();
        this.loading.SetActive(true);
        SaveManager.Instance.LoadIsland(place);
        SaveManager.Instance.RemoveEvent();
        SaveManager.Instance.ResetDeal();
        SceneManager.LoadScene("Campain");
    }

    /// <summary>
    /// Returns true only when no window and no exit panel are open.
    /// </summary>
    public bool CanShow()
    {
        return !IsActiveWindow() && !IsShowingExit();
    }

    /// <summary>
    /// The place is stored until the dialog is accepted; hiding the dialog leaves it unused.
    /// </summary>
    internal void Conqure(Mission.Place type)
    {
        MusicMaster.Instance.PlaySet("error");
        conquerPlace = type;
        ConquerDialog.SetActive(true);
    }

    public void HideConqureDialog()
    {
        ConquerDialog.SetActive(false);
    }

    public void AcceptConqureDialog()
    {
        this.HideConqureDialog();
        LoadIsland(conquerPlace);
    }
}
