/*
 * Builds Mission objects for a campaign save: it picks a place and difficulty, rolls an enemy
 * roster scaled by turn count and unit limit, and attaches a reward chosen from a weighted list of
 * reward types. Router and Generate are the entry points for random missions, while
 * MakeConquestMission and MakeConquestTileMission build missions for a given PlaceProgress. Every
 * builder goes through MakeMission, which generates the enemies first and derives the reward's
 * gold value from their cost before MakeReword picks the reward. The Save passed to the
 * constructor is read throughout for turns, gold, units, permissions and open missions, and all
 * randomness comes from UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionGenerator
{
    /// <summary>
    /// The only instance field; its counters and open missions drive every roll below.
    /// </summary>
    Save Save;

    public MissionGenerator(Save save)
    {
        this.Save = save;
    }

    /// <summary>
    /// Returns a random regular mission, or null when no place accepts one. The dificulty argument
    /// goes to MakeDefaultMission, where NA lets the turn count decide.
    /// </summary>
    internal Mission Generate(Dificulty dificulty = Dificulty.NA)
    {
        float random = Random.Range(0f, 1f);

        // Tile missions take priority: when no open mission offers a tile and the save has no
        // present, empty tile to build on, the tile mission is returned directly, even when it is
        // null.
        if (Save.missions.FindAll(x => x.reword.type == Reword.RewordType.TILE).Count == 0)
        {
            if(Save.Tiles.FindAll(x=> x.Present && x.building.type == Building.Type.Empty).Count == 0 && CheckReword(Reword.RewordType.TILE))
            {
                return MakeTileMission();
            }
        }

        // The thresholds rise down the chain, so one roll picks a place and falls through when
        // that place is blocked. For random 0.3, Plains is skipped unless it has no missions, Snow
        // is tried, and if Snow cannot take a mission then Vulcanic, Water and Desert follow,
        // because 0.3 is below each later bound. A place with no missions at all is tried whatever
        // the roll.
        if (random < 0.2f || Save.DontHaveMissions(Mission.Place.Plains)) { if (Save.CanMakeMission(Mission.Place.Plains) && SaveManager.Instance.CanGoOnMissions(Mission.Place.Plains)) return MakeDefaultMission(Mission.Place.Plains, dificulty); }
        if (random < 0.4f || Save.DontHaveMissions(Mission.Place.Snow)) { if (Save.CanMakeMission(Mission.Place.Snow) && SaveManager.Instance.CanGoOnMissions(Mission.Place.Snow)) return MakeDefaultMission(Mission.Place.Snow, dificulty); }
        if (random < 0.5f || Save.DontHaveMissions(Mission.Place.Vulcanic)) { if (Save.CanMakeMission(Mission.Place.Vulcanic) && SaveManager.Instance.CanGoOnMissions(Mission.Place.Vulcanic)) return MakeDefaultMission(Mission.Place.Vulcanic, dificulty); }
        if (random < 0.7f || Save.DontHaveMissions(Mission.Place.Water)) { if (Save.CanMakeMission(Mission.Place.Water) && SaveManager.Instance.CanGoOnMissions(Mission.Place.Water)) return MakeDefaultMission(Mission.Place.Water, dificulty); }
        if (random < 0.9f || Save.DontHaveMissions(Mission.Place.Desert)) { if (Save.CanMakeMission(Mission.Place.Desert) && SaveManager.Instance.CanGoOnMissions(Mission.Place.Desert)) return MakeDefaultMission(Mission.Place.Desert, dificulty); }
        // Any roll that got this far goes to a tile mission while fewer than two tile missions are
        // open.
        if (random <= 1f && CheckReword(Reword.RewordType.TILE)) { return MakeTileMission(); }

        return null;
    }

    /// <summary>
    /// Runs the generator chosen by type until one returns a mission. Event missions are default
    /// Home missions with a TTL of 1000. Conquest has no case, so it yields null once the retries
    /// run out.
    /// </summary>
    public Mission Router(RouterType type)
    {
        // This bounds the retries, because every generator can return null. Once the counter drops
        // below 5 with no mission built, the method returns null, so at most 96 attempts count.
        int iterations = 100;

        Mission mission = null;
        while (mission == null && iterations > 0)
        {
            iterations--;
            switch (type)
            {
                case RouterType.Basic:
                    mission = Generate();
                    break;
                case RouterType.Easy:
                    mission = Generate(Dificulty.Easy);
                    break;
                case RouterType.Medium:
                    mission = Generate(Dificulty.Medium);
                    break;
                case RouterType.Event:
                    mission = MakeDefaultMission(Mission.Place.Home);
                    if(mission != null)
                        mission.place = Mission.Place.Home;

                    mission.TTL = 1000;
                    break;
                case RouterType.Building:
                    mission = MakeBuildingMission();
                    break;
                case RouterType.Tile:
                    mission = MakeTileMission();
                    break;
            }

            if (mission == null && iterations < 5)
                return null;
        }
        
        return mission;
    }

    /// <summary>
    /// Builds a regular mission for a place: it resolves NA difficulty from the turn count, sizes
    /// the roster from that difficulty, and draws the reward from SKILL, ITEM or GOLD.
    /// </summary>
    private Mission MakeDefaultMission(Mission.Place place, Dificulty dificulty = Dificulty.NA)
    {
        var battleType = PlaceToBattleType(place);
        Dificulty selectedDificulty = dificulty;

        if (dificulty == Dificulty.NA)
            selectedDificulty = FindDificulty();

        int suggestedEnemies = GetSuggestedEnemyCount(selectedDificulty);

        var selected = GetMissionText();
        selected.Battle = battleType;

        // Gold appears three times, so each draw picks it with chance 3 in 5; draws blocked by
        // CheckReword or yielding no reward are redrawn in MakeReword.
        var rewordTypes = new Reword.RewordType[] { Reword.RewordType.SKILL, Reword.RewordType.ITEM, Reword.RewordType.GOLD, Reword.RewordType.GOLD, Reword.RewordType.GOLD };
        Mission mission = MakeMission(selected, rewordTypes, suggestedEnemies, Mission.Type.Regural);
        mission.place = place;
        mission.dificulty = selectedDificulty;

        mission.battle = battleType;

        if(mission.reword.type == Reword.RewordType.GOLD)
        {
            var progress = Save.placeProgress.Find(x=> x.place == place);
            if(progress != null)
            {
                // The gold bonus grows with progress past half of progressFinish. For example,
                // progress 8 with finish 10 gives (8 - 5) * 3 = +9. Below the halfway point the
                // bonus is negative, but the amount never goes below zero.
                mission.reword.amount = Mathf.Max(0, mission.reword.amount + (progress.progress - progress.progressFinish / 2) * 3);
            }
        }

        return mission;
    }

    /// <summary>
    /// Picks a difficulty evenly from a pool chosen by Save.Turns; repeated entries weight the
    /// pick. For Turns 7 the pool is three Easy and one Medium, so Medium comes up one time in
    /// four; from turn 30 on it is always Hard. With no Save the pool is Easy, Medium and Hard
    /// evenly.
    /// </summary>
    private Dificulty FindDificulty()
    {
        Dificulty[] diffi = new Dificulty[] { Dificulty.Easy, Dificulty.Medium, Dificulty.Hard };

        if (Save != null)
        {

            if (Save.Turns < 5)
            {
                diffi = new Dificulty[] { Dificulty.Easy };
            }
            else if (Save.Turns < 10)
            {
                diffi = new Dificulty[] { Dificulty.Easy, Dificulty.Easy, Dificulty.Easy, Dificulty.Medium };
            }
            else if (Save.Turns < 20)
            {
                diffi = new Dificulty[] { Dificulty.Easy, Dificulty.Medium };
            }
            else if (Save.Turns < 25)
            {
                diffi = new Dificulty[] { Dificulty.Easy, Dificulty.Medium, Dificulty.Medium, Dificulty.Hard };
            }
            else if (Save.Turns < 30)
            {
                diffi = new Dificulty[] { Dificulty.Medium, Dificulty.Hard };
            }
            else
            {
                diffi = new Dificulty[] { Dificulty.Hard };
            }
        }

        return diffi[UnityEngine.Random.Range(0, diffi.Length)];
    }

    /// <summary>
    /// Sizes the enemy roster around the unit limit, treated as at least 3. Unity's integer
    /// Random.Range excludes its upper bound, so with a limit of 4 Easy gives 3 or 4, Medium always
    /// 6 and Hard 8 or 9. NA keeps 2, and every result is capped at 12.
    /// </summary>
    private int GetSuggestedEnemyCount(Dificulty selectedDificulty)
    {

        int suggestedEnemies = 2;
        int limit = System.Math.Max(Save.UnitLimit, 3);

        if (selectedDificulty == Dificulty.Easy)
        {
            suggestedEnemies = Random.Range(limit - 1, limit + 1);
        }
        else if (selectedDificulty == Dificulty.Medium)
        {
            suggestedEnemies = Random.Range(limit  + 2, limit + 3);
        }
        else if (selectedDificulty == Dificulty.Hard)
        {
            suggestedEnemies = Random.Range(limit + 4, limit + 6);
        }

        suggestedEnemies = System.Math.Min(suggestedEnemies, 12);
        return suggestedEnemies;
    }

    /// <summary>
    /// Builds the conquest mission for a whole place: a hard fight against ten enemies rolled at
    /// the turn-500 tier, with a kingdom reward.
    /// </summary>
    public Mission MakeConquestMission(PlaceProgress place)
    {
        var battleType = PlaceToBattleType(place.place);
        var rewordTypes = new Reword.RewordType[] { Reword.RewordType.KINGDOM};
        // MakeMission still rolls two enemies and a reward here, but both are replaced below, so
        // only its title, description and mission fields carry through.
        Mission mission = MakeMission(new MissionTitle("Conquest of " + place.Name, "none", battleType), rewordTypes, 2, Mission.Type.Regural);
        mission.place = place.place;
        mission.dificulty = Dificulty.Hard;
        mission.type = Mission.Type.Conquest;
        mission.battle = battleType;

        mission.reword = MakeKingdomReword(place);

        mission.enemies = new List<Unit>();
        var units = new Unit.Type[] { Unit.Type.Mage, Unit.Type.Mage, Unit.Type.Mage, Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Archer, Unit.Type.Archer, Unit.Type.Archer };
        // Eight regular enemies are drawn evenly from mage, soldier and archer, then two bosses
        // follow, all with turnsOv 500 so MakeEnemy uses its latest-turn pools.
        for (int i = 0; i < 8; i++)
        {
            Unit.Type defType = units[Random.Range(0, units.Length)];

            mission.enemies.Add(MakeEnemy(defType, 500));
        }

        mission.enemies.Add(MakeEnemy(Unit.Type.Boss, 500));
        mission.enemies.Add(MakeEnemy(Unit.Type.Boss, 500));

        return mission;
    }

    /// <summary>
    /// Builds a mission for one campaign tile, seeding the random state from the tile's coordinates
    /// so the same tile repeats the same draws.
    /// </summary>
    public Mission MakeConquestTileMission(PlaceProgress place, CampainTileData data)
    {
        // Reseeds the shared UnityEngine.Random state; tile (3, 7) seeds 30007. Every later draw,
        // here and in callers, follows from this seed.
        UnityEngine.Random.InitState(data.x * 10000 + data.y);
        var battleType = PlaceToBattleType(place.place);

        // Away from Home the pool is one Easy, three Medium and two Hard.
        Dificulty[] diffi = new Dificulty[] { Dificulty.Easy, Dificulty.Medium, Dificulty.Medium, Dificulty.Medium, Dificulty.Hard, Dificulty.Hard};

        if (Save.place == Mission.Place.Home)
        {
            diffi = new Dificulty[] { Dificulty.Easy, Dificulty.Medium, Dificulty.Medium, Dificulty.Medium };
        }

        Dificulty selectedDificulty = diffi[UnityEngine.Random.Range(0, diffi.Length)];

        // At Home, the turn-based difficulty replaces the seeded pick.
        if (Save != null && Save.place == Mission.Place.Home)
        {
            selectedDificulty = FindDificulty();
        }

        int suggestedEnemies = GetSuggestedEnemyCount(selectedDificulty);

        var rewordTypes = new Reword.RewordType[] { Reword.RewordType.KINGDOM_TILE };
        Mission mission = MakeMission(new MissionTitle("Conquest of " + place.Name, "none", battleType), rewordTypes, suggestedEnemies, Mission.Type.Regural);
        mission.place = place.place;
        mission.dificulty = selectedDificulty;
        mission.type = Mission.Type.ConquestTile;
        mission.battle = battleType;

        // The generated KINGDOM_TILE gold reward is replaced by one carrying the tile's
        // coordinates through X and Y, its tile id as the sprite index, and its place.
        mission.reword = new Reword(Reword.RewordType.KINGDOM_TILE, place.Name + " tile") { X = data.x, Y = data.y, place = place.place, AdditionalIntId = data.tileID, altInfo = "TILE" };

        // Only tiles outside Home get a boss on top of the rolled roster.
        if (Save.place != Mission.Place.Home)
        {
            mission.enemies.Add(MakeEnemy(Unit.Type.Boss, 500));
        }

        return mission;
    }

    private Reword MakeKingdomReword(PlaceProgress placeProgress)
    {
        return new Reword(Reword.RewordType.KINGDOM, placeProgress.Name) { place = placeProgress.place, altInfo = "ISLAND" };
    }

    /// <summary>
    /// Maps a place to its battle terrain; Home and any place not listed fall back to ALL.
    /// </summary>
    private static BattleRunner.BATTLE_TYPE PlaceToBattleType(Mission.Place place)
    {
        BattleRunner.BATTLE_TYPE type = BattleRunner.BATTLE_TYPE.ALL;

        switch (place)
        {
            case Mission.Place.Plains:
                type = BattleRunner.BATTLE_TYPE.PLAINS;
                break;

            case Mission.Place.Desert:
                type = BattleRunner.BATTLE_TYPE.SAND;
                break;

            case Mission.Place.Snow:
                type = BattleRunner.BATTLE_TYPE.SNOW;
                break;

            case Mission.Place.Vulcanic:
                type = BattleRunner.BATTLE_TYPE.EXTREAME;
                break;

            case Mission.Place.Water:
                type = BattleRunner.BATTLE_TYPE.WATER;
                break;
        }

        return type;
    }

    /// <summary>
    /// Pool of generic titles for default and building missions; GetMissionText picks one evenly.
    /// </summary>
    private static MissionTitle[] titles = new MissionTitle[] { new MissionTitle("Mission", "None", BattleRunner.BATTLE_TYPE.PLAINS),
     new MissionTitle("Defend the bandits", "None", BattleRunner.BATTLE_TYPE.PLAINS),
      new MissionTitle("Help for kingdom", "None", BattleRunner.BATTLE_TYPE.PLAINS),
       new MissionTitle("Defend the village", "none", BattleRunner.BATTLE_TYPE.PLAINS) };


    public enum Dificulty
    {
        Easy,
        Medium,
        Hard,
        NA
    }

    public enum RouterType
    {
        Basic,
        Building,
        Tile,
        Event,
        Easy,
        Medium,
        Conquest
    }

    /// <summary>
    /// Builds a Home boss mission whose reward is a building permission. The roster is
    /// Save.UnitLimit regular enemies plus one boss, and the mission expires after a TTL of 10.
    /// </summary>
    Mission MakeBuildingMission()
    {
        var selected = GetMissionText();

        var place = Mission.Place.Home;
        var battleType = PlaceToBattleType(place);

        selected.Battle = battleType;

        var rewordTypes = new Reword.RewordType[] { Reword.RewordType.BUILDING };
        Mission mission = MakeMission(selected, rewordTypes, Save.UnitLimit, Mission.Type.Boss);
        mission.place = place;

        // When no building permission is left, MakeReword falls back to an exception reward with
        // no permission, so this returns null and Router retries.
        if (mission.reword == null || mission.reword.permission == null) return null;
        var prefabz = new UnitPrefabs(Save);
        mission.enemies.Add(prefabz.MakeEnemy(Unit.Type.Boss, Unit.EnemyType.None));

        mission.TTL = 10;


        return mission;
    }

    Mission.Place RandomPlace()
    {
        return new Mission.Place[] { Mission.Place.Plains, Mission.Place.Desert, Mission.Place.Water, Mission.Place.Snow }[Random.Range(0, 4)];
    }

    /// <summary>
    /// Builds a tile-capture mission at a random non-Home place, or returns null when the save
    /// already holds 25 or more tiles, the place cannot take a mission, or no reward is made.
    /// </summary>
    Mission MakeTileMission()
    {
        if (Save.TileCount() >= 25)
            return null;

        var selected = new MissionTitle("Tile capture!", "One of your scouts found out that you could steal a tile from the neighbor realm!", BattleRunner.BATTLE_TYPE.PLAINS);

        var place = RandomPlace();
        var battleType = PlaceToBattleType(place);

        selected.Battle = battleType;

        if (!Save.CanMakeMission(place)) return null;

        var rewordTypes = new Reword.RewordType[] { Reword.RewordType.TILE };
        Mission mission = MakeMission(selected, rewordTypes, Save.UnitLimit, Mission.Type.Regural);
        mission.place = place;
        if (mission.reword == null) return null;
        var prefabz = new UnitPrefabs(Save);
        mission.enemies.Add(prefabz.MakeEnemy(Unit.Type.Boss, Unit.EnemyType.None));

        return mission;
    }

    /// <summary>
    /// Enemies are generated before the reward because MakeReword turns their combined mission cost
    /// into the gold or item value. A suggestedEnemies of 0 leaves the count to GenerateEnenies.
    /// </summary>
    Mission MakeMission(MissionTitle selected, Reword.RewordType[] rewordType, int suggestedEnemies = 0, Mission.Type type = Mission.Type.Regural)
    {
        List<Unit> enemies = GenerateEnenies(suggestedEnemies);

        Mission mission = new Mission(selected.title, selected.description, MakeReword(rewordType, enemies, selected.Battle))
        {
            enemies = enemies,
            type = type,
            battle = selected.Battle
        };
        return mission;
    }

    /// <summary>
    /// Rolls enemyCount enemies from a unit-type pool that widens with Save.Turns; duplicate
    /// entries weight the pick.
    /// </summary>
    List<Unit> GenerateEnenies(int suggestedEnemies = 0)
    {
        var up = new UnitPrefabs(Save);
        up.ForEnemies = true;

        // Without a suggestion the roster mirrors the player's army: the smaller of the unit limit
        // and units owned, but at least 2. With a limit of 5 and 3 units that is 3.
        int enemyCount = System.Math.Max(System.Math.Min(Save.UnitLimit, Save.units.Count), 2);

        if (suggestedEnemies > 0)
            enemyCount = suggestedEnemies;

        var possibleUnits = new Unit.Type[] { Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Archer };

        // Each later check overwrites the pool, so it is soldiers only before turn 5, two soldiers
        // to one archer from turn 5, three soldiers, two archers and a mage from 15, and two
        // soldiers, two archers and a mage from 30.
        if (Save.Turns < 5)
        {
            possibleUnits = new Unit.Type[] { Unit.Type.Soldier };
        }

        if (Save.Turns >= 5)
        {
            possibleUnits = new Unit.Type[] { Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Archer };
        }

        if (Save.Turns >= 15)
        {
            possibleUnits = new Unit.Type[] { Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Archer, Unit.Type.Archer, Unit.Type.Mage };
        }
        if (Save.Turns >= 30)
        {
            possibleUnits = new Unit.Type[] { Unit.Type.Soldier, Unit.Type.Soldier, Unit.Type.Archer, Unit.Type.Archer, Unit.Type.Mage };
        }

        List<Unit> enemies = new List<Unit>();

        for (int i = 0; i < enemyCount; i++)
        {
            Unit.Type defType = possibleUnits[Random.Range(0, possibleUnits.Length)];
            enemies.Add(MakeEnemy(defType));
        }

        return enemies;
    }

    /// <summary>
    /// Turns a unit type into a concrete enemy, picking its variant evenly from a pool set by the
    /// turn count. Types without a pool here, such as Boss, get the default EnemyType.
    /// </summary>
    Unit MakeEnemy(Unit.Type unitType, int turnsOv = -1)
    {
        UnitPrefabs up = new UnitPrefabs(Save);

        Unit.EnemyType[] random = new Unit.EnemyType[] { default(Unit.EnemyType) };

        var turns = Save.Turns;

        // Only an override above 1 replaces Save.Turns; the default -1 keeps the save's turn
        // count. Conquest passes 500 to reach the last tier of every pool.
        if (turnsOv > 1)
        {
            turns = turnsOv;
        }

        if (unitType == Unit.Type.Soldier)
        {
            if (turns < 10)
                random = new Unit.EnemyType[] { Unit.EnemyType.Week_Soldier };
            else if (turns < 15)
                random = new Unit.EnemyType[] { Unit.EnemyType.Soldier, Unit.EnemyType.Week_Soldier, Unit.EnemyType.Week_Soldier };
            else if (turns < 20)
                random = new Unit.EnemyType[] { Unit.EnemyType.Soldier, Unit.EnemyType.Week_Soldier, Unit.EnemyType.Strong_Soldier };
            else if (turns < 30)
                random = new Unit.EnemyType[] { Unit.EnemyType.Soldier, Unit.EnemyType.Strong_Soldier, Unit.EnemyType.Pusher };
            else
                random = new Unit.EnemyType[] { Unit.EnemyType.Soldier, Unit.EnemyType.Strong_Soldier, Unit.EnemyType.Pusher, Unit.EnemyType.Quick_Soldier };
        }
        else if (unitType == Unit.Type.Archer)
        {
            if (turns < 10)
                random = new Unit.EnemyType[] { Unit.EnemyType.Week_Archer };
            else if (turns < 20)
                random = new Unit.EnemyType[] { Unit.EnemyType.Archer, Unit.EnemyType.Week_Archer };
            else if (turns < 30)
                random = new Unit.EnemyType[] { Unit.EnemyType.Archer, Unit.EnemyType.Week_Archer, Unit.EnemyType.Strong_Archer };
            else
                random = new Unit.EnemyType[] { Unit.EnemyType.Archer, Unit.EnemyType.Strong_Archer, Unit.EnemyType.Double_Shotter };
        }
        else if(unitType == Unit.Type.Mage)
        {
            if (turns < 10)
                random = new Unit.EnemyType[] { Unit.EnemyType.Week_Mage };
            else if (turns < 20)
                random = new Unit.EnemyType[] { Unit.EnemyType.Mage, Unit.EnemyType.Week_Mage };
            else if (turns < 30)
                random = new Unit.EnemyType[] { Unit.EnemyType.Mage, Unit.EnemyType.Week_Mage, Unit.EnemyType.Strong_Mage };
            else if (turns < 40)
                random = new Unit.EnemyType[] { Unit.EnemyType.Mage, Unit.EnemyType.Strong_Mage, Unit.EnemyType.Fire_Mage };
            else if (turns < 60)
                random = new Unit.EnemyType[] { Unit.EnemyType.Mage, Unit.EnemyType.Strong_Mage, Unit.EnemyType.Fire_Mage};
            else
                random = new Unit.EnemyType[] { Unit.EnemyType.Mage, Unit.EnemyType.Strong_Mage, Unit.EnemyType.Fire_Mage };
        }

        return up.MakeEnemy(unitType, random[Random.Range(0, random.Length)]);
    }

    private static MissionTitle GetMissionText()
    {
        return titles[Random.Range(0, titles.Length)];
    }

    /// <summary>
    /// Converts the enemy roster into a gold value with CalculateGold and hands off to the integer
    /// overload; a null roster gives a random base value.
    /// </summary>
    public Reword MakeReword(Reword.RewordType[] rewordType, List<Unit> enemies = null, BattleRunner.BATTLE_TYPE battle = BattleRunner.BATTLE_TYPE.PLAINS)
    {
        int goldEqu = CalculateGold(enemies);

        return MakeReword(rewordType, goldEqu, battle);
    }

    /// <summary>
    /// Draws reward types at random from rewordType, up to 100 times, until one passes CheckReword
    /// and its builder returns a reward. A builder can return null, for example when no permission
    /// or item fits, which costs one attempt.
    /// </summary>
    public Reword MakeReword(Reword.RewordType[] rewordType, int goldEquivalent = 100, BattleRunner.BATTLE_TYPE battle = BattleRunner.BATTLE_TYPE.PLAINS)
    {
        int type = Random.Range(0, rewordType.Length);
        Reword.RewordType rewordTypeSingle = rewordType[type];

        Reword result = null;

        int limit = 100;
        while (result == null && limit > 0)
        {
            limit--;
            type = Random.Range(0, rewordType.Length);
            rewordTypeSingle = rewordType[type];

            if (!CheckReword(rewordTypeSingle))
            {
                continue;
            }

            switch (rewordTypeSingle)
            {
                case Reword.RewordType.GOLD: result = MakeGoldReword(goldEquivalent); break;
                case Reword.RewordType.ITEM: result = MakeItemReword(goldEquivalent); break;
                case Reword.RewordType.SKILL: result = MakePermissionReword(Permission.Type.SKILL); break;
                case Reword.RewordType.BUILDING: result = MakePermissionReword(Permission.Type.BUILDING); break;
                case Reword.RewordType.UNIT: result = MakeUnitReword(); break;
                case Reword.RewordType.TILE: result = MakeTileReword(battle); break;
                // KINGDOM and KINGDOM_TILE yield plain gold here; the conquest builders replace
                // that reward with their own.
                case Reword.RewordType.KINGDOM: result = MakeGoldReword(goldEquivalent); break;
                case Reword.RewordType.KINGDOM_TILE: result = MakeGoldReword(goldEquivalent); break;
            }
        }


        // After 100 failed draws the result is an exception reward for the last type drawn, with
        // the remaining count, 0, as its message.
        if (result == null)
        {
            return MakeExceptionReword(rewordTypeSingle, limit.ToString());
        }

        return result;
    }

    /// <summary>
    /// Limits how many open missions may offer one reward type: ITEM or SKILL is allowed while at
    /// most two missions have one, so three can be open, and TILE while fewer than two do. Other
    /// types are always allowed.
    /// </summary>
    private bool CheckReword(Reword.RewordType type)
    {
        switch (type)
        {
            case Reword.RewordType.ITEM:
                {
                    return Save.missions.FindAll(x => x.reword.type == Reword.RewordType.ITEM).Count <= 2;
                }
            case Reword.RewordType.SKILL:
                {
                    return Save.missions.FindAll(x => x.reword.type == Reword.RewordType.SKILL).Count <= 2;
                }
            case Reword.RewordType.TILE:
                {
                    return Save.missions.FindAll(x => x.reword.type == Reword.RewordType.TILE).Count < 2;
                }
        }

        return true;
    }

    private Reword MakeItemReword(List<Unit> enemies)
    {
        return MakeItemReword(CalculateGold(enemies));
    }

    /// <summary>
    /// Picks a generatable item priced below goldEquivalent and sizes the stack so its value is
    /// about 1.3 times the gold. For 100 gold and a price of 40, round(130 / 40) gives 3; the stack
    /// is never below 1. Returns null when no item is cheap enough.
    /// </summary>
    public Reword MakeItemReword(int goldEquivalent = 100)
    {
        var db = Database.Instance;
        var availItems = db.items.FindAll(x => x.Generatable && x.price < goldEquivalent);

        if (availItems.Count == 0)
        {
            return null;
        }

        Item item = availItems[Random.Range(0, availItems.Count)];

        return new Reword(Reword.RewordType.ITEM, item.description)
        {
            item = new ItemJar(item.id, System.Math.Max(1, (int)Mathf.Round(goldEquivalent * 1.3f / item.price))),
            altInfo = "ITEM"
        };
    }

    /// <summary>
    /// Builds a tile reward: AdditionalIntId is a tile id drawn from the Database list for the
    /// battle terrain, and AdditionalIntId2 stores the terrain as an int. Without a Database
    /// instance the only choice is 1.
    /// </summary>
    public Reword MakeTileReword(BattleRunner.BATTLE_TYPE battle = BattleRunner.BATTLE_TYPE.PLAINS)
    {
        var empty = new List<int> { 1 };

        List<int> possibles = empty;

        if (Database.HasInstance())
        {
            switch (battle)
            {
                case BattleRunner.BATTLE_TYPE.ALL:
                    possibles = Database.Instance.emptyTiles;
                    break;

                case BattleRunner.BATTLE_TYPE.EXTREAME:
                    possibles = Database.Instance.emptyTilesVulcanic;
                    break;

                case BattleRunner.BATTLE_TYPE.PLAINS:
                    possibles = Database.Instance.emptyTiles;
                    break;

                case BattleRunner.BATTLE_TYPE.SAND:
                    possibles = Database.Instance.emptyTilesDesert;
                    break;

                case BattleRunner.BATTLE_TYPE.SNOW:
                    possibles = Database.Instance.emptyTilesSnow;
                    break;

                case BattleRunner.BATTLE_TYPE.WATER:
                    possibles = Database.Instance.emptyTilesWater;
                    break;

                default:
                    possibles = Database.Instance.emptyTiles;
                    break;
            }
        }

        return new Reword(Reword.RewordType.TILE, "You will gain new tile for buildings!")
        {
            altInfo = "TILE",
            AdditionalIntId = possibles[Random.Range(0, possibles.Count)],
            AdditionalIntId2 = (int)battle
        };
    }

    private Reword MakeUnitReword()
    {
        int count = Save.units.Count;
        int limit = Save.UnitLimit;

        return null;
    }

    /// <summary>
    /// Wraps the next available permission of the given type in a reward. It returns null when no
    /// permission is left or an open mission already offers the same one, so MakeReword draws
    /// again, and throws if the Database lacks the skill or building the permission names.
    /// </summary>
    public Reword MakePermissionReword(Permission.Type type)
    {
        var permission = GetNextPermission(type);
        if (permission == null) return null;

        switch (permission.type)
        {
            case Permission.Type.SKILL:
                var skill = Database.Instance.Skills.Find(x => x.id == permission.id);

                if (skill == null)
                    throw new System.Exception("Skill " + permission.id + " was not found!");

                var hasReword = Save.missions.Find(x => x.reword.type == Reword.RewordType.SKILL && x.reword.permission.id == permission.id);

                if (hasReword != null) return null;

                return new Reword(Reword.RewordType.SKILL, skill.description) { permission = permission, altInfo = "SKILL" };
            case Permission.Type.BUILDING:
                var building = Database.Instance.Buildings.Find(x => x.id == permission.id);

                if (building == null)
                    throw new System.Exception("Building " + permission.id + " was not found!");

                var hasReword2 = Save.missions.Find(x => x.reword.type == Reword.RewordType.BUILDING && x.reword.permission.id == permission.id);

                if (hasReword2 != null) return null;

                return new Reword(Reword.RewordType.BUILDING, building.description) { permission = permission, altInfo = "BUILDING" };
        }

        return null;
    }

    /// <summary>
    /// Finds permissions not yet owned, usable and generatable, sorts them by sort ascending, then
    /// picks evenly among those sharing the lowest sort. With sort values 1, 1 and 3, one of the
    /// two with 1 is returned.
    /// </summary>
    public Permission GetNextPermission(Permission.Type type)
    {
        var db = Database.Instance;
        var nextPermission = db.Permissions.FindAll(permission => !Save.permissions.Contains(permission) && CanBeUsed(permission) && permission.Generatable && permission.type == type);
        nextPermission.Sort((x, y) => x.sort - y.sort);

        if (nextPermission.Count > 0)
        {
            var available = db.Permissions.FindAll(permission => !Save.permissions.Contains(permission) && CanBeUsed(permission) && permission.Generatable && permission.type == type && permission.sort == nextPermission[0].sort);
            if (available.Count > 0)
            {
                return available[UnityEngine.Random.Range(0, available.Count)];
            }
        }

        return null;
    }

    /// <summary>
    /// Buildings are always usable; a skill is usable when it applies to all unit types or the save
    /// can upgrade its unit type. Any other permission type is never usable.
    /// </summary>
    private bool CanBeUsed(Permission permission)
    {
        if (permission.type == Permission.Type.BUILDING)
        {
            return true;
        }

        if (permission.type == Permission.Type.SKILL)
        {
            var skill = Database.Instance.Skills.Find(x => x.id == permission.id);
            if (skill.unitType == Unit.Type.All)
            {
                return true;
            }

            return Save.CanUpgrade(skill.unitType);
        }

        return false;
    }

    /// <summary>
    /// Placeholder reward used when no real reward could be made; its tooltip names the type and
    /// the message.
    /// </summary>
    Reword MakeExceptionReword(Reword.RewordType type, string message)
    {
        return new Reword(type, "Exceptyion Reword for " + type.ToString() + "! M: " + message);
    }

    Reword MakeGoldReword(List<Unit> enemies = null)
    {
        return MakeGoldReword(CalculateGold(enemies));
    }

    public Reword MakeGoldReword(int gold = 100)
    {
        return new Reword(Reword.RewordType.GOLD, "Simple, shining gold. It's a basic currency in the game.")
        {
            amount = gold
        };
    }

    /// <summary>
    /// Derives a reward's gold value. It starts at 20, adds 50 while the player has under 10 gold,
    /// and adds 30, 15 or 5 for turns under 20, 35 or 50.
    /// </summary>
    private int CalculateGold(List<Unit> enemies = null)
    {
        int gold = 20;

        if (Save.Gold < 10)
        {
            gold += 50;
        }

        if (Save.Turns < 20)
        {
            gold += 30;
        }
        else if (Save.Turns < 35)
        {
            gold += 15;
        }
        else if (Save.Turns < 50)
        {
            gold += 5;
        }

        // Without enemies a random 50 to 140 in steps of 10 is added and the result returned
        // without the scaling below.
        if (enemies == null)
        {
            gold += UnityEngine.Random.Range(5, 15) * 10;
            return gold;
        }

        // Each enemy adds 60% of its mission cost, truncated. Example: Turns 12 and Gold 50 give
        // 50; two enemies costing 100 add 60 each for 170; times 0.8 is 136, rounded down to a
        // multiple of 10 as 130.
        foreach (var unit in enemies)
        {
            gold += (int)(unit.GetCostInMission(Save) * 0.6f);
        }

        gold = (int)(gold * 0.8f);

        gold = gold / 10;
        gold *= 10;

        return gold;
    }
}
