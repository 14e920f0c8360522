/*
 * Drives the Combat scene through the test Game shell. Units are built with fixed stats, a battle
 * is queued and loaded with a seeded random, and player units are deployed by tile clicks. The
 * board is then read or rearranged through MapLoader's tile dictionary and UnitManager. Each test
 * checks one battle rule: quick-battle generation, deployment, movement reach and point cost, or
 * attack damage and death. The helpers depend on GameMaster.getInstance() holding the loaded
 * scene, so they only work after Start or after a Game built on Combat.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>A plain unit: 20 health, 10 attack, 4 points, 3 attacks, no defense unless given.</summary>
    internal static Unit Make(Unit.Type type, int defense = 0, params string[] abilities)
    {
        // MakeDefault gives a unit of the type, and its prefab stats are then overwritten so every
        // test unit has the same numbers.
        Unit u = new UnitPrefabs(null).MakeDefault(type);
        UnitPrefab p = u.UnitPrefab;
        p.health = 20; p.hits = 10; p.points = 4; p.attacks = 3; p.defense = defense; p.abilities = abilities;
        // Current health is set to the new maximum of 20 so the unit starts unhurt.
        u.UnitState.health = 20;
        return u;
    }

    /// <summary>Queues the battle, loads Combat and deploys the player units on the given tiles ("x_y").</summary>
    internal static Game Start(Unit[] players, Unit[] enemies, params string[] deploy)
    {
        var g = new Game();
        // Seeding Unity's random before the scene loads keeps enemy placement and other random
        // choices the same from run to run.
        UnityEngine.Random.InitState(7);
        // The battle must be queued before Combat loads; without one the scene builds a quick
        // battle instead, as the first test checks.
        BattleRunner.AddBattle(new Battle(new Party(players.ToList()), new Party(enemies.ToList())));
        g.Do("load Combat");
        // Deploy clicks are applied in order, so the first listed tile gets the first queued unit.
        g.Do(deploy.Select(t => "click Map/Tile_" + t).ToArray());
        return g;
    }

    /// <summary>
    /// Tiles are keyed as "x,y", so Tile(3, 1) reads mapDict["3,1"]; At gives null for an empty
    /// tile.
    /// </summary>
    internal static TileControl Tile(int x, int y) => GameMaster.getInstance().GetComponent<MapLoader>().mapDict[x + "," + y];
    internal static UnitControl At(int x, int y) => Tile(x, y).unit;
    internal static List<UnitControl> Units(string party) => UnitManager.getInstance().FindUnits(party, false);

    /// <summary>Sets the board: moves a unit to (x, y).</summary>
    internal static UnitControl Put(UnitControl u, int x, int y)
    {
        u.Teleport(Tile(x, y));
        // InvalidCache is called after each teleport so that lookups made afterwards are not
        // served from state taken before the move.
        UnitManager.getInstance().InvalidCache();
        return u;
    }

    [Fact]
    public void QuickBattleIsGeneratedWhenNoneIsQueued()
    {
        using var g = new Game("Combat");
        // ActiveBattle is private, so it is read by reflection; renaming the field breaks this
        // test at run time, not at compile time.
        Battle battle = (Battle)typeof(GameMaster).GetField("ActiveBattle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameMaster.getInstance());
        Assert.Equal("QuickBattle", battle.ReturnScene);
        Assert.Contains("Canvas/Deploy/Left: \"4\"", g.Do("show Canvas/Deploy"));
        List<TileControl> tiles = GameMaster.getInstance().GetTiles();
        // 100 tiles is the 10 by 10 board. Each sprite name carries its tile number after a
        // five-character prefix, and that number must be one the battle allows.
        Assert.Equal(100, tiles.Count);
        Assert.All(tiles, t => Assert.Contains(int.Parse(t.sprite.sprite.name.Substring(5)), battle.Tiles));
        List<UnitControl> enemies = Units("enemy");
        Assert.Equal(4, enemies.Count);
        Assert.All(enemies, e => Assert.Equal(TileControl.DeployFieldType.Enemy, e.tile.deployField));
        Assert.All(enemies, e => Assert.Equal("Soldier", e.name));
    }

    [Fact]
    public void DeployPlacesEachQueuedUnitOnPlayerTilesOnly()
    {
        using var g = Start(new[] { Make(Unit.Type.Archer), Make(Unit.Type.Soldier) }, new[] { Make(Unit.Type.Soldier) });
        string first = g.Do("show Canvas/Deploy");
        Assert.Contains("Left: \"2\"", first);
        // (5,5) and (5,9) are not player deploy fields, so clicking them places nothing and the
        // panel text stays the same.
        g.Do("click Map/Tile_5_5", "click Map/Tile_5_9");
        Assert.Equal(first, g.Do("show Canvas/Deploy"));
        // The second click on the now occupied (2,0) places no second unit, and clicking the
        // unit's mesh must not leave a selection mode running.
        g.Do("click Map/Tile_2_0", "click Map/Tile_2_0");
        g.Do("click Map/Tile_2_0/Unit/" + At(2, 0).name + "/Mesh");
        Assert.False(UnitManager.getInstance().isSelectingUnit());
        string next = g.Do("show Canvas/Deploy");
        Assert.Contains("Left: \"1\"", next);
        Assert.NotEqual(first, next);
        g.Do("click Map/Tile_3_1");
        Assert.DoesNotContain("Canvas/Deploy", g.Do("show Canvas"));
        Assert.Equal(Unit.Type.Archer, At(2, 0).getUnit().type);
        Assert.Equal(Unit.Type.Soldier, At(3, 1).getUnit().type);
        Assert.Single(Units("enemy"));
        Assert.Contains("Selected/Panel/Name: \"" + At(2, 0).name, g.Do("show Canvas/Selected"));
    }

    [Fact]
    public void MoveShowsReachAndSpendsPointsByPathLength()
    {
        using var g = Start(new[] { Make(Unit.Type.Soldier), Make(Unit.Type.Soldier) }, new[] { Make(Unit.Type.Soldier) }, "0_0", "9_0");
        UnitControl u = At(0, 0);
        Tile(0, 1).BlockedTime = 5;
        UnitManager.getInstance().Select(u);
        g.Do("frames 1");
        // Highlight type 9 marks tiles the selected unit can reach; sorting the "x,y" strings
        // makes the comparison independent of tile order.
        var reach = GameMaster.getInstance().GetTiles().Where(t => t.highlightType == 9).Select(t => t.x + "," + t.y).OrderBy(s => s);
        // Four steps around the blocked (0,1): (0,2) is four away, (0,3) five.
        Assert.Equal(new[] { "0,2", "1,0", "1,1", "1,2", "1,3", "2,0", "2,1", "2,2", "3,0", "3,1", "4,0" }, reach);
        g.Do("click Map/Tile_0_3");
        // (0,3) is out of reach, so the click neither moves the unit nor spends points.
        Assert.Equal(4, u.Points);
        g.Do("click Map/Tile_0_2", "wait 20");
        Assert.Same(u, At(0, 2));
        Assert.Null(At(0, 0));
        // The detour to (0,2) is four steps, so all four points are spent.
        Assert.Equal(0, u.Points);
        Assert.Contains("Selected/Panel/Points: \"4 / 4\"", g.Do("show Canvas/Selected"));
        UnitControl other = At(9, 0);
        // There is no Select call here: the click moves the second unit two steps straight down,
        // leaving 2 of its 4 points.
        g.Do("click Map/Tile_9_2", "wait 20");
        Assert.Equal(2, other.Points);
        Assert.Same(other, At(9, 2));
    }

    [Fact]
    public void AttacksDealAttackTimesMissingDefenseAndTheDeadLeave()
    {
        using var g = Start(new[] { Make(Unit.Type.Soldier), Make(Unit.Type.Archer) },
            new[] { Make(Unit.Type.Soldier, 30), Make(Unit.Type.Soldier, 50) }, "0_0", "5_0");
        List<UnitControl> enemies = Units("enemy");
        UnitControl melee = At(0, 0), archer = At(5, 0);
        UnitControl e1 = Put(enemies[0], 0, 2), e2 = Put(enemies[1], 5, 3);
        UnitManager.getInstance().Select(melee);
        g.Do("click Map/Tile_0_2", "wait 20");
        // The 13 fits one attack of 10 reduced by 30 defense: 10 × 0.7 = 7, and 20 − 7 = 13.
        Assert.Equal(13f, e1.Health, 2);
        Assert.Same(melee, At(0, 1));
        // The melee unit first steps to the adjacent (0,1), so it spends 2 points, against the
        // archer's 1 for the same attack.
        Assert.Equal(2, melee.Points);
        UnitManager.getInstance().Select(archer);
        g.Do("click Map/Tile_5_3", "wait 20");
        // Defense 50 halves the 10 attack, 20 − 5 = 15, and the archer fires from (5,0) without
        // moving.
        Assert.Equal(15f, e2.Health, 2);
        Assert.Same(archer, At(5, 0));
        Assert.Equal(3, archer.Points);
        g.Do("click Map/Tile_5_3", "wait 20", "click Map/Tile_5_3", "wait 20");
        Assert.Equal(5f, e2.Health, 2);
        // Three attacks, the count set in Make, bring e2 to 5 and leave the archer no points, so
        // the next click changes nothing.
        Assert.Equal(0, archer.Points);
        g.Do("click Map/Tile_5_3", "wait 20");
        Assert.Equal(5f, e2.Health, 2);
        UnitManager.getInstance().Select(melee);
        g.Do("click Map/Tile_0_2", "wait 20");
        Assert.Equal(6f, e1.Health, 2);
        g.Do("click Map/Tile_0_2", "wait 20");
        Assert.Null(At(0, 2));
        // A second hit of 7 on 6 health kills e1. Unity's overloaded == reports a destroyed object
        // as null, which is how its removal shows.
        Assert.True(e1 == null);
        Assert.Single(Units("enemy"));
    }
}
