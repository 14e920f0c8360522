/*
 * Builds the whole Campain scene in code: the camera with its animator and camera master, the
 * database, the home island's hex tiles, the HUD, every window and dialog, and finally a
 * CampainMaster whose fields are filled with the objects made before it. Button callbacks reach
 * the master through M, which reads CampainMaster.Instance only when a button is pressed, so
 * buttons can be wired before the master exists. Each private helper builds one widget, prefab or
 * window and returns the component the caller stores. Window registers every window under the same
 * string that lookups such as ShowWindow use. Two small MonoBehaviours go with the scene:
 * CameraEvents polls every frame to lay out the missions window, and NameFromText renames list
 * entries after their text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unitycoding.UIWidgets;

/// <summary>The Campain scene: island tiles, unit list, GUI, windows and panels, and CampainMaster (built last, so it wakes last).</summary>
public static class CampainScene
{
    /// <summary>
    /// Evaluated on every access, not at build time. Each button lambda below calls M only when
    /// pressed, so it finds the CampainMaster that Build adds near its end; a field filled here
    /// would be read before that master is added.
    /// </summary>
    static CampainMaster M => CampainMaster.Instance;

    /// <summary>
    /// Order matters in a few places. AttackWin runs before MissionsWin and the conquest window
    /// because both keep its result. The options window exists before the exit menu's Options
    /// button captures it. The master is added last, so every object it is given already exists.
    /// </summary>
    public static void Build()
    {
        Camera camera = Kit.Camera();
        Animator cameraAnimator = Kit.Add<Animator>(camera.gameObject);
        CampainCameraMaster cameraMaster = Kit.Add<CampainCameraMaster>(camera.gameObject);
        // CameraEvents needs both the Animator and the camera master on the same camera object, so
        // both references are handed to it right after they are added.
        CameraEvents cameraEvents = Kit.Add<CameraEvents>(camera.gameObject);
        cameraEvents.animator = cameraAnimator;
        cameraEvents.master = cameraMaster;
        Database db = Kit.Add<Database>(Kit.Obj("Database"));
        Kit.LoadDatabase(db);
        // The tile sprites that tileID (from the empty-tile lists) indexes.
        db.tilesSprites = new List<Sprite>();
        // Ten placeholder sprites named tile_0 to tile_9, so a tileID of 3 selects tile_3 and only
        // IDs 0 to 9 have an entry.
        for (int i = 0; i < 10; i++) db.tilesSprites.Add(new Sprite { name = "tile_" + i });
        UnitLookDatabase looks = Kit.Looks(Kit.Obj("Looks"));

        // Home: 7 fixed tiles (guild in the centre, buildings around it) and 6 outer tiles that may fall;
        // a new save keeps 10 present, of which the 3 outer ones are then made not owned. Other islands:
        // the enemy guild in the centre and one camp.
        GameObject island = Kit.Obj("Island");
        // The guild tile is the only tile kept in a variable, because the master receives it as
        // guildTile. As with every tile, the first building type is the one used on the home
        // island and the second the one used elsewhere, here Guild and EnemyGuild.
        CampainTile guildTile = Tile(island, "Guild", 0, 0, 0, Building.Type.Guild, Building.Type.EnemyGuild);
        // The six ring-1 tiles use the axial coordinates (1,0), (1,-1), (0,-1), (-1,0), (-1,1) and
        // (0,1), which are exactly the six neighbours of the guild at (0,0).
        Tile(island, "Castle", 1, 0, 1, Building.Type.Castle, Building.Type.Camp);
        Tile(island, "Village", 1, -1, 1, Building.Type.Villiage, Building.Type.Villiage);
        Tile(island, "Infirmary", 0, -1, 1, Building.Type.Infirmary, Building.Type.Nothing);
        Tile(island, "Inn", -1, 0, 1, Building.Type.Inn, Building.Type.Inn);
        Tile(island, "Mine", -1, 1, 1, Building.Type.Mine, Building.Type.Mine);
        Tile(island, "Plot", 0, 1, 1, Building.Type.Empty, Building.Type.Nothing);
        // Flattened (x, y) pairs for the six ring-2 corners: (2,0), (2,-2), (0,-2), (-2,0), (-2,2)
        // and (0,2). Entry i reads indices 2i and 2i+1, so i = 1 reads 2 and -2.
        int[] outer = { 2, 0, 2, -2, 0, -2, -2, 0, -2, 2, 0, 2 };
        for (int i = 0; i < 6; i++)
        {
            // Only these six outer tiles get CanBeFallen; the seven inner tiles keep the default.
            // The names run from Wild1 to Wild6 because i starts at 0. For example, Wild2 at
            // (2,-2) is placed at local (1, -1.74).
            Tile(island, "Wild" + (i + 1), outer[2 * i], outer[2 * i + 1], 2, Building.Type.Nothing, Building.Type.Nothing).CanBeFallen = true;
        }
        // Parent of the kingdom markers that MissionsWin creates for every place except Home.
        GameObject kingdoms = Kit.Obj("Kingdoms");

        GameObject canvas = Kit.Canvas();
        Tooltip tooltipStatic = Kit.Child<Tooltip>("TooltipStatic", canvas);
        // This single Options component is opened by the exit menu's Options button and is also
        // handed to the master as m.Options.
        Options options = MenuScene.OptionsWindow(canvas).GetComponent<Options>();
        Console console = MenuScene.MakeConsole(canvas);
        // The lambda captures this scene's console, so the button toggles that console only.
        Kit.Button("ConsoleButton", canvas, () => console.Toggle(), "Console");

        // The deal panel is created with a null parent, outside the GUI group. The HUD's
        // DealButton only calls Show on it.
        DealControl deal = Kit.Add<DealControl>(Kit.Obj("Deal", null, false));
        deal.description = Kit.Text("Description", deal.gameObject);
        deal.cost = Kit.Text("Cost", deal.gameObject);
        deal.turns = Kit.Text("Turns", deal.gameObject);
        deal.reword = Kit.Image("Reword", deal.gameObject);
        deal.rewordTooltip = Kit.Add<TooltipParser>(deal.reword.gameObject);
        // The Accept button is stored on the control as accept. The Later button is not stored,
        // because it only calls Hide.
        deal.accept = Kit.Button("AcceptButton", deal.gameObject, () => deal.Accept(), "Accept");
        Kit.Button("CloseButton", deal.gameObject, () => deal.Hide(), "Later");

        GameObject gui = Kit.Obj("GUI");
        // The CanvasGroup on the GUI root is handed to the master as ifWindowCanvas, so it covers
        // every HUD button created under gui.
        CanvasGroup guiGroup = Kit.Add<CanvasGroup>(gui);
        Text gold = Kit.Text("Gold", gui);
        // CampainMoney sits on the gold label and writes into that same Text. The master also
        // receives the Text directly as money.
        Kit.Add<CampainMoney>(gold.gameObject).money = gold;
        GameObject missionsButton = Kit.Button("MissionsButton", gui, () => M.ShowMissions(), "Missions").gameObject;
        Kit.Button("SkipTurnButton", gui, () => M.SkipTurn(), "Skip turn");
        Kit.Button("UnitsButton", gui, () => M.ToggleUnitList(), "Units");
        Kit.Button("MenuButton", gui, () => M.ShowExit(), "Menu");
        // ShowWindow takes the window's UniqueName, so this string must match the name FactionWin
        // passes to Window. Renaming one without the other leaves the button finding no window.
        GameObject factionsButton = Kit.Button("FactionsButton", gui, () => M.ShowWindow("FactionWindow"), "Factions").gameObject;
        // DealButton gets no label argument. Its caption is the separate Text child created next,
        // which the master receives as dealText so it can set the wording.
        GameObject dealButton = Kit.Button("DealButton", gui, () => deal.Show()).gameObject;
        Text dealText = Kit.Text("Text", dealButton);
        // Kept as bossInfo and handed to the master as bossMissionInfo. Pressing it opens the
        // guild window through ShowGuild.
        GameObject bossInfo = Kit.Button("ExpeditionButton", gui, () => M.ShowGuild(), "Expedition ready").gameObject;
        // The event banner holds a name, the turns left, a countdown slider and a warning child.
        // The master receives all five as eventObject, eventName, eventTurnToEvent, eventSlider
        // and eventObjectWarning.
        GameObject eventObject = Kit.Obj("Event", gui, false);
        Text eventName = Kit.Text("Name", eventObject);
        Text eventTurns = Kit.Text("Turns", eventObject);
        Slider eventSlider = Kit.Slider("Countdown", eventObject, 5);
        GameObject eventWarning = Kit.Obj("Warning", eventObject, false);
        Kit.Text("Text", eventWarning, "The event comes next turn!");

        // OnTop groups the floating overlays: the building name, the danger mark, the save and
        // loading messages, and the parent for small gold popups.
        GameObject onTop = Kit.Obj("OnTop");
        GameObject buildingName = Kit.Obj("BuildingName", onTop, false);
        Text buildingNameText = Kit.Text("Text", buildingName);
        GameObject tileInDanger = Kit.Obj("TileInDanger", onTop, false);
        Kit.Text("Text", tileInDanger, "This tile is in danger!");
        GameObject saved = Kit.Obj("GameSaved", onTop, false);
        Kit.Text("Text", saved, "Game saved");
        GameObject loading = Kit.Obj("Loading", onTop, false);
        Kit.Text("Text", loading, "Loading...");
        GameObject smallGoldParent = Kit.Obj("SmallGold", onTop);
        // smallGold is a separate prefab, not a child of smallGoldParent. The master gets both,
        // the prefab as goldSmallPrefab and the parent's Transform as goldSmallParent.
        GameObject smallGold = Kit.Prefab("SmallGold");
        SmallGold sg = Kit.Add<SmallGold>(smallGold);
        sg.title = Kit.Text("Title", smallGold);
        sg.amount = Kit.Text("Amount", smallGold);

        // The list root, with its own Animator, becomes m.UnitList. Its Units child becomes
        // m.UnitParent.
        GameObject unitList = Kit.Obj("UnitList");
        Kit.Add<Animator>(unitList);
        GameObject units = Kit.Obj("Units", unitList);

        GameObject windows = Kit.Obj("Windows");
        // Built first because the missions window and the conquest window both store this same
        // AttackWindow.
        AttackWindow attack = AttackWin(windows);
        MissionsWin(windows, attack, island, kingdoms, cameraMaster);
        ConquestWindow conquest = Window<ConquestWindow>(windows, "ConquestWindow");
        conquest.attackWindow = attack;
        // The conquest window gets its own MissionPanel under it, separate from the one inside the
        // missions window, but it shares the attack window.
        conquest.missionControl = MissionPanel(conquest.gameObject);
        GuildWin(windows);
        EnemyGuildWindow enemyGuild = Window<EnemyGuildWindow>(windows, "EnemyGuildWindow");
        enemyGuild.name = Kit.Text("Name", enemyGuild.gameObject);
        enemyGuild.gold = Kit.Text("Gold", enemyGuild.gameObject);
        // The Claim button calls Claim on this window. Name and Gold are the only texts it holds.
        enemyGuild.claim = Kit.Button("ClaimButton", enemyGuild.gameObject, () => enemyGuild.Claim(), "Claim gold");
        // One builder serves both the camp window and the heal window. The two differ only in
        // UniqueName and object name, so the same HealWindow layout answers to either name.
        HealWin(windows, "CampWindow");
        HealWin(windows, "HealWindow");
        UpgradeWin(windows);
        RecrutWin(windows);
        TraderWin(windows);
        RandomItemWin(windows);
        InfoWindow info = Window<InfoWindow>(windows, "InfoWindow");
        info.nameText = Kit.Text("Name", info.gameObject);
        info.text = Kit.Text("Text", info.gameObject);
        BuildWin(windows);
        FactionWin(windows);

        GameObject unitWindows = Kit.Obj("UnitWindows");
        // The unit window is kept under UnitWindows, apart from the other windows. Its UniqueName
        // comes from the CampainUnit.UNIT_WINDOW constant, so lookups that use that constant find
        // this window.
        CampaiUnitWindow unitWindow = Window<CampaiUnitWindow>(unitWindows, CampainUnit.UNIT_WINDOW);
        GameObject uw = unitWindow.gameObject;
        unitWindow.unitName = Kit.Text("UnitName", uw);
        // The chained assignment stores one UnitEditor both on the window and in editor. The
        // slider callbacks and the Random button capture that editor.
        UnitEditor editor = unitWindow.unitEditor = Kit.Add<UnitEditor>(uw);
        // The editor draws onto its own Character look inside the unit window and uses the looks
        // database shared with the master.
        editor.unitLookAssigner = Look(uw);
        editor.unitLookDatabase = looks;
        (unitWindow.armorSetSlider = Kit.Slider("ArmorSet", uw, 69, v => { editor.SetArmorSet((int)v); editor.SetLook(); })).wholeNumbers = true;
        (unitWindow.weaponSlider = Kit.Slider("Weapon", uw, 69, v => { editor.SetWeapon((int)v); editor.Render(); })).wholeNumbers = true;
        // Like the armor set and weapon sliders, wholeNumbers makes this slider step in integers,
        // so the (int) cast drops nothing. The armor set callback calls SetLook, while the weapon
        // and helmet callbacks call Render.
        Slider helmet = unitWindow.helmetSlider = Kit.Slider("Helmet", uw, 69, v => { editor.SetHelmet((int)v); editor.Render(); });
        helmet.wholeNumbers = true;
        // Lowered to -1, so the helmet slider reaches one step below the others' lowest value, and
        // SetHelmet receives -1 at that step.
        helmet.minValue = -1;
        Kit.Button("RandomButton", uw, () => editor.Random(), "Random");

        NotificationControl notification = Kit.Add<NotificationControl>(Kit.Obj("Notification", null, false));
        notification.title = Kit.Text("Title", notification.gameObject);
        notification.text = Kit.Text("Text", notification.gameObject);
        // OK calls back into the control. The title and text are stored on the control for it to
        // fill in.
        Kit.Button("OKButton", notification.gameObject, () => notification.OK(), "OK");

        GameObject exit = Kit.Obj("Exit", null, false);
        // The button labelled Save calls SaveExit, and the one labelled Save and exit calls Exit.
        // The exit object itself reaches the master as m.exit.
        Kit.Button("SaveButton", exit, () => M.SaveExit(), "Save");
        Kit.Button("SaveExitButton", exit, () => M.Exit(), "Save and exit");
        Kit.Button("ExitNoSaveButton", exit, () => M.ExitNoSave(), "Exit without saving");
        Kit.Button("OptionsButton", exit, () => options.gameObject.SetActive(true), "Options");
        Kit.Button("BackButton", exit, () => M.HideExit(), "Back");

        // Both buttons of the invade dialog go to the master, which also receives the dialog as
        // ConquerDialog.
        GameObject conquer = Kit.Obj("ConquerDialog", null, false);
        Kit.Text("Text", conquer, "Invade this kingdom?");
        Kit.Button("AcceptButton", conquer, () => M.AcceptConqureDialog(), "Invade");
        Kit.Button("CancelButton", conquer, () => M.HideConqureDialog(), "Cancel");

        // Every field assigned below points at an object made earlier in Build. The master is the
        // one component that links the HUD, windows, overlays, camera and database together.
        CampainMaster m = Kit.Add<CampainMaster>(Kit.Obj("CampainMaster"));
        m.unitPrefab = UnitPrefab();
        m.loading = loading;
        m.gameSavedObject = saved;
        m.UnitParent = units;
        m.UnitWindows = unitWindows;
        m.NonUnitWindows = windows;
        m.UnitList = unitList;
        m.ifWindowCanvas = guiGroup;
        m.factionsButton = factionsButton;
        m.dealButton = dealButton;
        m.dealText = dealText;
        m.buildingName = buildingName;
        m.buildingNameText = buildingNameText;
        m.Options = options;
        m.OnTop = onTop;
        m.GUI = gui;
        m.mainCameraAnimator = cameraAnimator;
        m.mainCamera = camera;
        m.missionsButton = missionsButton;
        m.ConquerDialog = conquer;
        m.dealControl = deal;
        m.UnitLookDatabase = looks;
        m.Database = db;
        // Two gold reward icons, listed with maxAmount 50 and then 200. Both use the placeholder
        // Kit.Sprite, as do the other reward icons.
        m.GoldRewordIcons = new List<GoldIcon> { new GoldIcon { maxAmount = 50, sprite = Kit.Sprite }, new GoldIcon { maxAmount = 200, sprite = Kit.Sprite } };
        m.GoldRewordIcon = Kit.Sprite;
        m.ExceptionRewordIcon = Kit.Sprite;
        m.money = gold;
        m.exit = exit;
        m.tooltipStatic = tooltipStatic;
        m.goldSmallPrefab = smallGold;
        m.goldSmallParent = smallGoldParent.transform;
        m.guildTile = guildTile;
        m.bossMissionInfo = bossInfo;
        // MusicMaster.Instance is read once, during Build, rather than on demand as M is.
        m.musicMaster = MusicMaster.Instance;
        m.eventObject = eventObject;
        m.eventObjectWarning = eventWarning;
        m.eventSlider = eventSlider;
        m.eventTurnToEvent = eventTurns;
        m.eventName = eventName;
        m.positiveEvent = Color.green;
        m.negativeEvent = Color.red;
        // Sky colours as RGB values in the 0 to 1 range: a light blue by default and a dark red
        // during conquest.
        m.defaultSkyColor = new Color(0.5f, 0.75f, 0.95f);
        m.conquestSkyColor = new Color(0.6f, 0.3f, 0.3f);
        m.tileInDanger = tileInDanger;
        m.notificationControl = notification;
    }

    /// <summary>A tile tagged "Tile": an animator and its event relay, the body (present), the building sprite, not-owned and blocked marks.</summary>
    static CampainTile Tile(GameObject island, string name, int x, int y, int ring, Building.Type home, Building.Type other)
    {
        // The "Tile" tag is set on the tile root. The object name is the label given at the call
        // site, such as Castle or Wild3.
        GameObject go = Kit.Obj(name, island, true, "Tile");
        // Converts axial hex coordinates to a local position: x plus half of y horizontally, and y
        // times 0.87 (close to √3/2) vertically, so neighbours sit about one unit apart. For
        // example, Village (1,-1) lands at (0.5, -0.87) and Mine (-1,1) at (-0.5, 0.87).
        go.transform.localPosition = new Vector3(x + y * 0.5f, y * 0.87f, 0);
        CampainTile t = Kit.Add<CampainTile>(go);
        t.x = x;
        t.y = y;
        // ring is 0 for the guild, 1 for its six neighbours and 2 for the outer corners, as passed
        // by Build.
        t.ring = ring;
        t.homeBuilding = home;
        t.islandBuilding = other;
        t.animator = Kit.Add<Animator>(go);
        // The animation control gets a back reference to its tile, so events from this tile's
        // Animator can reach the tile.
        Kit.Add<CampainTileAnimationControl>(go).CampainTile = t;
        t.body = Kit.Obj("Body", go);
        // The building sprite is a child of Body, while the NotOwned and Blocked marks sit beside
        // Body on the tile root.
        t.buildingSprite = Kit.Child<SpriteRenderer>("Building", t.body);
        t.notOwned = Kit.Obj("NotOwned", go, false);
        t.blocked = Kit.Obj("Blocked", go, false);
        return t;
    }

    /// <summary>A window registered under its holder by UniqueName (also its object name), with a close button.</summary>
    static T Window<T>(GameObject holder, string name) where T : CampainWindow
    {
        T w = Kit.Child<T>(name, holder);
        // UniqueName equals the object name, so a window can be found by either. For example,
        // "FactionWindow" is both the name of the faction window's object and the key passed to
        // ShowWindow.
        w.UniqueName = name;
        // The lambda captures w, so each Close button closes only its own window.
        Kit.Button("CloseButton", w.gameObject, () => w.CloseWindow(), "Close");
        return w;
    }

    /// <summary>The unit list entry prefab, tagged "Unit": name, health, selection mark, portrait render and look.</summary>
    static GameObject UnitPrefab()
    {
        GameObject go = Kit.Prefab("CampainUnit", "Unit");
        CampainUnit u = Kit.Add<CampainUnit>(go);
        // The double-click component is given the unit on the same prefab.
        Kit.Add<CampainUnitEditDbClick>(go).CampainUnit = u;
        u.unitName = Kit.Text("Name", go);
        u.health = Kit.Text("Health", go);
        u.healthFill = Kit.Image("HealthFill", go);
        u.selected = Kit.Obj("Selected", go, false);
        Kit.Text("Text", u.selected, "Selected");
        u.render = Kit.Child<RawImage>("Render", go);
        u.renderCamera = Kit.Child<Camera>("RenderCamera", go);
        // Look adds a Character child with the four part renderers, separate from the Render and
        // RenderCamera children.
        u.unitLook = Look(go);
        return go;
    }

    /// <summary>
    /// Builds a Character child whose parts list holds four SpriteRenderers in a fixed order: index
    /// 0 is Helmet, 1 Torso, 2 Weapon1H and 3 Shield. The unit prefab, the unit window and every
    /// selector entry use this helper, so all three share that part order.
    /// </summary>
    static UnitLookAssigner Look(GameObject parent)
    {
        GameObject go = Kit.Obj("Character", parent);
        UnitLookAssigner look = Kit.Add<UnitLookAssigner>(go);
        look.parts = new List<SpriteRenderer>();
        foreach (string part in new[] { "Helmet", "Torso", "Weapon1H", "Shield" })
        {
            look.parts.Add(Kit.Child<SpriteRenderer>(part, go));
        }
        return look;
    }

    /// <summary>The units to choose from in the heal, recruit and upgrade windows (entries unit_0, unit_1, ...).</summary>
    static UnitsSelector Selector(GameObject parent)
    {
        UnitsSelector s = Kit.Child<UnitsSelector>("Units", parent);
        // Entries are parented directly under the selector itself.
        s.entriesParent = s.transform;
        s.entryPrefab = Kit.Prefab("UnitEntry");
        // Each call builds a fresh entry prefab with a Button, a render, a camera and its own
        // look. The camp, heal, upgrade and recruit windows therefore each hold their own entry
        // prefab.
        CampainUnitSelector e = Kit.Add<CampainUnitSelector>(s.entryPrefab);
        Kit.Add<Button>(s.entryPrefab);
        e.render = Kit.Child<RawImage>("Render", s.entryPrefab);
        e.camera = Kit.Child<Camera>("Camera", s.entryPrefab);
        e.unitLook = Look(s.entryPrefab);
        return s;
    }

    /// <summary>
    /// Returns the CampainMoneyText added to the new Text's object. Windows store this component as
    /// their cost field.
    /// </summary>
    static CampainMoneyText Cost(string name, GameObject parent) => Kit.Add<CampainMoneyText>(Kit.Text(name, parent).gameObject);

    /// <summary>
    /// Each call makes a new prefab with one Image, so the attack window and each mission panel get
    /// their own enemy icon prefab.
    /// </summary>
    static GameObject EnemyIcon()
    {
        GameObject go = Kit.Prefab("Enemy");
        Kit.Add<Image>(go);
        return go;
    }

    /// <summary>An inventory whose items (named by item id) are its children.</summary>
    static Inventory Inv(string name, GameObject parent, string id)
    {
        Inventory inv = Kit.Child<Inventory>(name, parent);
        // The id tells inventories apart. The guild and trader windows both use "player", while
        // "trader" and "loot" are each used once.
        inv.id = id;
        inv.itemsParent = inv.transform;
        // The item prefab comes from CombatScene.Item, the same builder the combat inventory uses.
        // Each call creates a new prefab.
        inv.itemPrefab = CombatScene.Item();
        return inv;
    }

    /// <summary>A mission's details with its Claim button.</summary>
    static MissionControl MissionPanel(GameObject parent)
    {
        // Called twice: inside the missions window's MissionPanel object and directly under the
        // conquest window.
        MissionControl c = Kit.Child<MissionControl>("Mission", parent);
        GameObject go = c.gameObject;
        c.title = Kit.Text("Title", go);
        c.description = Kit.Text("Description", go);
        c.dificulty = Kit.Text("Dificulty", go);
        c.turns = Kit.Text("Turns", go);
        c.reword = Kit.Image("Reword", go);
        c.rewordTooltip = Kit.Add<TooltipParser>(c.reword.gameObject);
        c.enemiesParent = Kit.Obj("Enemies", go).transform;
        c.enemyPrefab = EnemyIcon();
        Kit.Button("ClaimButton", go, () => c.Claim(), "Claim");
        return c;
    }

    static AttackWindow AttackWin(GameObject windows)
    {
        AttackWindow a = Window<AttackWindow>(windows, "AttackWindow");
        GameObject go = a.gameObject;
        // Set to true, as in RandomItemWin.
        a.showUnitList = true;
        a.title = Kit.Text("Title", go);
        a.description = Kit.Text("Description", go);
        a.dificulty = Kit.Text("Dificulty", go);
        a.reword = Kit.Image("Reword", go);
        a.rewordTooltip = Kit.Add<TooltipParser>(a.reword.gameObject);
        a.enemiesParent = Kit.Obj("Enemies", go).transform;
        a.enemyPrefab = EnemyIcon();
        a.unitsParent = Kit.Obj("Team", go).transform;
        // The team entry prefab holds a render, a name, a health bar and a health text. Its parent
        // for entries is the Team object stored as unitsParent.
        GameObject p = a.unitPrefab = Kit.Prefab("TeamUnit");
        AttackWindowImageUnit u = Kit.Add<AttackWindowImageUnit>(p);
        u.image = Kit.Child<RawImage>("Render", p);
        u.name = Kit.Text("Name", p);
        u.healthFill = Kit.Image("HealthFill", p);
        u.unitHealth = Kit.Text("Health", p);
        a.unitsCount = Kit.Text("UnitsCount", go);
        a.attack = Kit.Button("AttackButton", go, () => a.Attack(), "Attack");
        return a;
    }

    /// <summary>The missions window: one BattlePlace per island (Home at the island, the others at their kingdom marker).</summary>
    static void MissionsWin(GameObject windows, AttackWindow attack, GameObject island, GameObject kingdoms, CampainCameraMaster cameraMaster)
    {
        MissionsWindow w = Window<MissionsWindow>(windows, "MissionsWindow");
        GameObject go = w.gameObject;
        // The camera master keeps this window, and CameraEvents reads its places from there every
        // frame.
        cameraMaster.MissionsWindow = w;
        w.attackWindow = attack;
        // The panel is built inside its own MissionPanel object, which is created with the same
        // false flag as the other panels shown on demand.
        w.missionControl = MissionPanel(Kit.Obj("MissionPanel", go, false));
        // A second skip-turn button with the same action as the HUD one, stored on the window as
        // nextTurn.
        w.nextTurn = Kit.Button("SkipTurnButton", go, () => M.SkipTurn(), "Skip turn").gameObject;
        w.places = new List<BattlePlace>();
        int i = 0;
        // Creates one BattlePlace per Mission.Place value, in the order Enum.GetValues returns
        // them (ascending underlying value). Each place is a child named after its value.
        foreach (Mission.Place type in Enum.GetValues(typeof(Mission.Place)))
        {
            BattlePlace p = Kit.Child<BattlePlace>(type.ToString(), go);
            GameObject pg = p.gameObject;
            p.type = type;
            // Home is the only place without a progress bar.
            p.HaveProgressbar = type != Mission.Place.Home;
            // Home uses the island object itself as its tile. Every other place gets a new marker
            // of the same name under Kingdoms.
            p.tile = type == Mission.Place.Home ? island : Kit.Obj(type.ToString(), kingdoms);
            // i counts every value, Home included, so markers sit 4 apart along x at y = 6, with a
            // gap where Home falls. The place at i = 2 goes to x = -2, and the one at i = 4 to x =
            // 6.
            if (p.tile != island) p.tile.transform.localPosition = new Vector3(4 * i - 10, 6, 0);
            i++;
            Kit.Text("Name", pg, type.ToString());
            p.missionsParent = Kit.Obj("Missions", pg);
            // Each place gets its own MissionPlace prefab with an icon, turns text and a Selected
            // mark.
            GameObject mp = p.missionPrefab = Kit.Prefab("MissionPlace");
            MissionPlace place = Kit.Add<MissionPlace>(mp);
            place.icon = Kit.Image("Icon", mp);
            place.turns = Kit.Text("Turns", mp);
            place.selected = Kit.Obj("Selected", mp, false);
            Kit.Text("Text", place.selected, "Selected");
            p.progresObj = Kit.Obj("Reputation", pg);
            p.progresImage = Kit.Image("Bar", p.progresObj);
            p.progresText = Kit.Text("Text", p.progresObj);
            p.yourFaction = Kit.Obj("YourFaction", pg, false);
            Kit.Add<TooltipParser>(p.yourFaction).tooltip = "Joined #green={_player_faction}#";
            Kit.Text("Text", p.yourFaction, "Your faction");
            p.enemyFaction = Kit.Obj("EnemyFaction", pg, false);
            Kit.Add<TooltipParser>(p.enemyFaction).tooltip = "Joined #red={_enemy_faction}#";
            Kit.Text("Text", p.enemyFaction, "Enemy faction");
            // p is declared inside the loop body, so each lambda captures its own iteration's
            // place and each Conquer button acts on that place.
            p.conquestButton = Kit.Button("ConquestButton", pg, () => p.Conquer(), "Conquer");
            w.places.Add(p);
        }
    }

    static void GuildWin(GameObject windows)
    {
        // The type is CastleWindow, but it is registered as "GuildWindow", and lookups must use
        // that registered name.
        CastleWindow w = Window<CastleWindow>(windows, "GuildWindow");
        GameObject go = w.gameObject;
        w.buildingName = Kit.Text("BuildingName", go);
        w.buildingIcon = Kit.Image("BuildingIcon", go);
        w.defaultIcon = Kit.Sprite;
        w.iconTooltip = Kit.Add<TooltipParser>(w.buildingIcon.gameObject);
        w.buildingDescription = Kit.Text("BuildingDescription", go);
        w.noMoreMissions = Kit.Obj("NoMoreMissions", go, false);
        Kit.Text("Text", w.noMoreMissions, "There are no more expeditions to make!");
        GameObject expedition = Kit.Obj("Expedition", go);
        // The CanvasGroup spans the expedition cost and button together.
        w.ExpeditionGroup = Kit.Add<CanvasGroup>(expedition);
        w.unitCost = Cost("Cost", expedition);
        w.MakeBossButton = Kit.Button("ExpeditionButton", expedition, () => w.MakeBossFight(), "Prepare expedition");
        Kit.Add<TooltipParser>(w.MakeBossButton.gameObject);
        w.NoExpeditionInfo = Kit.Obj("NoExpeditionInfo", go, false);
        w.NoExpeditionInfoText = Kit.Text("Text", w.NoExpeditionInfo);
        // Uses id "player", the same id as the trader window's player inventory.
        w.inventory = Inv("Inventory", go, "player");
    }

    static void HealWin(GameObject windows, string name)
    {
        HealWindow w = Window<HealWindow>(windows, name);
        GameObject go = w.gameObject;
        w.WindowName = Kit.Text("WindowName", go);
        w.content = Kit.Obj("Content", go);
        // The selector, health bar, info, cost and Heal button all sit inside Content. The "No"
        // message sits beside Content, so the two can be shown or hidden independently.
        w.unitsSelector = Selector(w.content);
        w.progress = Kit.Image("HealthBar", w.content);
        w.healthInfo = Kit.Text("HealthInfo", w.content);
        w.unitCost = Cost("Cost", w.content);
        w.heal = Kit.Button("HealButton", w.content, () => w.Heal(), "Heal");
        w.no = Kit.Obj("No", go, false);
        Kit.Text("Text", w.no, "Nobody is wounded.");
    }

    static void UpgradeWin(GameObject windows)
    {
        UpgradeWindow w = Window<UpgradeWindow>(windows, "UpgradeWindow");
        GameObject go = w.gameObject;
        w.WindowName = Kit.Text("WindowName", go);
        w.skillPoints = Kit.Text("SkillPoints", go);
        w.unitsSelector = Selector(go);
        w.abilityParent = Kit.Obj("Skills", go).transform;
        // Each skill row has a name, points, an icon with its own CanvasGroup, and two marks for
        // not discovered and learned.
        GameObject p = w.abilityPrefab = Kit.Prefab("Skill");
        AbilityList row = Kit.Add<AbilityList>(p);
        row.abilityName = Kit.Text("Name", p);
        row.points = Kit.Text("Points", p);
        row.skillObject = Kit.Image("Icon", p).gameObject;
        Kit.Add<CanvasGroup>(row.skillObject);
        row.UnavaliableInfo = Kit.Obj("NotDiscovered", p, false);
        Kit.Text("Text", row.UnavaliableInfo, "Not discovered");
        row.AddedInfo = Kit.Obj("Added", p, false);
        Kit.Text("Text", row.AddedInfo, "Learned");
        // Unlike most buttons here, this one is given the row component and the names "Add" and
        // "Learn" instead of a lambda.
        row.AddButton = Kit.Button("AddButton", p, row, "Add", "Learn");
    }

    static void RecrutWin(GameObject windows)
    {
        RecrutWindow w = Window<RecrutWindow>(windows, "RecrutWindow");
        GameObject go = w.gameObject;
        w.WindowName = Kit.Text("WindowName", go);
        w.unitsContent = Kit.Obj("Content", go);
        w.unitsSelector = Selector(w.unitsContent);
        w.infoText = Kit.Text("Info", go);
        w.unitCost = Cost("Cost", go);
        // The Recruit button calls AddSolider on the window.
        w.Recrut = Kit.Button("RecrutButton", go, () => w.AddSolider(), "Recruit");
        w.skillParent = Kit.Obj("Skills", go);
        w.skillPrefab = Kit.Prefab("SkillIcon");
        // The SkillDisplayer's image is the Image added to the same prefab object.
        Kit.Add<SkillDisplayer>(w.skillPrefab).image = Kit.Add<Image>(w.skillPrefab);
    }

    static void TraderWin(GameObject windows)
    {
        TraderWindow w = Window<TraderWindow>(windows, "TraderWindow");
        GameObject go = w.gameObject;
        w.traderName = Kit.Text("TraderName", go);
        w.playerGold = Kit.Text("PlayerGold", go);
        w.traderGold = Kit.Text("TraderGold", go);
        w.playerInventory = Inv("Player", go, "player");
        w.traderInventory = Inv("Trader", go, "trader");
        // The trade panel carries an Animation component. tradeObjectLeft is the Sell child and
        // tradeObjectRight the Buy child.
        w.tradeObject = Kit.Obj("Trade", go, false);
        Kit.Add<Animation>(w.tradeObject);
        w.tradeObjectLeft = Kit.Obj("Sell", w.tradeObject, false);
        w.tradeObjectRight = Kit.Obj("Buy", w.tradeObject, false);
        w.tradeInfo = Kit.Text("Info", w.tradeObject);
        w.tradeCost = Kit.Text("Cost", w.tradeObject);
    }

    static void RandomItemWin(GameObject windows)
    {
        RandomItemWindow w = Window<RandomItemWindow>(windows, "RandomItemWindow");
        GameObject go = w.gameObject;
        w.showUnitList = true;
        // The unit list starts empty.
        w.units = new List<CampainUnit>();
        w.windowName = Kit.Text("WindowName", go);
        w.cost = Cost("Cost", go);
        w.BlockTile = Kit.Text("BlockTurns", go);
        w.HurtChance = Kit.Text("HurtChance", go);
        GameObject chances = Kit.Obj("Chances", go);
        w.ChanceWheel = Kit.Add<TooltipParser>(chances);
        w.HighChance = Kit.Image("High", chances);
        w.MediumChance = Kit.Image("Medium", chances);
        w.LowChance = Kit.Image("Low", chances);
        w.Chance = Kit.Text("Text", chances);
        // The window field named go holds the Explore button; it is unrelated to the local go,
        // which is the window object.
        w.go = Kit.Button("ExploreButton", go, () => w.Explore(), "Explore");
        w.resultObj = Kit.Obj("Result", go, false);
        w.result = Kit.Text("Text", w.resultObj);
        // The loot inventory sits under the result object, together with its text and OK button.
        w.lootInventory = Inv("Loot", w.resultObj, "loot");
        Kit.Button("OKButton", w.resultObj, () => w.CloseReword(), "OK");
    }

    static void BuildWin(GameObject windows)
    {
        BuildWindow w = Window<BuildWindow>(windows, "BuildWindow");
        w.buildingsList = Kit.Obj("Buildings", w.gameObject);
        GameObject p = w.buildingPrefab = Kit.Prefab("Building");
        BuildingControl b = Kit.Add<BuildingControl>(p);
        b.bName = Kit.Text("Name", p);
        b.description = Kit.Text("Description", p);
        b.cost = Cost("Cost", p);
        b.image = Kit.Image("Image", p);
        b.content = Kit.Obj("Content", p);
        Kit.Add<CanvasGroup>(b.content);
        b.blocked = Kit.Obj("Blocked", p, false);
        Kit.Text("Text", b.blocked, "No plan");
        // The Build button is wired in the same way as the skill row's Add button: it is given the
        // control component and two names.
        b.build = Kit.Button("BuildButton", p, b, "Build", "Build");
        // NameFromText renames each building entry after its bName text in Start.
        Kit.Add<NameFromText>(p).text = b.bName;
    }

    static void FactionWin(GameObject windows)
    {
        FactionWindow w = Window<FactionWindow>(windows, "FactionWindow");
        GameObject go = w.gameObject;
        // Two FactionControl panels of the same layout, told apart only by their Faction.Type.
        w.playerFaction = FactionPanel(go, "PlayerFaction", Faction.Type.Player);
        w.enemyFaction = FactionPanel(go, "EnemyFaction", Faction.Type.Enemy);
        w.undecidedText = Kit.Text("Undecided", go);
        // Only the final battle button's GameObject is stored; the Undecided text sits beside the
        // two panels.
        w.finalBattle = Kit.Button("FinalBattleButton", go, () => w.StartBattle(), "Final battle").gameObject;
    }

    static FactionControl FactionPanel(GameObject parent, string name, Faction.Type type)
    {
        FactionControl f = Kit.Child<FactionControl>(name, parent);
        f.type = type;
        f.factionName = Kit.Text("Name", f.gameObject);
        f.places = Kit.Text("Kingdoms", f.gameObject);
        return f;
    }

    /// <summary>Stands in for the camera zoom-out animation's event, which lays out the missions window's islands.</summary>
    public class CameraEvents : MonoBehaviour
    {
        public Animator animator;
        public CampainCameraMaster master;

        void Update()
        {
            MissionsWindow w = master.MissionsWindow;
            // All three conditions are checked every frame: the animator's "Out" bool, an active
            // missions window, and at least one place whose object is not active. InitCanvas is
            // called on every frame all three hold, so the calls stop only once every place is
            // active or one of the other two conditions turns false.
            if (animator.GetBool("Out") && w.gameObject.activeSelf && w.places.Exists(p => !p.gameObject.activeSelf))
            {
                master.InitCanvas();
            }
        }
    }

    /// <summary>Names a list entry after its text on Start (after its Init), so the host can tell the entries apart.</summary>
    public class NameFromText : MonoBehaviour
    {
        public Text text;

        void Start()
        {
            // Start runs once, the first time the object is active, so the name matches the text
            // set before that moment.
            gameObject.name = text.text;
        }
    }
}
