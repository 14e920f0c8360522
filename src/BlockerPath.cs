using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tile paths for a unit over the four-neighbour grid. Paths start with the unit's tile and end
/// with the target; with no way there the path holds only the unit's tile.
/// </summary>
public class BlockerPath : MonoBehaviour
{
    /// <summary>
    /// Cost of a tile that may be crossed but should be avoided, so routes go around it if they can.
    /// </summary>
    private const int AVOID = 100;

    internal static IEnumerable<TileControl> Neighbours(TileControl tile)
    {
        Dictionary<string, TileControl> dict = GameMaster.getInstance().GetComponent<MapLoader>().mapDict;
        string[] keys = { (tile.x - 1) + "," + tile.y, (tile.x + 1) + "," + tile.y, tile.x + "," + (tile.y - 1), tile.x + "," + (tile.y + 1) };
        foreach (string key in keys)
        {
            if (dict.ContainsKey(key))
            {
                yield return dict[key];
            }
        }
    }

    /// <summary>
    /// Shortest path. With throughUnits, tiles of other units are crossed at a high cost (the mover
    /// drops them); without it they stop the path, except the target itself. With avoidBlocked,
    /// blocked tiles are impassable; without it they are crossed at a high cost.
    /// </summary>
    public List<TileControl> FindTilePathByTile(UnitControl unit, TileControl target, bool throughUnits, bool avoidBlocked)
    {
        return Dijkstra(unit.tile, target, tile =>
        {
            int step = 1;
            if (tile.IsBlocked())
            {
                if (avoidBlocked)
                {
                    return -1;
                }
                step = AVOID;
            }
            if (tile != target && tile.unit != null && tile.unit != unit)
            {
                if (!throughUnits)
                {
                    return -1;
                }
                step = AVOID;
            }
            return step;
        });
    }

    /// <summary>
    /// Shortest path in the ping field's measure (PropagatePing): blocked tiles are impassable and
    /// occupied ones cost 100 steps.
    /// </summary>
    public List<TileControl> FindTilePathByPing(TileControl from, TileControl to)
    {
        return Dijkstra(from, to, tile => tile.IsBlocked() ? -1 : (tile.unit != null ? AVOID : 1));
    }

    /// <summary>
    /// stepCost gives the cost of entering a tile, negative for impassable.
    /// </summary>
    private List<TileControl> Dijkstra(TileControl start, TileControl target, Func<TileControl, int> stepCost)
    {
        Dictionary<TileControl, int> cost = new Dictionary<TileControl, int>() { { start, 0 } };
        Dictionary<TileControl, TileControl> previous = new Dictionary<TileControl, TileControl>();
        HashSet<TileControl> done = new HashSet<TileControl>();
        List<TileControl> open = new List<TileControl>() { start };
        while (open.Count > 0)
        {
            TileControl current = open[0];
            foreach (TileControl tile in open)
            {
                if (cost[tile] < cost[current])
                {
                    current = tile;
                }
            }
            open.Remove(current);
            done.Add(current);
            if (current == target)
            {
                break;
            }
            foreach (TileControl next in Neighbours(current))
            {
                int step = stepCost(next);
                if (step < 0 || done.Contains(next))
                {
                    continue;
                }
                if (!cost.ContainsKey(next) || cost[current] + step < cost[next])
                {
                    cost[next] = cost[current] + step;
                    previous[next] = current;
                    if (!open.Contains(next))
                    {
                        open.Add(next);
                    }
                }
            }
        }
        List<TileControl> path = new List<TileControl>();
        if (target != start && previous.ContainsKey(target))
        {
            for (TileControl tile = target; tile != start; tile = previous[tile])
            {
                path.Add(tile);
            }
        }
        path.Add(start);
        path.Reverse();
        return path;
    }
}
