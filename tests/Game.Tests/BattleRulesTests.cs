/*
 * Tests the battle rules by calling the UnitManager and GameMaster singletons directly, with Game
 * used only to load scenes and advance frames. Battle queues a seeded battle of soldiers named U0,
 * U1 and so on, with chosen health and points, and loads Combat. Deploy then places the player
 * units by clicking along row 0. Um, Gm and T are shorthand for the singletons and for map lookup
 * by "x,y".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Rules of the battle core: map and deploy fields, reach, paths, locks, unit lookups, turn hand-over and the AI's choice.</summary>
public class BattleRulesTests
{
    /// <summary>
    /// These are used both as turn values and as party names, since tests compare them with
    /// playerTurn and pass them to FindUnits.
    /// </summary>
    const string P = GameMaster.PLAYER, E = GameMaster.ENEMY;
    static UnitManager Um => UnitManager.getInstance();
    static GameMaster Gm => GameMaster.getInstance();
    static TileControl T(int x, int y) => Gm.GetComponent<MapLoader>().mapDict[x + "," + y];

    /// <summary>The Combat scene on a queued battle of plain soldiers (seeded).</summary>
    static Game Battle(int players, int enemies, bool invade = false, int health = 5, int points = 2)
    {
        var g = new Game("MainMenu");
        // The fixed seed makes runs that draw from UnityEngine.Random repeat, such as enemy
        // placement and AI choices.
        UnityEngine.Random.InitState(7);
        var prefabs = new UnitPrefabs(null);
        List<Unit> Make(int n) => Enumerable.Range(0, n).Select(i =>
        {
            Unit u = prefabs.MakeDefault(Unit.Type.Soldier);
            u.UnitPrefab.name = "U" + i;
            // Health is set on both the prefab and the state, so each unit starts at its maximum.
            u.UnitPrefab.health = u.UnitState.health = health;
            u.UnitPrefab.points = points;
            return u;
        }).ToList();
        BattleRunner.AddBattle(new Battle(new Party(Make(players)), new Party(Make(enemies)), invade));
        g.Do("load Combat");
        return g;
    }

    /// <summary>Deploys the queued player units on the low row, left to right.</summary>
    static List<UnitControl> Deploy(Game g)
    {
        // Before deployment, Um.Units holds the queued player units. Each one is clicked onto row
        // 0 at x = 0..n-1 and returned in that order.
        int n = Um.Units.Count;
        for (int x = 0; x < n; x++) g.Do("click Map/Tile_" + x + "_0");
        return Enumerable.Range(0, n).Select(x => T(x, 0).unit).ToList();
    }

    [Fact]
    public void InvadedMapHasConfigSizeKeysAndSwappedDeployFields()
    {
        using var g = Battle(1, 3, true);
        var map = Gm.GetComponent<MapLoader>().mapDict;
        Assert.Equal(Config.mapX * Config.mapY, map.Count);
        Assert.Equal(map.Count, Gm.GetTiles().Count);
        foreach (var kv in map)
        {
            TileControl t = kv.Value;
            Assert.Equal(t.x + "," + t.y, kv.Key);
            // In an invaded battle the deploy fields swap, so rows y < 2 belong to the enemy and
            // the top two rows to the player.
            Assert.Equal(t.y < 2 ? TileControl.DeployFieldType.Enemy : t.y >= Config.mapY - 2 ? TileControl.DeployFieldType.Player : TileControl.DeployFieldType.None, t.deployField);
        }
        List<UnitControl> enemies = Um.FindUnits(E, false);
        Assert.Equal(3, enemies.Count);
        Assert.All(enemies, u => Assert.Equal(TileControl.DeployFieldType.Enemy, u.tile.deployField));
        Assert.All(enemies, u => Assert.Same(u, u.tile.unit));
        // An invaded battle opens on the enemy's turn.
        Assert.Equal(E, Gm.playerTurn);
    }

    [Fact]
    public void LocksNestClampAndHoldActionsAndTheTurn()
    {
        using var g = Battle(1, 1);
        UnitControl u = Deploy(g)[0];
        Assert.Same(u, Um.getSelectedUnit());
        // Locks nest as a counter: two Locks and one Unlock leave a count of 1, so the manager is
        // still locked.
        Um.Lock(); Um.Lock(); Um.Unlock();
        Assert.True(Um.isLocked());
        Assert.False(Um.CanSelect());
        // A move asked for while locked is dropped, so after the wait the unit is still on (0,0).
        Um.MoveUnit(T(0, 1));
        g.Do("wait 2");
        Assert.Same(u, T(0, 0).unit);
        // Unlocking clamps at zero. From a count of 1, two Unlocks give 0 rather than -1, so the
        // next Lock locks again. Without the clamp it would land back on 0 and stay unlocked.
        Um.Unlock(); Um.Unlock(); Um.Lock();
        Assert.True(Um.isLocked());
        // ForceUnlock clears any depth at once, here from 2 to 0.
        Um.Lock(); Um.ForceUnlock();
        Assert.False(Um.isLocked());
        // The turn waits for the lock, then hands over.
        Um.Lock();
        // The hand-over is requested while locked and must stay pending through three frames.
        Gm.PlayerNextTurn();
        g.Do("frames 3");
        Assert.Equal(P, Gm.playerTurn);
        Um.Unlock();
        g.Do("frames 1");
        Assert.Equal(E, Gm.playerTurn);
    }

    [Fact]
    public void ReachCountsStepsAroundUnits()
    {
        using var g = Battle(1, 1);
        UnitControl u = Deploy(g)[0], e = Um.FindUnits(E, false)[0];
        u.Teleport(T(2, 2));
        e.Teleport(T(2, 3));
        Um.Select(u);
        // Selecting u propagates reach from its tile, which has distance 0.
        Assert.Equal(0, T(2, 2).propagate.distance);
        Assert.True(T(2, 3).propagate.canReach);
        // The enemy's tile counts as reachable, for an attack, but not as a place to move.
        Assert.False(T(2, 3).propagate.canMove);
        Assert.Equal(1, T(2, 3).propagate.distance);
        // The direct route through (2,3) is occupied, so the path detours: (1,2), (1,3), (1,4),
        // (2,4), 4 steps.
        Assert.Equal(4, T(2, 4).propagate.distance);
        Assert.Equal(4, T(0, 0).propagate.distance);
        Assert.Equal(4, T(2, 4).selectedUnitPropagate.distance);
        // Another unit's reach takes tile.propagate but leaves the selection's overlay.
        Um.PropagateTile(e, null);
        Assert.Equal(0, T(2, 3).propagate.distance);
        Assert.Equal(1, T(2, 3).selectedUnitPropagate.distance);
        // When a start tile is given, propagation starts from that tile instead of the unit's own.
        Um.PropagateTile(u, T(9, 9));
        Assert.Equal(0, T(9, 9).propagate.distance);
        e.Teleport(T(9, 8));
        Um.ReporpagatePoints();
        // With the enemy moved away, recomputing the selection's reach finds the straight route, 2
        // steps.
        Assert.Equal(2, T(2, 4).selectedUnitPropagate.distance);
        Um.Deselect();
        // Deselecting resets the overlay to 1000000, which stands for unreached.
        Assert.Equal(1000000, T(2, 4).selectedUnitPropagate.distance);
    }

    [Fact]
    public void PathsFollowTheirFlagsForBlockedAndOccupiedTiles()
    {
        using var g = Battle(1, 1);
        UnitControl u = Deploy(g)[0], e = Um.FindUnits(E, false)[0];
        BlockerPath bp = u.GetComponent<BlockerPath>();
        u.Teleport(T(2, 2));
        e.Teleport(T(2, 3));
        // The ping path goes around a unit; a path without throughUnits may end on one.
        List<TileControl> ping = bp.FindTilePathByPing(T(2, 2), T(2, 4));
        // Going around the unit at (2,3) takes 4 steps, so the path has 5 tiles.
        Assert.Equal(5, ping.Count);
        Assert.DoesNotContain(T(2, 3), ping);
        // With the third argument false, the path may end on the occupied tile.
        Assert.Equal(new[] { T(2, 2), T(2, 3) }, bp.FindTilePathByTile(u, T(2, 3), false, true));
        e.Teleport(T(7, 4));
        // The whole row 4 is blocked except (7,4), where the enemy stands.
        for (int x = 0; x < Config.mapX; x++) T(x, 4).Blocked = x != 7;
        // The only way across is through (7,4): 5 + 2 steps there and 5 + 2 back to (2,6) make 14
        // steps, so 15 tiles.
        Steps(bp.FindTilePathByTile(u, T(2, 6), true, true), u.tile, T(2, 6), 15);
        Assert.Contains(T(7, 4), bp.FindTilePathByTile(u, T(2, 6), true, true));
        // With the third argument false the enemy at (7,4) cannot be crossed, so the result holds
        // only the start tile.
        Assert.Equal(new[] { u.tile }, bp.FindTilePathByTile(u, T(2, 6), false, true));
        List<TileControl> over = bp.FindTilePathByTile(u, T(2, 6), false, false);
        // With both flags false the path goes straight over the blocked row: 4 steps and 5 tiles,
        // crossing exactly one blocked tile.
        Steps(over, u.tile, T(2, 6), 5);
        Assert.Single(over, t => t.Blocked);
        // The ping path's 15 tiles match the route through (7,4).
        Assert.Equal(15, bp.FindTilePathByPing(T(2, 2), T(2, 6)).Count);
        e.Teleport(T(9, 9));
        T(7, 4).Blocked = true;
        // With row 4 fully blocked, both searches return only their start tile.
        Assert.Equal(new[] { u.tile }, bp.FindTilePathByTile(u, T(2, 6), true, true));
        Assert.Equal(new[] { T(2, 2) }, bp.FindTilePathByPing(T(2, 2), T(2, 6)));
    }

    static void Steps(List<TileControl> path, TileControl from, TileControl to, int count)
    {
        Assert.Equal(count, path.Count);
        Assert.Same(from, path[0]);
        Assert.Same(to, path[^1]);
        // Consecutive tiles must differ by exactly one in Manhattan distance, so every step is a
        // single orthogonal move.
        for (int i = 1; i < path.Count; i++)
            Assert.Equal(1, Math.Abs(path[i].x - path[i - 1].x) + Math.Abs(path[i].y - path[i - 1].y));
    }

    [Fact]
    public void LookupsReadLivePartiesAndSelectionSkipsSpentUnits()
    {
        using var g = Battle(3, 2);
        List<UnitControl> us = Deploy(g);
        List<UnitControl> es = Um.FindUnits(E, false);
        Assert.Equal(5, Um.FindUnits().Count);
        Assert.Equal(es, Um.FindEnemies(P));
        // Party changes and deaths show without InvalidCache; primary keeps the starting side.
        us[1].party = E;
        Assert.DoesNotContain(us[1], Um.FindUnits(P, false));
        // Passing true keeps matching the starting side, so the switched unit is still found under
        // P.
        Assert.Contains(us[1], Um.FindUnits(P, true));
        Assert.Contains(us[1], Um.FindEnemies(P));
        us[1].party = P;
        es[0].Die();
        // A unit that died drops out of the lookup at once.
        Assert.Equal(new[] { es[1] }, Um.FindEnemies(P));
        // Selection goes to the next unit with points, cycling; none left deselects.
        Assert.Same(us[0], Um.getSelectedUnit());
        us[1].Points = 0;
        // us[1] has no points, so the selection skips from us[0] to us[2].
        Um.SelectNextUnit(P);
        Assert.Same(us[2], Um.getSelectedUnit());
        // The search wraps around to the start of the list.
        Um.SelectNextUnit(P);
        Assert.Same(us[0], Um.getSelectedUnit());
        us[0].Points = us[2].Points = 0;
        Um.SelectNextUnit(P);
        Assert.False(Um.isSelectingUnit());
        // With no player unit holding points, nothing is selected and isLastHit reports true.
        Assert.True(Um.isLastHit(P));
    }

    [Fact]
    public void EnemyAiAttacksInRangeMovesOtherwiseOneAtATimeThenHandsBack()
    {
        using var g = Battle(1, 2, health: 30);
        UnitControl p = Deploy(g)[0];
        p.Teleport(T(4, 0));
        List<UnitControl> es = Um.FindUnits(E, false);
        es[0].Teleport(T(4, 1));
        es[1].Teleport(T(0, 9));
        // The enemies start with no points so that the refill at the turn start can be checked: 2
        // units times 2 points is 4.
        es[0].Points = es[1].Points = 0;
        // The block count drops by one at the enemy's turn start and by one more by the time the
        // player's turn returns.
        T(9, 5).BlockedTime = 2;
        g.Do("click Canvas/NextTurn");
        Assert.Equal(E, Gm.playerTurn);
        Assert.Equal(4, es[0].Points + es[1].Points);
        Assert.Equal(1, T(9, 5).BlockedTime);
        bool early = false;
        // Frames are capped at 3000. The loop records whether es[1] ever moved before es[0] had
        // finished its turn.
        for (int i = 0; i < 3000 && Gm.playerTurn == E; i++)
        {
            g.Do("frames 1");
            early |= es[1].IsMoving() && !es[0].AIProcessed;
        }
        Assert.False(early);
        Assert.Equal(P, Gm.playerTurn);
        // es[0] was already next to the player, so it attacked without moving.
        Assert.Same(es[0], T(4, 1).unit);
        Assert.True(p.Health < 30);
        // es[1] started 13 steps from (4,0) and used its 2 points to move, which leaves 11.
        Assert.Equal(13 - 2, Math.Abs(es[1].tile.x - 4) + es[1].tile.y);
        Assert.Equal(p.MaxPoints, p.Points);
        Assert.Equal(0, T(9, 5).BlockedTime);
        Assert.Same(p, Um.getSelectedUnit());
        // Each run waits for its units afresh.
        g.Do("wait 1", "click Canvas/NextTurn");
        Assert.Equal(E, Gm.playerTurn);
    }

    [Fact]
    public void InvadedBattleWaitsForTheAiBeforeHandingBack()
    {
        // In an invaded battle the player deploys on the top rows. far is the enemy's Manhattan
        // distance to (0,9), taking y ≤ 9.
        using var g = Battle(1, 1, invade: true);
        UnitControl e = Um.FindUnits(E, false)[0];
        int far = e.tile.x + 9 - e.tile.y;
        g.Do("click Map/Tile_0_9");
        // The unit panel selects it, but a unit with points still may not move on the enemy's turn.
        g.Do("click Canvas/HUD/UnitList/Units/UnitPanel(Clone)/Select", "click Map/Tile_0_8");
        Assert.Same(T(0, 9).unit, Um.getSelectedUnit());
        // The click on (0,8) must not move the unit during the enemy's turn.
        Assert.Null(T(0, 8).unit);
        // The AI starts 1 s after the last deploy; until then the turn stays the enemy's.
        g.Do("frames 10");
        Assert.Equal(E, Gm.playerTurn);
        g.Do("wait 10");
        Assert.Equal(P, Gm.playerTurn);
        // The AI moved the enemy 2 tiles closer to (0,9), spending both of its points.
        Assert.Equal(far - 2, e.tile.x + 9 - e.tile.y);
    }
}
