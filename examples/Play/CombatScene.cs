/*
 * Builds the Combat scene in code: a GameMaster and a MapLoader sharing one object, the database
 * and looks, the tile prefab that carries the unit prefab, and the battle UI on a single canvas.
 * Build makes the unit prefab first and passes it into Tile, so the loader holds only the tile
 * prefab and reaches units through it. Ui wires each button to a GameMaster method and stores most
 * of the panels it makes on the GameMaster. Item is also used by the Campain scene to build every
 * inventory's item prefab.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The Combat scene: GameMaster with MapLoader and Database, tile and unit prefabs, and the battle UI.</summary>
public static class CombatScene
{
    public static void Build()
    {
        // The camera and the Clouds object are created but not kept.
        Kit.Camera();
        Kit.Obj("Clouds");
        Database db = Kit.Add<Database>(Kit.Obj("Database"));
        Kit.LoadDatabase(db);
        UnitLookDatabase looks = Kit.Looks(Kit.Obj("Looks"));
        GameObject canvas = Kit.Canvas();
        GameObject map = Kit.Obj("Map");
        GameObject gmObject = Kit.Obj("GameMaster");
        // MapLoader and GameMaster share the GameMaster object.
        MapLoader loader = Kit.Add<MapLoader>(gmObject);
        GameMaster gm = Kit.Add<GameMaster>(gmObject);
        gm.Database = db;
        gm.unitLookDatabase = looks;
        // 58 placeholder sprites named tile_0 to tile_57, unlike the ten tile sprites of the
        // Campain scene.
        gm.tilesToGenerate = Enumerable.Range(0, 58).Select(i => new Sprite { name = "tile_" + i }).ToArray();
        // The effect list starts empty.
        gm.effects = new List<GameMaster.EffectByName>();
        gm.AutoCharacter = Kit.Character("Character");
        gm.hitPointPrefab = Kit.Prefab("HitPoint");
        // HitPoints writes into the TextMeshPro added to the same prefab.
        Kit.Add<HitPoints>(gm.hitPointPrefab).textMesh = Kit.Add<TextMeshPro>(gm.hitPointPrefab);

        loader.tilesParent = map.transform;
        // Unit() runs first. Its prefab is stored only on the tile prefab as unitPrefab, not on
        // the loader or the GameMaster.
        loader.tilePrefab = Tile(Unit());
        // Environment objects are made from the names in this order: index 0 water, 1 grass, 2
        // dirt, 3 lava, 4 snow, 5 sand.
        loader.environments = "water grass dirt lava snow sand".Split(' ').Select(Kit.Blank).ToArray();

        UnitAnimator animator = Kit.Add<UnitAnimator>(Kit.Obj("UnitAnimator"));
        animator.smoke = Kit.Blank("Smoke");
        animator.heal = Kit.Blank("Heal");

        // Ui runs after gm.Database is set, because it looks up a skill in that database.
        Ui(canvas, gm);
    }

    /// <summary>The tile prefab: child 0 is the animated body whose child 0 renders the floor sprite.</summary>
    static GameObject Tile(GameObject unitPrefab)
    {
        GameObject go = Kit.Prefab("Tile", "Tile");
        TileControl t = Kit.Add<TileControl>(go);
        GameObject body = Kit.Obj("Body", go);
        Kit.Add<Animator>(body);
        // The floor sprite is a grandchild of the tile: Sprite under Body, which carries the
        // Animator.
        t.sprite = Kit.Child<SpriteRenderer>("Sprite", body);
        t.unitPrefab = unitPrefab;
        t.unitParent = Kit.Obj("Unit", go);
        t.EffectParent = Kit.Obj("Effects", go);
        t.infoMesh = Kit.Child<MeshRenderer>("Info", go).gameObject;
        t.infoMeshFront = Kit.Child<MeshRenderer>("InfoFront", go).gameObject;
        t.targetInfo = Kit.Child<SpriteRenderer>("Target", go);
        // Two sprites named range and attack, both alternatives for the one Target renderer.
        t.rangeTargetInfo = new Sprite { name = "range" };
        t.attackTargetInfo = new Sprite { name = "attack" };
        return go;
    }

    /// <summary>The unit prefab: UnitControl with its mesh (click and hover), info bars, shout bubble and effect prefabs.</summary>
    static GameObject Unit()
    {
        GameObject go = Kit.Prefab("Unit", "Unit");
        UnitControl u = Kit.Add<UnitControl>(go);
        Kit.Add<AudioSource>(go);
        Kit.Add<BlockerPath>(go);
        u.autoSorting = Kit.Add<AutoSorting>(go);
        u.Mesh = Kit.Obj("Mesh", go);
        Kit.Add<Animator>(u.Mesh);
        // Clicks and hovering are handled on the Mesh child, which also carries the Animator, not
        // on the unit root.
        Kit.Add<UnitClick>(u.Mesh);
        u.characterPlacer = Kit.Obj("Character", go);
        u.EffectsParent = Kit.Obj("Effects", go);
        // InfoObject groups the health and points bars, their texts, the damage text and the
        // warning.
        u.InfoObject = Kit.Obj("Info", go);
        u.healthInfo = Kit.Obj("HealthBar", u.InfoObject);
        u.pointsInfo = Kit.Obj("PointsBar", u.InfoObject);
        u.healthText = Kit.Tmp("Health", u.InfoObject);
        u.pointsText = Kit.Tmp("Points", u.InfoObject);
        u.damage = Kit.Tmp("Damage", u.InfoObject);
        u.warningInfo = Kit.Obj("Warning", u.InfoObject);
        u.shout = Kit.Obj("Shout", go);
        u.shoutText = Kit.Tmp("Text", u.shout);
        u.BloodPool = Kit.Obj("BloodPool", go);
        u.arrowAnimator = Kit.Child<Animator>("Arrow", go);
        u.icon = Kit.Child<SpriteRenderer>("Icon", go);
        u.UnitCamera = Kit.Child<Camera>("Camera", go);
        // A 256 × 256 render texture with a 16-bit depth buffer, created once on the prefab.
        u.Render = new RenderTexture(256, 256, 16) { name = "UnitRender" };
        u.hitInfoPrefab = Kit.Blank("HitInfo");
        u.iconInfoPrefab = Kit.Prefab("IconInfo");
        Kit.Add<IconInfo>(u.iconInfoPrefab).Sprite = Kit.Add<SpriteRenderer>(u.iconInfoPrefab);
        // Three missile prefabs built by the same helper, each holding one Arrow child.
        u.ArrowPrefab = Missile("ArrowShot");
        u.MagicPrefab = Missile("MagicShot");
        u.FireArrowPrefab = Missile("FireArrowShot");
        // Six named sound effects, each holding a one-clip array. soundEffectList has a single
        // entry, blast2.
        u.soundEffects = "fall Move arrowHit arrowLoad arrowStart 2handedattack".Split(' ')
            .Select(n => new UnitControl.SoundEffects { name = n, AudioClip = new[] { Kit.Clip } }).ToArray();
        u.soundEffectList = new[] { new UnitControl.SoundEffect { name = "blast2", AudioClip = Kit.Clip } };
        return go;
    }

    static GameObject Missile(string name)
    {
        GameObject go = Kit.Prefab(name);
        Kit.Obj("Arrow", go);
        return go;
    }

    static void Ui(GameObject canvas, GameMaster gm)
    {
        Kit.Text("Title", canvas, "Combat");
        gm.Overlay = Kit.Child<Animator>("Overlay", canvas);

        // The chained assignment stores the Deploy object on the GameMaster and keeps it for the
        // HUD below.
        GameObject deploy = gm.Deploy = Kit.Obj("Deploy", canvas);
        DeployHUD hud = Kit.Add<DeployHUD>(deploy);
        hud.UnitRender = Kit.Text("Unit", deploy).gameObject;
        hud.LeftUnit = Kit.Text("Left", deploy);
        hud.icon = Kit.Image("Icon", deploy);
        hud.health = Kit.Image("Health", deploy);
        hud.healthText = Kit.Text("HealthText", deploy);

        // The hover panel lives in a Panel child created with the false flag, while the UnitInfo
        // component sits on its parent.
        UnitInfo hover = Kit.Add<UnitInfo>(Kit.Obj("HoverInfo", canvas));
        hover.unitInfo = Kit.Obj("Panel", hover.gameObject, false);
        hover.unitNameText = Kit.Text("Name", hover.unitInfo);
        hover.unitHealth = Kit.Slider("Health", hover.unitInfo, 1);
        hover.unitHealthText = Kit.Text("HealthText", hover.unitInfo);
        hover.attack = Kit.Text("Attack", hover.unitInfo);
        hover.range = Kit.Text("Range", hover.unitInfo);
        hover.defense = Kit.Text("Defense", hover.unitInfo);
        hover.points = Kit.Text("Points", hover.unitInfo);

        SelectedUnitInfo selected = Kit.Add<SelectedUnitInfo>(Kit.Obj("Selected", canvas));
        selected.panel = Kit.Obj("Panel", selected.gameObject, false);
        selected.unitName = Kit.Text("Name", selected.panel);
        selected.health = Kit.Text("Health", selected.panel);
        selected.points = Kit.Text("Points", selected.panel);

        gm.EffectUI = Kit.Add<EffectUI>(Kit.Obj("Effects", canvas));
        gm.EffectUI.gameMaster = gm;
        gm.EffectUI.unitInfo = selected;
        // The type-level entry of the stackable item effect: its icon, and the text of its database entry.
        Skill bonus = gm.Database.Skills.Find(s => s.id == "BaseBonusEffect");
        gm.EffectUI.EffectsToCreate = new List<EffectUI.EffectData> { new EffectUI.EffectData { name = bonus.id, icon = Kit.Sprite, description = bonus.description } };
        gm.EffectUI.EffectIconPrefab = Kit.Prefab("EffectIcon");
        Kit.Add<Image>(gm.EffectUI.EffectIconPrefab);
        Kit.Add<EffectTooltip>(gm.EffectUI.EffectIconPrefab);
        Kit.Add<EffectUpdater>(gm.EffectUI.EffectIconPrefab).Cooldown = Kit.Text("Cooldown", gm.EffectUI.EffectIconPrefab);

        gm.AbilityObject = Kit.Obj("Abilities", canvas);
        gm.AbilityUI = Kit.Add<AbilityUI>(gm.AbilityObject);
        gm.AbilityUI.gameMaster = gm;
        GameObject abilityButton = gm.AbilityUI.AbilityButtonPrefab = Kit.Prefab("Ability");
        // The button's targetGraphic is the Image on the same prefab object.
        Kit.Add<Button>(abilityButton).targetGraphic = Kit.Add<Image>(abilityButton);
        Kit.Add<AbilityTooltip>(abilityButton);
        Kit.Text("Cooldown", abilityButton);

        UIControl uiControl = Kit.Add<UIControl>(Kit.Obj("HUD", canvas));
        uiControl.UIUnitInfo = Kit.Obj("UnitList", uiControl.gameObject);
        // The unit panels' parent is Units inside the HUD's UnitList, and their prefab comes from
        // UnitPanel.
        gm.UIUnitInfoParent = Kit.Obj("Units", uiControl.UIUnitInfo);
        gm.UIUnitInfoPrefab = UnitPanel();
        gm.FightUI = uiControl.fightInfo = Kit.Obj("FightInfo", uiControl.gameObject, false);
        Kit.Text("Text", gm.FightUI, "Fight!");
        Toggle list = Kit.Toggle("SwitchUnitList", canvas);
        // isOn is set before the listener is added, so building the toggle does not call
        // SetUnitList. The listener ignores v and passes the toggle itself.
        list.isOn = true;
        list.onValueChanged.AddListener(v => gm.SetUnitList(list));
        gm.switchUnitList = list.gameObject;

        gm.nextTurn = Kit.Button("NextTurn", canvas, () => gm.PlayerNextTurn(), "End turn").gameObject;
        gm.options = Kit.Obj("Actions", canvas);
        Kit.Button("Items", gm.options, () => gm.ShowInventory(), "Items");
        // Only the peaceful button's object is kept on the GameMaster; the Items and Menu buttons
        // are not stored.
        gm.peacefulButton = Kit.Button("Peaceful", gm.options, () => gm.ShowPeaceful(), "Peaceful solution").gameObject;
        Kit.Button("Menu", gm.options, () => gm.ShowExit(), "Menu");

        gm.inventoryObject = Kit.Obj("Inventory", canvas, false);
        gm.Inventory = Kit.Add<Inventory>(gm.inventoryObject);
        gm.Inventory.itemsParent = Kit.Obj("Items", gm.inventoryObject).transform;
        gm.Inventory.itemPrefab = Item();
        Kit.Button("Close", gm.inventoryObject, () => gm.HideInventory(), "Close");

        // The peaceful panel is built by its own helper and stored as peacefulSolution.
        gm.peacefulSolution = Peaceful(canvas);

        gm.ExitMenu = Kit.Obj("ExitMenu", canvas, false);
        Kit.Button("Resume", gm.ExitMenu, () => gm.HideExit(), "Resume");
        Kit.Button("Surrender", gm.ExitMenu, () => gm.Surrender(), "Surrender");
        Kit.Button("Reload", gm.ExitMenu, () => gm.Reload(), "Reload");
        Kit.Button("Quit", gm.ExitMenu, () => gm.Exit(), "Quit");

        // The win and lose screens differ only in name and text; both Continue buttons call
        // BackToCampain.
        gm.UIEndBattleWin = EndScreen(canvas, "Win", "Victory!", gm);
        gm.UIEndBattleLose = EndScreen(canvas, "Lose", "Defeat!", gm);
        gm.loading = Kit.Obj("Loading", canvas, false);
        Kit.Text("Text", gm.loading, "Loading...");

        GameObject settings = Kit.Obj("Settings", canvas, false);
        gm.Options = Kit.Add<Options>(settings);
        // The settings panel gets its Options component and Kit.Mixer here, unlike the Campain
        // scene, which uses MenuScene.OptionsWindow.
        gm.Options.mixer = Kit.Mixer;

        Console console = MenuScene.MakeConsole(canvas);
        Kit.Button("ConsoleButton", canvas, () => console.Toggle(), "Console");
    }

    /// <summary>One player unit's panel in the unit list: render, health and points bars, selection frame; clicking selects.</summary>
    static GameObject UnitPanel()
    {
        GameObject go = Kit.Prefab("UnitPanel");
        UIUnitInfo info = Kit.Add<UIUnitInfo>(go);
        Kit.Add<Animation>(go);
        // As with other component buttons, it is given the UIUnitInfo and the name "Click" instead
        // of a lambda.
        Kit.Button("Select", go, info, "Click");
        info.render = Kit.Child<RawImage>("Render", go);
        info.health = Kit.Image("Health", go).gameObject;
        info.points = Kit.Image("Points", go).gameObject;
        info.selectingSprite = Kit.Image("Frame", go);
        info.selectingSprite2 = Kit.Image("Frame2", go);
        info.icon = Kit.Image("Icon", go);
        return go;
    }

    /// <summary>An inventory entry: icon, amount and tooltip.</summary>
    internal static GameObject Item()
    {
        // A new prefab on each call; the Combat inventory and every Campain inventory each get
        // their own.
        GameObject go = Kit.Prefab("Item");
        ItemControl item = Kit.Add<ItemControl>(go);
        item.icon = Kit.Image("Icon", go);
        item.amount = Kit.Text("Amount", go);
        item.canvasGroup = Kit.Add<CanvasGroup>(go);
        item.tooltip = Kit.Add<TooltipParser>(go);
        return go;
    }

    /// <summary>The peaceful solution panel: its option buttons start locked and Init unlocks the affordable ones.</summary>
    static PeacefulSolution Peaceful(GameObject canvas)
    {
        GameObject go = Kit.Obj("Peaceful", canvas, false);
        PeacefulSolution p = Kit.Add<PeacefulSolution>(go);
        p.gold = Option(go, "Gold", () => p.Gold());
        p.suggesstion = Option(go, "Suggestion", () => p.Sugesstion());
        p.posion = Option(go, "Poison", () => p.Posion());
        p.magic = Option(go, "Magic", () => p.Magic());
        p.redirect = Option(go, "Map", () => p.Redirect());
        p.goldText = Kit.Text("GoldText", go);
        Kit.Button("Fight", go, () => p.Fight(), "Fight");
        // The failure message is parented to the canvas, not to the peaceful panel, so hiding the
        // panel does not hide the message with it.
        p.failedInfo = Kit.Obj("PeacefulFailed", canvas, false);
        Kit.Text("Text", p.failedInfo, "It did not work, prepare to fight!");
        // OK only deactivates the message object.
        Kit.Button("OK", p.failedInfo, () => p.failedInfo.SetActive(false), "OK");
        return p;
    }

    static Button Option(GameObject parent, string name, System.Action onClick)
    {
        // name is used for the object name, the label and the tooltip text alike.
        Button b = Kit.Button(name, parent, onClick, name);
        // Set to false here. PeacefulSolution decides later which options become usable.
        b.interactable = false;
        Kit.Add<TooltipParser>(b.gameObject).tooltip = name;
        return b;
    }

    static GameObject EndScreen(GameObject canvas, string name, string text, GameMaster gm)
    {
        GameObject go = Kit.Obj(name, canvas, false);
        Kit.Text("Text", go, text);
        // The captured gm is the GameMaster this scene built.
        Kit.Button("Continue", go, () => gm.BackToCampain(), "Continue");
        return go;
    }
}
