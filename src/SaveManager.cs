using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the running campaign Save across scene loads, stores it as one JSON file per game and
/// applies the campaign rules (money, reputation, missions, events, turns, tiles) to it.
/// </summary>
public class SaveManager
{
    /// <summary>
    /// Reputation lost by every other undecided island when a mission is fought or a turn skipped.
    /// </summary>
    private const int REP_OTHERS = 3;
    private const int REP_MISSION = 5;
    private const int REP_BATTLE = 10;
    private const int BOSS_COST_STEP = 50;
    private const int BOSS_EVENT_TURNS = 3;
    private const int INCOME = 10;
    private const string WIN_SCENE = "Gameover";

    private static SaveManager instance;
    private Save save;
    private Mission.Type lastWonType;

    public static SaveManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveManager();
            }
            return instance;
        }
    }

    public static void ResetInstance()
    {
        instance = new SaveManager();
    }

    /// <summary>
    /// A fresh save: every island at half reputation, Home as the player's capital, a party of the
    /// King and two units, and the starting (sort 0) plans and skills.
    /// Nothing is written to disk.
    /// </summary>
    public void NewGame(SaveData data)
    {
        save = new Save(data);
        foreach (Mission.Place place in Enum.GetValues(typeof(Mission.Place)))
        {
            save.GetPlaceProgress(place);
        }
        PlaceProgress home = save.GetPlaceProgress(Mission.Place.Home);
        home.PlayerCapital = true;
        home.Win = true;
        home.faction = Faction.Type.Player;
        home.Progress = home.progressFinish;

        UnitPrefabs prefabs = new UnitPrefabs(save);
        Unit king = prefabs.MakeUnit(Unit.Type.Soldier, 150);
        king.Important = true;
        king.UnitPrefab.name = "King";
        save.AddUnit(king);
        save.AddUnit(prefabs.MakeUnit(Unit.Type.Soldier, 95));
        save.AddUnit(prefabs.MakeUnit(Unit.Type.Archer, 120));

        Database.Instance.Permissions.FindAll(x => x.sort == 0).ForEach(AddPermission);
    }

    /// <summary>
    /// Reads the game's file; a listed game that was never saved starts as a new game.
    /// </summary>
    public void LoadGame(SaveData data)
    {
        string path = GetPath(data);
        if (!File.Exists(path))
        {
            NewGame(data);
            return;
        }
        save = new Save(data);
        JsonUtility.FromJsonOverwrite(File.ReadAllText(path), save);
        save.saveData = data;
        if (!save.HasEvent())
        {
            save.Event = null;
        }
        if (!HasDeal())
        {
            save.deal = null;
        }
        // Sprites are not in the file: each tile's building takes its icon from the Database again.
        save.tiles.ForEach(bag => bag.tiles.ForEach(t => t.building.icon = GetBuilding(t.building.type).icon));
    }

    public void SaveGame()
    {
        File.WriteAllText(GetPath(save.saveData), JsonUtility.ToJson(save));
    }

    private static string GetPath(SaveData data)
    {
        return Path.Combine(Application.persistentDataPath, data.saveName + ".json");
    }

    public Save GetSave()
    {
        return save;
    }

    public bool GameIsLoaded()
    {
        return save != null;
    }

    public bool HaveSave()
    {
        return save != null;
    }

    public bool HasMoney(int amount)
    {
        return save != null && save.Gold >= amount;
    }

    public void AddMoney(int amount)
    {
        save.Gold += amount;
        MoneyChanged();
    }

    public void SubMoney(int amount)
    {
        save.Gold -= amount;
        save.Normalize();
        MoneyChanged();
    }

    // Redraws the campaign's gold when a campaign is open.
    void MoneyChanged()
    {
        if (CampainMaster.HasInstance()) CampainMaster.Instance.RefreshMoney();
    }

    public PlaceProgress GetPlaceProgress()
    {
        return save.GetPlaceProgress(save.place);
    }

    public PlaceProgress GetPlaceProgress(Mission.Place place)
    {
        return save.GetPlaceProgress(place);
    }

    public bool InHome()
    {
        return save.place == Mission.Place.Home;
    }

    public bool IsConquesting()
    {
        return save.place != Mission.Place.Home;
    }

    public void LoadIsland(Mission.Place place)
    {
        save.place = place;
        save.GetPlaceProgress(place);
    }

    /// <summary>
    /// Lowers the reputation of every undecided island except the mission's one (all of them for
    /// null).
    /// </summary>
    public void DeacreaseRep(Mission except)
    {
        foreach (PlaceProgress progress in save.placeProgress)
        {
            if (except == null || progress.place != except.place)
            {
                ChangeRep(progress.place, -REP_OTHERS);
            }
        }
    }

    /// <summary>
    /// Only undecided islands change. At the finish an island joins the player, at 0 the enemy.
    /// </summary>
    private void ChangeRep(Mission.Place place, int amount)
    {
        PlaceProgress progress = save.GetPlaceProgress(place);
        if (progress.PlayerCapital || progress.faction != Faction.Type.None)
        {
            return;
        }
        progress.Progress += amount;
        if (progress.Progress >= progress.progressFinish)
        {
            progress.Win = true;
            progress.faction = Faction.Type.Player;
        }
        else if (progress.Progress <= 0)
        {
            progress.Lose = true;
            progress.faction = Faction.Type.Enemy;
        }
    }

    public void WinBattleStory(Mission.Place place)
    {
        ChangeRep(place, REP_BATTLE);
    }

    public void LoseBattleStory(Mission.Place place)
    {
        ChangeRep(place, -REP_BATTLE);
    }

    public bool IsFactionDesided()
    {
        return !save.placeProgress.Exists(x => x.faction == Faction.Type.None);
    }

    public bool CanAccessFaction()
    {
        return save.placeProgress.Exists(x => !x.PlayerCapital && x.faction != Faction.Type.None);
    }

    public bool CanGoOnMissions(Mission.Place place)
    {
        PlaceProgress progress = save.GetPlaceProgress(place);
        return place == Mission.Place.Home || IsFactionDesided() || (!progress.Win && !progress.Lose && progress.Progress > 0 && progress.faction == Faction.Type.None);
    }

    /// <summary>
    /// When every island is the player's, the victory scene is loaded and true returned.
    /// </summary>
    public bool CheckWin()
    {
        if (save == null || !save.placeProgress.TrueForAll(x => x.faction == Faction.Type.Player))
        {
            return false;
        }
        SceneManager.LoadScene(WIN_SCENE);
        return true;
    }

    /// <summary>
    /// Once every island has chosen, each enemy island gets its conquest mission.
    /// </summary>
    public List<Mission> GetMissions()
    {
        if (IsFactionDesided())
        {
            foreach (PlaceProgress progress in save.placeProgress)
            {
                if (progress.faction == Faction.Type.Enemy && !save.missions.Exists(x => x.type == Mission.Type.Conquest && x.place == progress.place))
                {
                    save.AddConquestMission(progress.place);
                }
            }
        }
        return save.GetMissions();
    }

    public void WinMission(Mission mission)
    {
        lastWonType = mission.type;
        RemoveMission(mission);
        save.GetPlaceProgress(mission.place).MissionsDone++;
        ChangeRep(mission.place, REP_MISSION);
        DeacreaseRep(mission);
    }

    public void LoseMission(Mission mission)
    {
        RemoveMission(mission);
        ChangeRep(mission.place, -REP_MISSION);
        DeacreaseRep(mission);
    }

    private void RemoveMission(Mission mission)
    {
        save.missions.RemoveAll(x => x == mission || (mission.ID != 0 && x.ID == mission.ID));
    }

    public void AssignReword(Reword reword)
    {
        switch (reword.type)
        {
            case Reword.RewordType.GOLD:
                AddMoney(reword.amount);
                break;
            case Reword.RewordType.ITEM:
                save.AddItem(reword.item);
                break;
            case Reword.RewordType.SKILL:
            case Reword.RewordType.BUILDING:
                AddPermission(reword.permission);
                break;
            case Reword.RewordType.UNIT:
                save.AddUnit(reword.unit);
                break;
            case Reword.RewordType.TILE:
                // A fallen Home tile (else a wild one) comes back as an empty plot with the reword's sprite; built tiles are kept.
                CampainTileData tile = Rise(GetTiles(Mission.Place.Home)?.FindAll(x => !x.Present || x.building.type == Building.Type.Nothing));
                if (tile != null)
                {
                    tile.SetBuilding(GetBuilding(Building.Type.Empty));
                    tile.tileID = reword.AdditionalIntId;
                }
                break;
            case Reword.RewordType.KINGDOM:
                PlaceProgress progress = save.GetPlaceProgress(reword.place);
                progress.Progress = progress.progressFinish;
                progress.Win = true;
                progress.Lose = false;
                progress.faction = Faction.Type.Player;
                progress.Integrated = true;
                save.missions.RemoveAll(x => x.type == Mission.Type.Conquest && x.place == reword.place);
                UnlockAchivments(Achievement.CAPTURE_LAND);
                break;
            case Reword.RewordType.KINGDOM_TILE:
                List<CampainTileData> tiles = GetTiles(reword.place);
                CampainTileData owned = tiles == null ? null : tiles.Find(x => x.x == reword.X && x.y == reword.Y);
                if (owned != null)
                {
                    owned.Owned = true;
                }
                break;
        }
    }

    private List<CampainTileData> GetTiles(Mission.Place place)
    {
        TilesBag bag = save.tiles.Find(x => x.place == place);
        return bag == null ? null : bag.tiles;
    }

    /// <summary>
    /// The Database building of that type.
    /// </summary>
    internal static Building GetBuilding(Building.Type type)
    {
        return Database.Instance.Buildings.Find(x => x.type == type);
    }

    public bool HasEvent()
    {
        return save.HasEvent();
    }

    public CampainEvent GetEvent()
    {
        return save.Event;
    }

    /// <summary>
    /// Also drops the event's counter-mission.
    /// </summary>
    public void RemoveEvent()
    {
        save.Event = null;
        save.missions.RemoveAll(x => x.type == Mission.Type.Event);
    }

    public bool NeedMakeEvent()
    {
        return !HasEvent() && save.TurnToNextEvent <= 0 && InHome() && !IsFactionDesided();
    }

    /// <summary>
    /// A raid that destroys one owned tile when the countdown ends, unless its Event mission is won
    /// first.
    /// </summary>
    public void GenerateEvent(int countdown)
    {
        save.TurnToNextEvent = countdown + 3;
        List<CampainTileData> targets = save.Tiles.FindAll(x => x.Present && x.Owned && x.building.type != Building.Type.Guild);
        if (targets.Count == 0)
        {
            return;
        }
        CampainTileData target = targets[UnityEngine.Random.Range(0, targets.Count)];
        save.Event = new CampainEvent(CampainEvent.Type.TileDestroy, "Bandit raid", countdown)
        {
            Title = "Bandit raid",
            Description = "Bandits are coming to burn one of your tiles! Stop them in the #yellow=Mission Window#.",
            win = "The bandits were driven away.",
            lose = "The bandits beat your army. They are still coming!",
            targetType = CampainEvent.TargetType.Tile,
            targetId = target.ID
        };
        AddNotification(Notification.Type.NewEvent, save.Event.Title, save.Event.Description);

        Mission mission = save.AddMission(MissionGenerator.RouterType.Event);
        if (mission != null)
        {
            mission.type = Mission.Type.Event;
            mission.TTL = countdown;
            mission.title = save.Event.Title;
            mission.description = save.Event.Description;
        }
    }

    /// <summary>
    /// Only a won Event mission averts the pending event; a won Boss mission leaves it alone.
    /// </summary>
    public void WinEvent()
    {
        if (lastWonType == Mission.Type.Event && save.Event != null)
        {
            AddNotification(Notification.Type.WinEvent, save.Event.Title, save.Event.win);
            RemoveEvent();
        }
    }

    public void LoseEvent()
    {
        if (save.Event != null)
        {
            AddNotification(Notification.Type.JustText, save.Event.Title, save.Event.lose);
        }
    }

    public void AdBossEvent()
    {
        save.Event = new CampainEvent(CampainEvent.Type.AddBossFight, "Expedition", BOSS_EVENT_TURNS)
        {
            Title = "Expedition",
            Description = "Your expedition is being prepared.",
            isPositive = true
        };
    }

    public int GetBossCost()
    {
        return save.bossCost;
    }

    public void IncBossBost()
    {
        save.bossCost += BOSS_COST_STEP;
    }

    /// <summary>
    /// At home, with no event, the wait over, no Boss mission open and a building plan left.
    /// </summary>
    public bool CanBuyBossMission()
    {
        return InHome() && !HasEvent() && save.TurnToNextBossMission <= 0 && !save.missions.Exists(x => x.type == Mission.Type.Boss)
            && new MissionGenerator(save).GetNextPermission(Permission.Type.BUILDING) != null;
    }

    /// <summary>
    /// Advances one turn: countdowns and TTLs, islands' Tick, tile blocks, income and sometimes a
    /// trader deal.
    /// </summary>
    public void Turn()
    {
        save.Turns++;
        save.TurnToNextEvent--;
        save.TurnToNextBossMission--;
        if (save.Event != null)
        {
            save.Event.countdown--;
        }
        if (save.deal != null && --save.deal.TTL <= 0)
        {
            save.deal = null;
        }
        // Conquest missions carry no TTL and stay until fought.
        foreach (Mission mission in save.missions)
        {
            if (mission.type != Mission.Type.Conquest)
            {
                mission.TTL--;
            }
        }
        save.missions.RemoveAll(x => x.type != Mission.Type.Conquest && x.TTL <= 0);
        save.placeProgress.ForEach(x => x.Tick());
        save.tiles.ForEach(bag => bag.tiles.ForEach(x => x.SubBlock(1)));

        int income = INCOME + INCOME * save.placeProgress.FindAll(x => !x.PlayerCapital && x.faction == Faction.Type.Player).Count;
        AddMoney(income);
        AddNotification(Notification.Type.GoldSmall, "Income", "+" + income + " gold");

        if (save.deal == null && UnityEngine.Random.Range(0, 4) == 0)
        {
            Reword reword = new MissionGenerator(save).MakeItemReword(100);
            if (reword != null)
            {
                save.deal = new Deal { reword = reword, cost = Deal.Cost.Gold, amount = 70, TTL = 3, description = "A travelling trader offers a bargain." };
                AddNotification(Notification.Type.Deal, "Trader", save.deal.description);
            }
        }
        save.Normalize();
    }

    /// <summary>
    /// Caps health at the maximum and resets saved points, so each battle starts with full points.
    /// </summary>
    public void CheckUnits()
    {
        foreach (Unit unit in save.units)
        {
            unit.UnitState.health = Mathf.Min(unit.UnitState.health, unit.UnitPrefab.health);
            unit.UnitState.points = -1;
        }
    }

    public bool HasImportantUnit()
    {
        return save.units.Exists(x => x.Important && x.UnitState.health > 0);
    }

    public int GetPresentCount()
    {
        return save.Tiles.FindAll(x => x.Present).Count;
    }

    public int GetOwnedCount()
    {
        return save.Tiles.FindAll(x => x.Present && x.Owned).Count;
    }

    public CampainTileData RiseRandomTile()
    {
        return Rise(save.Tiles);
    }

    /// <summary>
    /// Brings back a random fallen tile (any tile when none has fallen) as owned and returning.
    /// </summary>
    private static CampainTileData Rise(List<CampainTileData> tiles)
    {
        if (tiles == null || tiles.Count == 0)
        {
            return null;
        }
        List<CampainTileData> fallen = tiles.FindAll(x => !x.Present);
        if (fallen.Count == 0)
        {
            fallen = tiles;
        }
        CampainTileData tile = fallen[UnityEngine.Random.Range(0, fallen.Count)];
        tile.Present = true;
        tile.Owned = true;
        tile.Returning = true;
        return tile;
    }

    public CampainTileData AddBuilding(int x, int y, Building.Type type)
    {
        CampainTileData tile = save.Tiles.Find(t => t.x == x && t.y == y);
        tile.SetBuilding(GetBuilding(type));
        return tile;
    }

    public bool CanBuild(string buildingId)
    {
        return save.permissions.Contains(new Permission(buildingId) { type = Permission.Type.BUILDING });
    }

    public void AddPermission(Permission permission)
    {
        if (!save.permissions.Contains(permission))
        {
            save.permissions.Add(permission);
        }
    }

    public void AddNotification(Notification.Type type, string title, string text)
    {
        save.notifications.Add(new Notification(type, title, text));
    }

    public bool HasNotification()
    {
        return save.notifications.Count > 0;
    }

    public Notification GetLastNotification()
    {
        return save.notifications[save.notifications.Count - 1];
    }

    public void RemoveLastNotification()
    {
        save.notifications.RemoveAt(save.notifications.Count - 1);
    }

    public bool HasDeal()
    {
        return save.deal != null && save.deal.TTL > 0;
    }

    public void ResetDeal()
    {
        save.deal = null;
    }

    public void SetLastBattleStatus(bool won)
    {
        save.lastBattleWon = won;
    }

    public void SetFlag(string flag)
    {
        save.Set(flag, 1);
    }

    public bool HasFlag(string flag)
    {
        return save.HasInt(flag);
    }

    /// <summary>
    /// Achievements belong to the player, not the save: each is recorded once in PlayerPrefs.
    /// </summary>
    public void UnlockAchivments(Achievement achievement)
    {
        string key = "achievement_" + achievement;
        if (PlayerPrefs.GetInt(key, 0) == 0)
        {
            PlayerPrefs.SetInt(key, 1);
            Debug.Log("Achievement unlocked: " + achievement);
        }
    }
}
