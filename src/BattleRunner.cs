/*
 * Queues battles for scenes to pick up and builds random ones. Callers push a Battle with
 * AddBattle, and a later GetBattle pops the most recently pushed one, or returns null when none is
 * waiting. GetRandomGenerateTile pools tile-set and environment pairings for a battle type and
 * picks one. GenerateRandomBattle uses it with every type pooled to build a fixed
 * four-against-four quick battle.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BattleRunner
{
    /// <summary>
    /// Last in, first out: a battle pushed later is returned before one pushed earlier.
    /// </summary>
    public static Stack<Battle> Battles = new Stack<Battle>();

    /// <summary>
    /// Tile id groups by material. The chosen group's array is stored in Battle.Tiles as is, so
    /// every battle built from a group shares that array, and readonly stops only reassignment of
    /// the field, not writes to its contents.
    /// </summary>
    private static readonly int[] TILES_DIRT = {0,3,4,5,6,7};
    private static readonly int[] TILES_SAND = {9,10,11,12,13,14,15,16,17,18,19};
    private static readonly int[] TILES_BRICK = {20,21,22,23,24,25,27,28,29,30,32};
    private static readonly int[] TILES_GRASS = {33,34,35,36};
    private static readonly int[] TILES_LAVA = {39,40};
    private static readonly int[] TILES_STONE = {47,48,49,50,51,52,53};
    private static readonly int[] TILES_WOOD = {54,55,56,57};
    private static readonly int[] TILES_SNOW = {1,2,26,31,41,42,43,44,45,46};

    /// <summary>
    /// Environment ids handed to Battle as EnvTile; -1 is offered only by the wood entry in the
    /// plains block.
    /// </summary>
    private static readonly int ENV_NOTHING = -1;
    private static readonly int ENV_WATER = 0;
    private static readonly int ENV_GRASS = 1;
    private static readonly int ENV_DIRT = 2;
    private static readonly int ENV_LAVA = 3;
    private static readonly int ENV_SNOW = 4;
    private static readonly int ENV_SAND = 5;
    
    public enum BATTLE_TYPE
    {
        ALL,
        PLAINS,
        SAND,
        SNOW,
        EXTREAME,
        WATER
    }

    /// <summary>
    /// One candidate pairing: a tile group with each environment it may appear in.
    /// </summary>
    struct RandomGenerateTilesForList
    {
        public readonly string name;
        public int[] Tiles;
        public int[] Envs;

        public RandomGenerateTilesForList(string name, int[] tiles, int[] envs)
        {
            this.name = name;
            Tiles = tiles;
            Envs = envs;
        }
    }
    /// <summary>
    /// The chosen result: the pairing's name and tiles, with one environment picked from its list.
    /// </summary>
    public struct RandomGenerateTiles
    {
        public readonly string name;
        public int[] Tiles;
        public int Env;

        public RandomGenerateTiles(string name, int[] tiles, int env)
        {
            this.name = name;
            Tiles = tiles;
            Env = env;
        }
    }
    public static RandomGenerateTiles GetRandomGenerateTile(BATTLE_TYPE battle = BATTLE_TYPE.ALL)
    {
        // Each type's block appends its own entries. ALL passes every check and so pools all five
        // blocks, while a single type gets only its own three to five entries.
        List<RandomGenerateTilesForList> genTile = new List<RandomGenerateTilesForList>();
        
        if(battle == BATTLE_TYPE.ALL || battle == BATTLE_TYPE.PLAINS)
        {
            genTile.Add(new RandomGenerateTilesForList("dirt", TILES_DIRT, new []{ ENV_DIRT, ENV_GRASS}));
            genTile.Add(new RandomGenerateTilesForList("grass", TILES_GRASS, new []{ ENV_GRASS, ENV_DIRT,ENV_WATER}));
            genTile.Add(new RandomGenerateTilesForList("wood", TILES_WOOD, new []{ENV_NOTHING, ENV_WATER, ENV_GRASS, ENV_DIRT}));
        }

        if(battle == BATTLE_TYPE.ALL || battle == BATTLE_TYPE.SAND)
        {
            genTile.Add(new RandomGenerateTilesForList("dirt", TILES_DIRT, new[] { ENV_SAND }));
            genTile.Add(new RandomGenerateTilesForList("sand", TILES_SAND, new[] { ENV_SAND , ENV_DIRT }));
            genTile.Add(new RandomGenerateTilesForList("stone", TILES_STONE, new[] { ENV_SAND }));
            genTile.Add(new RandomGenerateTilesForList("stone", TILES_BRICK, new[] { ENV_SAND }));
            genTile.Add(new RandomGenerateTilesForList("wood", TILES_WOOD, new[] { ENV_SAND }));
        }

        if (battle == BATTLE_TYPE.ALL || battle == BATTLE_TYPE.SNOW)
        {
            genTile.Add(new RandomGenerateTilesForList("snow", TILES_SNOW, new[] { ENV_SNOW, ENV_WATER }));
            genTile.Add(new RandomGenerateTilesForList("snow", TILES_DIRT, new[] { ENV_SNOW }));
            genTile.Add(new RandomGenerateTilesForList("snow", TILES_STONE, new[] { ENV_SNOW }));
            genTile.Add(new RandomGenerateTilesForList("snow", TILES_BRICK, new[] { ENV_SNOW }));
            genTile.Add(new RandomGenerateTilesForList("snow", TILES_BRICK, new[] { ENV_SNOW }));
        }

        if (battle == BATTLE_TYPE.ALL || battle == BATTLE_TYPE.EXTREAME)
        {
            genTile.Add(new RandomGenerateTilesForList("lava", TILES_LAVA, new[] { ENV_LAVA }));
            genTile.Add(new RandomGenerateTilesForList("lava", TILES_DIRT, new[] { ENV_LAVA }));
            genTile.Add(new RandomGenerateTilesForList("lava", TILES_BRICK, new[] { ENV_LAVA }));
            genTile.Add(new RandomGenerateTilesForList("lava", TILES_STONE, new[] { ENV_LAVA }));
        }
        if (battle == BATTLE_TYPE.ALL || battle == BATTLE_TYPE.WATER)
        {
            genTile.Add(new RandomGenerateTilesForList("dirt", TILES_DIRT, new[] { ENV_WATER }));
            genTile.Add(new RandomGenerateTilesForList("grass", TILES_GRASS, new[] { ENV_WATER }));
            genTile.Add(new RandomGenerateTilesForList("wood", TILES_WOOD, new[] { ENV_WATER }));
            genTile.Add(new RandomGenerateTilesForList("lava", TILES_BRICK, new[] { ENV_WATER }));
            genTile.Add(new RandomGenerateTilesForList("lava", TILES_STONE, new[] { ENV_WATER }));
        }

        // Each entry is equally likely, because Random.Range with int bounds excludes the upper
        // one, so indices run from 0 to Count-1. Under PLAINS this is a one-in-three pick among
        // dirt, grass and wood.
        RandomGenerateTilesForList select = genTile[Random.Range(0, genTile.Count)];

        // The environment is then drawn uniformly from that entry's list. For example, grass under
        // PLAINS yields the grass, dirt or water environment with a one-in-three chance each.
        return new RandomGenerateTiles(select.name, select.Tiles, select.Envs[Random.Range(0, select.Envs.Length)]);
    }
    public static void AddBattle(Battle battle)
    {
        Battles.Push(battle);
    }

    /// <summary>
    /// Returns null rather than throwing when nothing is queued; otherwise removes the battle, so
    /// each one is handed out once.
    /// </summary>
    public static Battle GetBattle()
    {
        if (Battles.Count == 0)
            return null;
        return Battles.Pop();
    }

    public static Battle GenerateRandomBattle()
    {
        // The default argument ALL pools every battle type here.
        RandomGenerateTiles generated = GetRandomGenerateTile();
        var unitPrefabs = new UnitPrefabs(null);
        var PlayerUnits = new List<Unit>();
        var EnemyUnits = new List<Unit>();
        PlayerUnits.Add(unitPrefabs.MakeUnit(Unit.Type.Archer, 100));
        PlayerUnits.Add(unitPrefabs.MakeUnit(Unit.Type.Archer, 100));
        PlayerUnits.Add(unitPrefabs.MakeUnit(Unit.Type.Soldier, 100));
        PlayerUnits.Add(unitPrefabs.MakeUnit(Unit.Type.Soldier, 100));
        
        EnemyUnits.Add(unitPrefabs.MakeEnemy(Unit.Type.Soldier, Unit.EnemyType.None));
        EnemyUnits.Add(unitPrefabs.MakeEnemy(Unit.Type.Soldier, Unit.EnemyType.None));
        EnemyUnits.Add(unitPrefabs.MakeEnemy(Unit.Type.Soldier, Unit.EnemyType.None));
        EnemyUnits.Add(unitPrefabs.MakeEnemy(Unit.Type.Soldier, Unit.EnemyType.None));
        
        // Only the first two player units, the archers, receive these ability names.
        string[] abilities = { "TeleportAbility", "FireballAbility", "DebuffAttackAbility", "BuffAttackAbility", "InstantKillAbility"  };
        
        PlayerUnits[0].UnitPrefab.abilities = abilities;
        PlayerUnits[1].UnitPrefab.abilities = abilities;
        
        foreach(Unit u in PlayerUnits)
        {
            u.UnitPrefab.attacks = 10;
        }

        // Not invading, returns to the QuickBattle scene, clouds on, with the random tiles and
        // environment; tilesName carries the pairing's name.
        var battle = new Battle(
            new Party(PlayerUnits),
            new Party(EnemyUnits),
            false,
            "QuickBattle",
            generated.Tiles,
            true,
            generated.Env)
        { tilesName = generated.name};
        Color backgroundColor;
        // The hex literal is fixed, so the parse result goes unchecked; this color replaces the
        // one set in the constructor.
        ColorUtility.TryParseHtmlString("#F8E6C3", out backgroundColor);
        battle.SetBackgroundColor(backgroundColor);
        return battle;
    }

    /// <summary>
    /// Builds a default soldier at 1 health and appends it to the given list.
    /// </summary>
    static void AddWeek(UnitPrefabs unitPrefabs, List<Unit> PlayerUnits)
    {
        var unit = unitPrefabs.MakeDefault(Unit.Type.Soldier);
        unit.UnitState.health = 1;
        PlayerUnits.Add(unit);
    }
}
