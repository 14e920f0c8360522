/*
 * Holds the whole campaign state of one save: units, per-place tile bags, missions, permissions,
 * notifications, tutorial steps, per-place progress, factions and turn counters. A single counter,
 * id, numbers both units and missions through GetNextID. The current place selects which TilesBag
 * the Tiles property reads, and building checks such as HasBuilding and UnitLimit go through it,
 * so they see only that place. MissionGenerator builds the missions, and GetMissions filters the
 * stored list and tops it up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Save : Itemable
{
    /// <summary>
    /// Each Smithy on the current place's tiles adds one to the stored unitLimit, and the sum is
    /// capped at 10; for example, a base of 4 with 3 smithies gives 7, and with 8 smithies gives
    /// 10.
    /// </summary>
    public int UnitLimit
    {
        get
        {
            return Math.Min(unitLimit + Tiles.FindAll(x => x.building.type == Building.Type.Smithy).Count, 10);
        }
        set
        {
            unitLimit = value;
        }
    }

    private const int MIN_MISSIONS = 9;
    private const int TURN_TO_BOSS_MISSION = 5;
    public const int MAX_PLACE_MISSIONS = 3;

    public SaveData saveData = null;

    public List<Unit> units = null;

    public List<TilesBag> tiles = null;
    public List<Mission> missions = null;
    public List<Permission> permissions = null;
    public List<Notification> notifications = null;
    public List<TutorialStep> tutorialSteps = null;
    public List<PlaceProgress> placeProgress = null;

    public Story story = null;
    public Statistics statistics = null;

    public int id = 0;

    public bool JustStarted = true;
    public int Gold = 100;
    public int unitLimit = 4;

    /// <summary>
    /// On first access this creates the bag list and a bag for the current place, then returns that
    /// bag's tile list, so a read never yields null for the place; the setter only replaces the
    /// list of an existing bag.
    /// </summary>
    public List<CampainTileData> Tiles
    {
        get
        {
            if (tiles == null)
            {
                tiles = new List<TilesBag>();
            }
            if (tiles.Find(x => x.place == place) == null)
            {
                tiles.Add(new TilesBag(place));
            }
            return tiles.Find(x => x.place == place).tiles;
        }
        set
        {
            tiles.Find(x => x.place == place).tiles = value;
        }
    }

    public bool lastBattleWon = true;
    public CampainEvent Event = null;
    public int TurnToNextEvent = 3;
    public int TurnToNextBossMission = TURN_TO_BOSS_MISSION;
    public int Turns = 0;
    public int bossCost = 50;

    public Faction PlayerFaction = null;
    public Faction EnemyFaction = null;

    public bool TutorialEnabled = true;

    public Mission.Place place = Mission.Place.Home;
    public Deal deal = null;

    /// <summary>
    /// Starts every list empty, rolls the first event delay as 3, 4 or 5 turns because the integer
    /// upper bound of Random.Range is exclusive, and creates the player and enemy factions before
    /// InitLists runs.
    /// </summary>
    public Save(SaveData save)
    {
        saveData = save;
        units = new List<Unit>();
        tiles = new List<TilesBag>();
        missions = new List<Mission>();
        permissions = new List<Permission>();
        notifications = new List<Notification>();
        items = new List<ItemJar>();
        tutorialSteps = new List<TutorialStep>();
        placeProgress = new List<PlaceProgress>();
        story = new Story();
        TurnToNextEvent = UnityEngine.Random.Range(3, 6);
        this.statistics = new Statistics();
        this.PlayerFaction = new Faction("Your Faction");
        this.PlayerFaction.type = Faction.Type.Player;
        this.EnemyFaction = new Faction("Enemy Faction");
        this.EnemyFaction.type = Faction.Type.Enemy;

        InitLists();
    }

    public void AddUnit(Unit unit)
    {
        unit.ID = GetNextID();
        units.Add(unit);
    }

    /// <summary>
    /// Pre-increments, so the first ID handed out is 1, and units and missions draw from one rising
    /// sequence.
    /// </summary>
    public int GetNextID()
    {
        return ++id;
    }

    internal List<Mission> GetMissions(bool AllowGenerate = true)
    {
        List<Mission> narr = new List<Mission>();
        
        int tries = 5; /*protekt*/
        foreach (Mission mission in missions)
        {
            // A mission stays when exactly one progress entry matches its place and that place is
            // either unowned or Home; conquest missions stay regardless, so missions for
            // faction-held places are dropped.
            if(placeProgress.FindAll(x => x.place == mission.place && (x.faction == Faction.Type.None || x.place == Mission.Place.Home)).Count == 1)
            {
                narr.Add(mission);
            }
            else if (mission.type == Mission.Type.Conquest)
            {
                narr.Add(mission);
            }
        }
        // The stored list is replaced by the filtered one, so dropped missions are gone from the
        // save.
        this.missions = narr;
        // Tops up with basic missions until the minimum is met, with at most five attempts, and
        // stops early if the generator returns null; with AllowGenerate false it only filters.
        while (missions.Count < GetMinMissions() && tries > 0 && AllowGenerate)
        {
            tries--;
            if (AddMission(MissionGenerator.RouterType.Basic) == null)
            {
                break;
            }
        }
        return missions;
    }

    /// <summary>
    /// Two missions for each unowned place, capped at 9; for example, 3 unowned places give 6 and 6
    /// places give 9.
    /// </summary>
    private int GetMinMissions()
    {
        return Math.Min(MIN_MISSIONS, placeProgress.FindAll(x => x.faction == Faction.Type.None).Count * 2);
    }

    public Mission AddMission(MissionGenerator.RouterType type)
    {
        Mission mission = MakeMission(type);
        if (mission == null)
        {
            return null;
        }
        mission.ID = GetNextID();
        // TTL is the team cost divided by 30, kept within 3..10: a cost of 150 gives 5, a cost of
        // 50 gives 3 and a cost of 600 gives 10. Raids, events and conquests override it with 100.
        mission.TTL = Math.Min(Math.Max(3, mission.GetTeamCost() / 30),10);
        if (mission.type == Mission.Type.Raid || mission.type == Mission.Type.Event || mission.type == Mission.Type.Conquest)
        {
            mission.TTL = 100;
        }
        if (mission != null)
        {
            missions.Add(mission);
        }
        Debug.Log(mission.ID);
        return mission;
    }

    internal void AddConquestMission(Mission.Place place)
    {
        // Unlike AddMission, this assigns no ID or TTL here, so whatever the generator sets is
        // kept.
        Mission mission = new MissionGenerator(this).MakeConquestMission(this.placeProgress.Find(x => x.place == place));
        if (mission != null)
        {
            missions.Add(mission);
        }
    }

    public PlaceProgress GetPlaceProgress(Mission.Place type)
    {
        // The throwaway instance works as a probe because PlaceProgress equality compares only
        // place. New entries start at half of progressFinish (50 of 100 by default) and get a
        // display name for their place; other places keep the default name.
        if (!placeProgress.Contains(new PlaceProgress(type)))
        {
            PlaceProgress pp = new PlaceProgress(type);
            pp.Progress = pp.progressFinish/2;
            switch (type)
            {
                case Mission.Place.Desert:
                    pp.Name = "Desert island";
                    break;
                case Mission.Place.Plains:
                    pp.Name = "Grassland island";
                    break;
                case Mission.Place.Snow:
                    pp.Name = "Snow island";
                    break;
                case Mission.Place.Vulcanic:
                    pp.Name = "Vulcanic island";
                    break;
                case Mission.Place.Water:
                    pp.Name = "Water kingdom";
                    break;
            }
            placeProgress.Add(pp);
        }
        return placeProgress.Find(x => x.place == type);
    }

    public Mission MakeMission(MissionGenerator.RouterType type)
    {
        return new MissionGenerator(this).Router(type);
    }

    public void AddPermission(Permission.Type type, string id)
    {
        permissions.Add(new Permission(id) { type = type });
    }

    /// <summary>
    /// A type is recruitable only when a BUILDING permission with the matching id is present, as
    /// judged by Permission equality; any other type returns false.
    /// </summary>
    public bool CanRecrut(Unit.Type type)
    {
        switch (type)
        {
            case Unit.Type.Soldier:
                return permissions.Contains(new Permission("Village") { type = Permission.Type.BUILDING });
            case Unit.Type.Archer:
                return permissions.Contains(new Permission("City") { type = Permission.Type.BUILDING });
            case Unit.Type.Mage:
                return permissions.Contains(new Permission("Temple") { type = Permission.Type.BUILDING });
        }
        return false;
    }

    /// <summary>
    /// Upgrading needs both the permission and at least one building of that kind on the current
    /// place's tiles.
    /// </summary>
    public bool CanUpgrade(Unit.Type type)
    {
        switch (type)
        {
            case Unit.Type.Soldier:
                if (permissions.Contains(new Permission("Castle") { type = Permission.Type.BUILDING }))
                {
                    return HasBuilding(Building.Type.Castle);
                }
                else
                {
                    return false;
                }
            case Unit.Type.Archer:
                if (permissions.Contains(new Permission("TrainingField") { type = Permission.Type.BUILDING }))
                {
                    return HasBuilding(Building.Type.TrainingField);
                }
                else
                {
                    return false;
                }
            case Unit.Type.Mage:
                if (permissions.Contains(new Permission("MageGuild") { type = Permission.Type.BUILDING }))
                {
                    return HasBuilding(Building.Type.MageGuild);
                }
                else
                {
                    return false;
                }
        }
        return false;
    }

    private bool HasBuilding(Building.Type buildingType)
    {
        return Tiles.FindAll(x => x.building.type == buildingType).Count > 0;
    }

    /// <summary>
    /// An event counts only while its time is above zero, so a stored event with time 0 reads as no
    /// event.
    /// </summary>
    internal bool HasEvent()
    {
        return Event != null && Event.time > 0;
    }

    /// <summary>
    /// Floors gold at zero and leaves positive values unchanged.
    /// </summary>
    internal void Normalize()
    {
        if (Gold < 0)
        {
            Gold = 0;
        }
    }

    protected override void InitSave()
    {
    }

    /// <summary>
    /// True while the region holds fewer than MaxMissions missions; throws if the region has no
    /// progress entry.
    /// </summary>
    internal bool CanMakeMission(Mission.Place place)
    {
        return missions.FindAll(x => x.place == place).Count < placeProgress.Find(x => x.place == place).MaxMissions;
    }

    /// <summary>
    /// Counts by place alone, so conquest missions kept by GetMissions also count here.
    /// </summary>
    internal bool DontHaveMissions(Mission.Place place)
    {
        return missions.FindAll(x => x.place == place).Count == 0;
    }

    /// <summary>
    /// Counts only the tiles flagged Present in the current place's bag, not every entry.
    /// </summary>
    internal int TileCount()
    {
        return Tiles.FindAll(x => x.Present).Count;
    }
}

/// <summary>
/// Pairs one place with its own tile list, so Save.Tiles can keep a separate tile set for each
/// place.
/// </summary>
[Serializable]
public class TilesBag
{
    public Mission.Place place;
    public List<CampainTileData> tiles;

    public TilesBag(Mission.Place place)
    {
        this.place = place;
        tiles = new List<CampainTileData>();
    }
}
