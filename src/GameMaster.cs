/*
 * Runs one combat scene. Awake builds the queued battle, or a random one, into units and a
 * generated map; Start places the enemies and opens deployment; Update reads input and calls Turn
 * every frame. Turn passes play between the two sides, held as a string in playerTurn, once the
 * acting side runs out of action points or its AI finishes. Around each switch it restores points,
 * counts down blocked tiles and runs the units' start- and end-turn effects. CheckWin ends the
 * fight when a side has no health left and writes the result, statistics, rewards and mission
 * timers into the save. It also supplies tooltip strings through GetString and applies inventory
 * items clicked for the selected unit.
 */
using HeroEditor.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unitycoding.UIWidgets;

// Game Master check info about character sides and ask MapLoader to generate map.
public class GameMaster : MonoBehaviour, ParserInterface, IInventoryReciever
{
    /// <summary>
    /// Party strings compared with UnitControl.party and primaryParty; playerTurn switches between
    /// PLAYER and ENEMY.
    /// </summary>
    public const string PLAYER = "player";
    public const string ENEMY = "enemy";
    public const string DYING = "dying";

    /// <summary>
    /// Holds whose turn it is. Build overwrites this starting value with PLAYER, or with ENEMY when
    /// the player is invading.
    /// </summary>
    public string playerTurn = "enemy";

    [Header("Enemy colors")]
    public Color UnitEnemyColor = Color.red;
    public Color UnitPlayerColor = Color.green;
    public bool Invaiding;
    public GameObject AutoCharacter;
    /// <summary>
    /// Set true once Build has generated a battle and false once either side wins. Turn and
    /// CheckWin return at once while it is false.
    /// </summary>
    bool running;
    Battle ActiveBattle;
    /// <summary>
    /// Result of peacefulSolution.Init for this battle. It also sets whether the peaceful button is
    /// visible.
    /// </summary>
    bool canShowPeaceful;



    [Header("Hightlight colors")]
    public Color enemyColor = Color.red;
    public Color targetColor = Color.red;
    public Color playerColor = Color.green;
    public Color noPointsColor = Color.grey;
    public Color selectedColor = Color.yellow;
    public Color targetingColor = Color.blue;

    public Color enemyRenderColor = Color.red;
    public Color playerRenderColor = Color.green;
    public Color selectedRenderColor = Color.yellow;
    public Color targetingRenderColor = Color.blue;
    public GameObject ExitMenu;
    /// <summary>
    /// Set in Awake, so after a scene load it points at that scene's GameMaster.
    /// </summary>
    private static GameMaster instance;
    public UnitLookDatabase unitLookDatabase;
    public Database Database;
    /// <summary>
    /// Copy of UnitManager.GetLockFlag, refreshed at the end of every Update.
    /// </summary>
    public int lockFlag = 0;

    [Header("End Battle")]
    public GameObject UIEndBattleWin;
    public GameObject UIEndBattleLose;

    [Header("Fight UI")]
    public GameObject FightUI;

    [Header("Effects")]
    public List<EffectByName> effects;

    public Sprite[] tilesToGenerate;
    public EffectUI EffectUI;
    public AbilityUI AbilityUI;
    public GameObject AbilityObject;

    public Animator Overlay;
    public GameObject nextTurn;
    public GameObject options;
    public GameObject UIUnitInfoParent;
    public GameObject UIUnitInfoPrefab;
    Tooltip tooltip;
    public GameObject Deploy;
    public PeacefulSolution peacefulSolution;
    public GameObject peacefulButton;
    [Header("Inventory")]
    public GameObject inventoryObject;
    public Inventory Inventory;
    [Header("Others")]
    public GameObject loading;
    public GameObject switchUnitList;
    /// <summary>
    /// Item store that GetItems creates the first time it is needed without a save, and then
    /// reuses.
    /// </summary>
    private TempInventory tempItems;
    /// <summary>
    /// Set by WinNow, so CheckWin declares a player win whatever health the enemies have left.
    /// </summary>
    private bool ForceWin;
    public Options Options;
    /// <summary>
    /// True while Tab is held; Update samples it every frame.
    /// </summary>
    bool HoldTab;
    /// <summary>
    /// Filled on first use by GetTiles and GetTilesAsDict. Once built, both are reused, because
    /// nothing in this class resets them.
    /// </summary>
    List<TileControl> cachedTiles = null;
    Dictionary<string, TileControl> cachedTiledDict = null;
    public GameObject hitPointPrefab;
    /// <summary>
    /// Once PlayerAI has been called, every later hand-over to the player also starts the player
    /// AI, provided UnitManager reports its AI finished.
    /// </summary>
    bool PlayerAIActivated;
    /// <summary>
    /// Lets PlayEnemyDeployedSound play the fall sound only for the first unit passed to it.
    /// </summary>
    private bool EnemyDeployedSounded;

    /// <summary>
    /// Name/prefab pair marked serializable so Unity can show the effects list in the Inspector.
    /// </summary>
    [System.Serializable]
    public struct EffectByName
    {
        public string effectName;
        public GameObject prefab;
    }

    /// <summary>
    /// Runs after Awake's Build, so units and map already exist. It routes inventory clicks to this
    /// object, opens the deploy panel, and then has MapLoader place enemies and UnitManager load
    /// them.
    /// </summary>
    public void Start()
    {
        Inventory.reciever = this;
        MusicMaster.Instance.Play("Combat");
        Deploy.SetActive(false);
        tooltip = UIUtility.Find<Tooltip>("Tooltip");
        Tutorial.NoticeEvent("battle_start", true);
        OverlayOut();
        ShowDeployingInfo();
        PlaceEnemies();
        Options.Refresh();
    }

    public void ShowInventory()
    {
        // Items are reloaded from GetItems on every opening, so the counts reflect items used
        // since the last time.
        Inventory.SetItems(GetItems().items);
        inventoryObject.SetActive(true);
    }

    /// <summary>
    /// Returns the loaded save when there is one. Without a save, every call returns the same
    /// TempInventory, so items used stay used for this GameMaster.
    /// </summary>
    public Itemable GetItems()
    {
        if (SaveManager.Instance.HaveSave())
        {
            return SaveManager.Instance.GetSave();
        }

        if (tempItems == null)
        {
            tempItems = new TempInventory();
        }

        return tempItems;
    }

    public void SetUnitList(Toggle toggle)
    {
        UIUnitInfoParent.SetActive(toggle.isOn);
    }

    public void HideInventory()
    {
        if (inventoryObject != null)
        {
            inventoryObject.SetActive(false);
        }

        HideTooltip();
    }

    internal static bool isPresent()
    {
        return instance != null;
    }

    public void HideTooltip()
    {
        if (tooltip != null)
        {
            tooltip.Close();
        }
    }

    public static GameMaster getInstance()
    {
        return instance;
    }

    public static bool RunningInstance()
    {
        return instance != null;
    }

    private void Awake()
    {
        Cursor.visible = true;
        Database.Instance = Database;
        // With no game loaded, a new save is created and written so later GetSave calls have data.
        // The first_peaceful flag is set on it, so Build's first-time peaceful prompt stays closed
        // for that save.
        if (!SaveManager.Instance.GameIsLoaded())
        {
            SaveManager.Instance.NewGame(new SaveData("Editor", "editor", 0));
            SaveManager.Instance.SaveGame();
            SaveManager.Instance.SetFlag("first_peaceful");
        }
        // UnitManager is reset and this instance registered before Build, which adds the battle's
        // units to UnitManager.
        UnitManager.ResetInstance();
        instance = this;
        Build();
    }

    internal bool Running()
    {
        return running;
    }

    public void ShowDeployingInfo()
    {
        Deploy.SetActive(true);
    }
    public void PlaceEnemies()
    {
        GetComponent<MapLoader>().PlaceEnemies();
        UnitManager.getInstance().LoadEnemies();
    }

    public bool IsHoldingTab()
    {
        return HoldTab;
    }

    // Check inputs and win/lose conditions. 
    private void Update()
    {
        // Deployment state is read once per frame and gates the unit-list switch, the Space
        // shortcut and the turn buttons.
        bool deployingUnits = UnitManager.getInstance().DeployingUnits();
        switchUnitList.SetActive(!deployingUnits);
        // Each Escape press does one thing, in this order of priority: cancel ability targeting,
        // close the inventory, close the exit menu, or else open it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (UnitManager.getInstance().IsTargetingAbility())
            {
                UnitManager.getInstance().Reset();
            }
            else if (inventoryObject.activeSelf)
            {
                HideInventory();
            }
            else if (ExitMenu.activeSelf)
            {
                HideExit();
            }
            else
            {
                ShowExit();
            }
        }
        if (Input.GetKey(KeyCode.Tab))
        {
            HoldTab = true;
        }
        else
        {
            HoldTab = false;
        }

        // Space ends the turn only after deployment; PlayerNextTurn itself ignores the press
        // unless it is the player's turn.
        if (Input.GetKeyDown(KeyCode.Space) && !deployingUnits)
        {
            PlayerNextTurn();
        }

        // Turn is called every frame. It returns at once while the battle is stopped, UnitManager
        // is locked or units are still being deployed.
        Turn();
        lockFlag = UnitManager.getInstance().GetLockFlag();
        // The turn controls show only while the player has health left, deployment is over and it
        // is the player's turn.
        if (SumHealth(PLAYER) > 0 && !deployingUnits && playerTurn == PLAYER)
        {
            options.SetActive(true);
            nextTurn.SetActive(true);
        }
        else
        {
            options.SetActive(false);
            nextTurn.SetActive(false);
        }
    }

    public void HidePeacefulButton()
    {
        peacefulButton.SetActive(false);
    }

    public void ShowExit()
    {
        ExitMenu.SetActive(true);
        HideTooltip();
    }

    public void HideExit()
    {
        ExitMenu.SetActive(false);
        HideTooltip();
    }


    // Check status of battle.
    internal void Turn(bool forceTurn = false)
    {
        if (!running)
        {
            return;
        }
        if (UnitManager.getInstance().isLocked() || UnitManager.getInstance().DeployingUnits())
        {
            return;
        }
        // Unit highlights are cleared and win conditions are checked before any hand-over is
        // decided.
        UnitAnimator.GetInstance().Deselect();
        CheckWin();
        // This parses as playerTurn == PLAYER && ((SumPoints(PLAYER) <= 0) | forceTurn), so
        // forceTurn only hands over during the player's turn. Without it, the turn passes once the
        // living player units hold 0 points in total, for example two units with 0 and 0.
        if (playerTurn == PLAYER && SumPoints(PLAYER) <= 0 | forceTurn)
        {
            HideTooltip();
            UnitManager.getInstance().Deselect();
            // Hand-over order: player end-turn effects, restore enemy points and cooldowns, switch
            // playerTurn, count down blocked tiles, clear any lock, run enemy start-turn effects,
            // then start the enemy AI.
            RunEffects(PLAYER, "end_turn");
            HideTooltip();
            RestorePoints(ENEMY);
            playerTurn = ENEMY;
            TickTurn();
            UnitManager.getInstance().ForceUnlock();
            RunEffects(ENEMY, "start_turn");
            UnitManager.getInstance().RunAI(ENEMY);
        }
        // This is not an else. Right after a hand-over to the enemy it runs in the same call, and
        // play returns to the player at once if the enemies have no points after restoring or the
        // AI already reports finished.
        if (playerTurn == ENEMY)
        {
            if (SumPoints(ENEMY) <= 0 || AIFinished())
            {
                HideTooltip();

                RunEffects(ENEMY, "end_turn");
                HideTooltip();
                // Mirrors the enemy hand-over: restore player points and cooldowns, count down
                // tiles, unlock, call ReporpagatePoints, make tiles hop unless deploying, run
                // start-turn effects and select the next player unit.
                RestorePoints(PLAYER);
                playerTurn = PLAYER;
                TickTurn();
                UnitManager.getInstance().ForceUnlock();
                UnitManager.getInstance().ReporpagatePoints();
                if (!UnitManager.getInstance().DeployingUnits())
                {
                    JumpTiles(PLAYER);
                }

                RunEffects(PLAYER, "start_turn");
                UnitManager.getInstance().SelectNextUnit(PLAYER);
                // With PlayerAIActivated set, the player AI starts only when
                // UnitManager.AIFinished returns true.
                if (PlayerAIActivated && AIFinished())
                {
                    UnitManager.getInstance().RunAI(PLAYER);
                }
            }
        }
    }

    public void CheckWin()
    {
        if (!running)
        {
            return;
        }
        // The player win is tested first, so if both sides are out of health the player wins. A
        // side loses only when its summed health is at most 0 and AllDead finds no living unit
        // with that primaryParty. ForceWin skips both tests.
        if ((SumHealth(ENEMY) <= 0 && AllDead(ENEMY)) || ForceWin)
        {
            PlayerWin();
            running = false;
        }
        else if (SumHealth(PLAYER) <= 0 && AllDead(PLAYER))
        {
            EnemyWin();
            running = false;
        }
    }

    /// <summary>
    /// Runs on every hand-over in both directions. A tile with BlockedTime 2 is therefore free
    /// again after two switches, one full round; counts stop at 0. The tiles come from
    /// MapLoader.mapDict, not from the tag-based cache.
    /// </summary>
    private void TickTurn()
    {
        foreach (KeyValuePair<string, TileControl> tile in GetComponent<MapLoader>().mapDict)
        {
            if (tile.Value.BlockedTime > 0)
            {
                tile.Value.BlockedTime--;
            }
        }
        // UnitManager's cache is invalidated after the counts change.
        UnitManager.getInstance().InvalidCache();
    }

    /// <summary>
    /// The first call collects every object tagged Tile; tiles created later never reach the cached
    /// list. A tagged object without a TileControl adds a null entry.
    /// </summary>
    public List<TileControl> GetTiles()
    {
        if (cachedTiles == null)
        {
            GameObject[] temp = GameObject.FindGameObjectsWithTag("Tile");
            List<TileControl> list = new List<TileControl>();
            foreach (GameObject go in temp)
            {
                TileControl tileControl = go.GetComponent<TileControl>();
                list.Add(tileControl);
            }
            cachedTiles = list;
        }
        return cachedTiles;
    }

    /// <summary>
    /// Keys are "x,y", so a tile at x 3, y -1 becomes "3,-1". Dictionary.Add throws if two tiles
    /// share coordinates.
    /// </summary>
    public Dictionary<string, TileControl> GetTilesAsDict()
    {
        if (cachedTiledDict == null)
        {
            cachedTiledDict = new Dictionary<string, TileControl>();
            foreach (TileControl tileControl in GetTiles())
            {
                cachedTiledDict.Add(tileControl.x + "," + tileControl.y, tileControl);
            }
        }
        return cachedTiledDict;
    }

    internal TileControl GetTile(int x, int y)
    {
        // Indexing throws KeyNotFoundException for coordinates with no tile, so call IsTilePlaced
        // first when unsure.
        return GetTilesAsDict()[x + "," + y];
    }

    internal bool IsTilePlaced(int x, int y)
    {
        return GetTilesAsDict().ContainsKey(x + "," + y);
    }

    bool AIFinished()
    {
        return UnitManager.getInstance().AIFinished();
    }

    /// <summary>
    /// Runs the named effect hook (end_turn or start_turn in Turn) on each unit whose current party
    /// matches, passing null as the second argument.
    /// </summary>
    void RunEffects(string party, string effectType)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            var unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == party)
            {
                unitControl.RunEffects(effectType, null);
            }
        }
    }

    /// <summary>
    /// Records a loss: a story loss for the mission's place when there is a mission, then the lost
    /// status, statistics, a SaveManager turn, mission failure and the lost-battle achievement. The
    /// lose screen appears a second later through EnemyWinInfo.
    /// </summary>
    void EnemyWin()
    {
        running = false;
        if (ActiveBattle != null && ActiveBattle.Mission != null)
        {
            SaveManager.Instance.LoseBattleStory(ActiveBattle.Mission.place);
        }
        StartCoroutine(EnemyWinInfo());
        SaveManager.Instance.SetLastBattleStatus(false);
        SaveManager.Instance.GetSave().statistics.Battles++;
        SaveManager.Instance.GetSave().statistics.LostBattles++;
        SaveManager.Instance.Turn();
        FailMission();
        SaveManager.Instance.UnlockAchivments(Achievement.LOST_BATTLE);
    }

    private void FailMission()
    {
        // Missions without a reward are left untouched here.
        if (ActiveBattle == null || ActiveBattle.Mission == null || ActiveBattle.Mission.reword == null)
        {
            return;
        }

        SaveManager.Instance.LoseMission(ActiveBattle.Mission);
        // A lost event or boss mission sets its countdown to 5 turns, half the 10 that PlayerWin
        // sets on a win.
        if (ActiveBattle.Mission.type == Mission.Type.Event)
        {
            SaveManager.Instance.LoseEvent();
            SaveManager.Instance.GetSave().TurnToNextEvent = 5;
        }

        if (ActiveBattle.Mission.type == Mission.Type.Boss)
        {
            SaveManager.Instance.GetSave().TurnToNextBossMission = 5;
        }
    }

    void PlayerWin()
    {
        running = false;
        StartCoroutine(PlayerWinInfo());
        // Boss and event wins reset their countdowns to 10. Rewards and skill points are handed
        // out before the win is recorded and SaveManager.Turn advances. The win screen shows after
        // 0.1 seconds.
        if (ActiveBattle != null && ActiveBattle.Mission != null)
        {
            if (ActiveBattle.Mission.type == Mission.Type.Boss)
            {
                SaveManager.Instance.GetSave().TurnToNextBossMission = 10;
            }

            if (ActiveBattle.Mission.type == Mission.Type.Event)
            {
                SaveManager.Instance.GetSave().TurnToNextEvent = 10;
            }

            SaveManager.Instance.UnlockAchivments(Achievement.WIN_BATTLE);
            SaveManager.Instance.WinBattleStory(ActiveBattle.Mission.place);
        }
        AssignReword();
        AddSkillPoints();
        SaveManager.Instance.SetLastBattleStatus(true);
        SaveManager.Instance.GetSave().statistics.Battles++;
        SaveManager.Instance.GetSave().statistics.WinBattles++;
        SaveManager.Instance.Turn();
    }

    private IEnumerator PlayerWinInfo()
    {
        yield return new WaitForSeconds(0.1f);
        MusicMaster.Instance.PlaySet("battle_win", 1f);
        ShowEndInfo();
        yield return null;
    }

    private IEnumerator EnemyWinInfo()
    {
        yield return new WaitForSeconds(1f);
        MusicMaster.Instance.PlaySet("battle_lost", 1f);
        ShowEndInfo(false);
        yield return null;
    }

    private void AssignReword()
    {
        // Without a rewarded mission, no reward is given and WinMission is not called.
        if (ActiveBattle == null || ActiveBattle.Mission == null || ActiveBattle.Mission.reword == null)
        {
            return;
        }

        Reword reword = ActiveBattle.Mission.reword;
        SaveManager.Instance.AssignReword(reword);
        // Tile and building rewards also unlock an achievement, and both event and boss missions
        // count as a won event.
        if (reword.type == Reword.RewordType.TILE)
        {
            SaveManager.Instance.UnlockAchivments(Achievement.BUNDLE_MAN);
        }
        if (reword.type == Reword.RewordType.BUILDING)
        {
            SaveManager.Instance.UnlockAchivments(Achievement.ARCHITECT);
        }
        SaveManager.Instance.WinMission(ActiveBattle.Mission);
        if (ActiveBattle.Mission.type == Mission.Type.Event || ActiveBattle.Mission.type == Mission.Type.Boss)
        {
            SaveManager.Instance.WinEvent();
        }
    }

    /// <summary>
    /// Each player unit above 0 health gains one skill point on its UnitPrefab, so units that died
    /// get none.
    /// </summary>
    private void AddSkillPoints()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            var unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == PLAYER && unitControl.Health > 0f)
            {
                unitControl.getUnit().UnitPrefab.skillPoints++;
            }
        }
    }

    private static Party GeneratePartyFromAlive(string party)
    {
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Unit");
        List<Unit> list = new List<Unit>();
        foreach (GameObject go in temp)
        {
            UnitControl unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == party)
            {
                list.Add(unitControl.getUnit());
            }
        }

        return new Party(list);
    }

    void ShowEndInfo(bool win = true)
    {
        if (win)
        {
            UIEndBattleWin.SetActive(true);
            UIEndBattleLose.SetActive(false);
        }
        else
        {
            UIEndBattleWin.SetActive(false);
            UIEndBattleLose.SetActive(true);
        }
    }

    public void BackToCampain()
    {
        // The loading screen shows first. If SaveManager.CheckWin returns true, no scene is loaded
        // here, and with no ReturnScene the loading screen stays up as well.
        loading.SetActive(true);
        if (SaveManager.Instance.CheckWin()) {
            return;
        }
        if (ActiveBattle.ReturnScene != null)
        {
            SceneManager.LoadScene(ActiveBattle.ReturnScene);
        }
    }

    /// <summary>
    /// Kills every player unit silently, zeroing health on both the control and its UnitState, then
    /// forces a turn so the CheckWin inside Turn records the loss.
    /// </summary>
    public void Surrender()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            var unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == PLAYER)
            {
                unitControl.noDieSound = true;
                unitControl.Health = 0f;
                unitControl.getUnit().UnitState.health = 0f;
                unitControl.Die();
            }
        }
        Turn(forceTurn: true);
        HideExit();
    }

    public void WinNow()
    {
        // With ForceWin set, the next CheckWin is a player win even if an enemy survives. Every
        // non-player unit is then killed silently and the turn is forced.
        ForceWin = true;
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            var unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party != PLAYER)
            {
                unitControl.noDieSound = true;
                unitControl.Health = 0f;
                unitControl.Die();
            }
        }
        Turn(forceTurn: true);
        HideExit();
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Adds up the health of every unit in the party, dead or alive. It is used with AllDead for
    /// defeat, and on its own to show the turn controls.
    /// </summary>
    float SumHealth(string party)
    {
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Unit");
        float sum = 0;
        foreach (GameObject go in temp)
        {
            UnitControl unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == party)
            {
                sum += unitControl.Health;
            }
        }

        return sum;
    }

    /// <summary>
    /// Tests primaryParty, while the other party scans test party. Returns true for a side that has
    /// no units at all.
    /// </summary>
    bool AllDead(string party)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            UnitControl unitControl = go.GetComponent<UnitControl>();
            if (unitControl.primaryParty == party && unitControl.IsAlive())
            {
                return false;
            }
        }

        return true;
    }

    void JumpTiles(string party)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            UnitControl unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == party)
            {
                // Fires the Hop trigger on the animator of the tile under each of the party's
                // units.
                unitControl.tile.GetAnimator().SetTrigger("Hop");
            }
        }
    }

    /// <summary>
    /// Besides refilling points, it lowers each unit's ability cooldowns, so cooldowns count down
    /// once per turn of that side.
    /// </summary>
    void RestorePoints(string party)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
        {
            UnitControl unitControl = go.GetComponent<UnitControl>();
            if (unitControl.party == party)
            {
                unitControl.RestorePoints();
                unitControl.DecAbilityCooldown();
            }
        }
    }

    // Check player turn.
    internal bool IsTurn(string party)
    {
        return playerTurn == party;
    }

    internal GameObject MakeUIInfo(UnitControl unitControl)
    {
        return Instantiate(UIUnitInfoPrefab, UIUnitInfoParent.transform);
    }

    internal GameObject GetEffect(string effectName)
    {
        return Database.Instance.GetEffect(effectName);
    }

    /// <summary>
    /// Skips missing components and dead units, so leftover points on a dead unit never hold a turn
    /// open. For example, living units with 2 and 0 points plus a dead one with 3 give 2.
    /// </summary>
    public int SumPoints(string party)
    {
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Unit");
        int sum = 0;
        foreach (GameObject go in temp)
        {
            UnitControl unitControl = go.GetComponent<UnitControl>();
            if (unitControl != null && unitControl.IsAlive() && unitControl.party == party)
            {
                sum += unitControl.Points;
            }
        }
        return sum;
    }

    /// <summary>
    /// Zeroes the points of every player unit and forces the hand-over. Outside the player's turn,
    /// only the click sound and the tooltip hiding happen.
    /// </summary>
    public void PlayerNextTurn()
    {
        MusicMaster.Instance.PlaySet("click", 1f);
        if (playerTurn == PLAYER)
        {
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
            {
                var unitControl = go.GetComponent<UnitControl>();
                if (unitControl.party == PLAYER)
                {
                    unitControl.Points = 0;
                }
            }
            Turn(forceTurn: true);
        }

        HideTooltip();
    }

    internal void RunAIDelayed()
    {
        // Starts the enemy AI after a one-second wait, through a coroutine on this object.
        StartCoroutine(AIDelayed());
    }

    private IEnumerator AIDelayed()
    {
        yield return new WaitForSeconds(1f);
        UnitManager.getInstance().RunAI(ENEMY);
        yield return null;
    }

    public void PlayerAI()
    {
        // Turns on auto-play for the player. It starts now if it is the player's turn, and Turn
        // starts it again at each later hand-over to the player.
        PlayerAIActivated = true;
        if (playerTurn == PLAYER)
        {
            UnitManager.getInstance().RunAI(PLAYER);
        }
    }

    /// <summary>
    /// The active battle is queued again, so the new scene's GameMaster builds it in its own Awake.
    /// </summary>
    public void Reload()
    {
        loading.SetActive(true);
        SceneManager.LoadScene("Combat");
        // Queued right after the load request; Unity loads the scene later, so the battle is
        // already waiting when the new Build runs.
        BattleRunner.AddBattle(ActiveBattle);
    }

    private void Build()
    {
        // Clears UnitManager, then takes the queued battle from BattleRunner, generating and
        // queuing a random battle when none is waiting.
        UnitManager unitManager = UnitManager.getInstance();
        unitManager.clearUnits();
        Battle battle = BattleRunner.GetBattle();
        if (battle == null)
        {
            BattleRunner.AddBattle(BattleRunner.GenerateRandomBattle());
            battle = BattleRunner.GetBattle();
        }

        if (battle != null)
        {
            // A reload builds the same battle again, so its units start from the states of the first
            // build, not from what the fight left in them.
            battle.StartStates = battle.StartStates ?? battle.PlayerParty.units.Concat(battle.EnemyParty.units).ToDictionary(x => x, x => x.UnitState);
            foreach (var start in battle.StartStates)
            {
                // Only health and points are copied into a fresh UnitState; any other UnitState
                // fields start at their defaults on each build.
                start.Key.UnitState = new UnitState { health = start.Value.health, points = start.Value.points };
            }

            foreach (Unit unit in battle.PlayerParty.units)
            {
                unitManager.AddNewUnit(unit);
            }

            foreach (Unit unit in battle.EnemyParty.units)
            {
                unitManager.AddNewEnemy(unit);
            }

            // An invading player moves second: MapLoader is told, and the enemy takes the first
            // turn.
            if (battle.PlayerInvaiding)
            {
                GetComponent<MapLoader>().playerInvaide = true;
                playerTurn = ENEMY;
            }
            else
            {
                playerTurn = PLAYER;
            }

            ActiveBattle = battle;
            // The map is generated from the battle's tile indices, mapped to sprites by
            // CollectTilesPrefabs, and its environment tile.
            GetComponent<MapLoader>().Generate(battle, CollectTilesPrefabs(battle.Tiles), battle.EnvTile);
            running = true;

            RunPeaceful(SaveManager.Instance.GetSave(), battle);

            // The prompt opens by itself only when the save lacks the flag and
            // peacefulSolution.Init allowed a peaceful option. The flag is set before showing, so
            // the prompt appears once per save.
            if (!SaveManager.Instance.HasFlag("first_peaceful") && canShowPeaceful)
            {
                SaveManager.Instance.SetFlag("first_peaceful");
                ShowPeaceful();
            }
            Camera.main.clearFlags = CameraClearFlags.SolidColor;
            Camera.main.backgroundColor = battle.backgroundColor;
            // GameObject.Find only finds active objects, so Clouds must be active in the scene
            // when Build runs.
            GameObject.Find("Clouds").SetActive(battle.clouds);
        }
    }

    private void RunPeaceful(Save save, Battle battle)
    {
        canShowPeaceful = peacefulSolution.Init(save, battle, false);
        peacefulButton.SetActive(canShowPeaceful);
    }

    public void ShowPeaceful()
    {
        // Does nothing without a save or an active battle.
        if (SaveManager.Instance.HaveSave() && ActiveBattle != null)
        {
            peacefulSolution.Show();
        }
    }

    internal void PlayEnemyDeployedSound(UnitControl unit)
    {
        if (!EnemyDeployedSounded)
        {
            // The flag is set before the sound plays, so later calls do nothing.
            EnemyDeployedSounded = true;
            unit.PlayRandomSound("fall");
        }
    }

    private TileToGenerate[] CollectTilesPrefabs(int[] tiles)
    {
        // Each value in tiles indexes tilesToGenerate, so {0, 2, 2} wraps sprites 0, 2 and 2 in
        // that order; an index outside the array throws.
        TileToGenerate[] tilesPreafabs = new TileToGenerate[tiles.Length];
        for (int i = 0; i < tiles.Length; i++)
        {
            tilesPreafabs[i] = new TileToGenerate(tilesToGenerate[tiles[i]]);
        }

        return tilesPreafabs;
    }

    public string GetString(string key)
    {
        // Resolves tooltip keys: selectedUnit.* only while a unit is selected, hoveredUnit.* only
        // while one is hovered, and playerPoints always. Any other key, or a unit key with no
        // matching unit, returns an empty string.
        if (UnitManager.getInstance().isSelectingUnit())
        {
            switch (key)
            {
                case "selectedUnit.points":
                    return UnitManager.getInstance().getSelectedUnit().Points.ToString();
                case "selectedUnit.name":
                    return UnitManager.getInstance().getSelectedUnit().name;
                case "selectedUnit.maxPoints":
                    return UnitManager.getInstance().getSelectedUnit().MaxPoints.ToString();
                case "selectedUnit.health":
                    return UnitManager.getInstance().getSelectedUnit().Health.ToString();
                case "selectedUnit.maxHealth":
                    return UnitManager.getInstance().getSelectedUnit().MaxHealth.ToString();
                case "selectedUnit.attacks":
                    return UnitManager.getInstance().getSelectedUnit().MaxAttacks.ToString();
                case "selectedUnit.range":
                    return UnitManager.getInstance().getSelectedUnit().RangeAttack.ToString();
                case "selectedUnit.defense":
                    return UnitManager.getInstance().getSelectedUnit().Defense.ToString();
                case "selectedUnit.attack":
                    return UnitManager.getInstance().getSelectedUnit().AttackHit.ToString();
            }
        }
        if (UnitManager.getInstance().IsHoveringUnit())
        {
            switch (key)
            {
                case "hoveredUnit.points":
                    return UnitManager.getInstance().GetHoveredUnit().Points.ToString();
                case "hoveredUnit.name":
                    return UnitManager.getInstance().GetHoveredUnit().name;
                case "hoveredUnit.maxPoints":
                    return UnitManager.getInstance().GetHoveredUnit().MaxPoints.ToString();
                case "hoveredUnit.health":
                    return UnitManager.getInstance().GetHoveredUnit().Health.ToString();
                case "hoveredUnit.maxHealth":
                    return UnitManager.getInstance().GetHoveredUnit().MaxHealth.ToString();
                case "hoveredUnit.attacks":
                    return UnitManager.getInstance().GetHoveredUnit().MaxAttacks.ToString();
                case "hoveredUnit.range":
                    return UnitManager.getInstance().GetHoveredUnit().RangeAttack.ToString();
                case "hoveredUnit.defense":
                    return UnitManager.getInstance().GetHoveredUnit().Defense.ToString();
                case "hoveredUnit.attack":
                    return UnitManager.getInstance().GetHoveredUnit().AttackHit.ToString();
            }
        }
        if (key == "playerPoints")
        {
            return SumPoints(PLAYER).ToString();
        }

        return "";
    }

    public void OverlayIn()
    {
        Overlay.SetBool("Active", true);
    }

    public void OverlayOut()
    {
        Overlay.SetBool("Active", false);
    }

    public Sprite GetSprite(string type, int index)
    {
        return unitLookDatabase.GetSprite(type, index);
    }

    public void OnInventoryClick(Inventory inventory, ItemControl itemControl)
    {
        HideTooltip();
        // Applies the clicked item to the selected unit; nothing happens without a selection or
        // with 0 points. Most item types cost one item and one point.
        if (UnitManager.getInstance().isSelectingUnit())
        {
            UnitControl unitControl = UnitManager.getInstance().getSelectedUnit();
            if (unitControl.Points == 0)
            {
                return;
            }

            Item item = itemControl.ItemFromDB;
            unitControl.character.Animator.Play("ThrowSupply", 0);

            switch (item.type)
            {
                case Item.Type.Potion:
                    unitControl.Health += item.data.GetInt("heal");
                    MusicMaster.Instance.PlaySet("heal_item", 1f);
                    GetItems().SubItem(item, 1);
                    unitControl.Points--;
                    break;
                case Item.Type.Effect:
                    // Amount and cooldown default to 1 when the item data lacks them.
                    int amount = 1;
                    int cooldown = 1;
                    if (item.data.HasInt("amount"))
                    {
                        amount = item.data.GetInt("amount");
                    }

                    if (item.data.HasInt("cooldown"))
                    {
                        cooldown = item.data.GetInt("cooldown");
                    }

                    Effect effect = unitControl.factory.GetBounsEffect(item.data.GetString("effect"), amount, cooldown);
                    // Stackable effects keep their own icon; any other effect shows the item's
                    // icon.
                    if (effect != null && !(effect is StackableEffect))
                    {
                        effect.icon = item.icon;
                    }
                    if (effect != null)
                    {
                        unitControl.AddEffect(effect);
                        if (item.data.HasString("sound"))
                        {
                            MusicMaster.Instance.PlaySet(item.data.GetString("sound"), 1f);
                        }
                        else
                        {
                            MusicMaster.Instance.PlaySet("book", 1f);
                        }
                    }
                    // The item and the point are spent whether or not GetBounsEffect returned an
                    // effect.
                    GetItems().SubItem(item, 1);
                    unitControl.Points--;
                    break;
                case Item.Type.PotionEffect:
                    // Same steps as the Effect case, but the fallback sound is heal_item instead
                    // of book.
                    int tamount = 1;
                    int tcooldown = 1;
                    if (item.data.HasInt("amount"))
                    {
                        tamount = item.data.GetInt("amount");
                    }

                    if (item.data.HasInt("cooldown"))
                    {
                        tcooldown = item.data.GetInt("cooldown");
                    }

                    Effect teffect = unitControl.factory.GetBounsEffect(item.data.GetString("effect"), tamount, tcooldown);
                    if (teffect != null && !(teffect is StackableEffect))
                    {
                        teffect.icon = item.icon;
                    }
                    if (teffect != null)
                    {
                        unitControl.AddEffect(teffect);
                        if (item.data.HasString("sound"))
                        {
                            MusicMaster.Instance.PlaySet(item.data.GetString("sound"), 1f);
                        }
                        else
                        {
                            MusicMaster.Instance.PlaySet("heal_item", 1f);
                        }
                    }
                    GetItems().SubItem(item, 1);
                    unitControl.Points--;
                    break;
                case Item.Type.Skill:
                    Skill skill = Database.Instance.Skills.Find(x => x.id == item.data.GetString("ability"));
                    // Usable when the skill is for all unit types, matches this unit's type, or is
                    // marked ItemUsable. Otherwise a notice shows and the method returns before
                    // the inventory closes.
                    if (skill.unitType == Unit.Type.All || skill.unitType == unitControl.getUnit().type || skill.ItemUsable)
                    {
                        Ability ability = unitControl.factory.GetAbility(item.data.GetString("ability"));
                        // Untargeted abilities cost the item and a point now. Targeted ones cost
                        // nothing here and record the item in UnitManager.CastingItem.
                        if (!ability.IsTargeted())
                        {
                            GetItems().SubItem(item, 1);
                            unitControl.Points--;
                        }
                        else
                        {
                            UnitManager.getInstance().CastingItem = item;
                        }
                        UnitManager.getInstance().CastAbility(unitControl, ability);
                    }
                    else
                    {
                        Tutorial.Info("This unit can't use this item!");
                        return;
                    }
                    break;
                default: // back compatible 
                    GetItems().SubItem(item, 1);
                    unitControl.Points--;
                    break;
            }
            // Runs after every item that was applied: the inventory closes, the unit's health is
            // checked and UnitManager's after-action processing runs.
            HideInventory();
            unitControl.CheckHealth();
            UnitManager.getInstance().AfterActionProcessing();
        }
    }

    public void OnInventoryHoverIn(Inventory inventory, ItemControl itemControl)
    {
    }

    public void OnInventoryHoverOut(Inventory inventory, ItemControl itemControl)
    {
    }

    public bool IsActive(Inventory inventory, ItemControl itemControl)
    {
        // Items are clickable only while a selected unit has points left, in line with the early
        // return in OnInventoryClick.
        return UnitManager.getInstance().isSelectingUnit() && UnitManager.getInstance().getSelectedUnit().Points > 0;
    }
}
