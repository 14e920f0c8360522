/*
 * Casting flows from CanTarget's tile check to OnTargetedTileAction, which gathers enemies with
 * EnemiesHit and passes each to TargetUnit; OnTargetedUnitAction then applies the damage.
 * EnemiesHit and WillHit both rely on InLine, so the tiles highlighted while hovering are the same
 * tiles the cast scans. OnLine accepts only straight or diagonal offsets, and InLine narrows that
 * to one direction.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Piercing strike along a straight line (row, column or diagonal) from the caster toward the
/// chosen tile, up to range: every enemy on that line is hit for damage.
/// </summary>
public class MassHitLineAbility : Ability
{
    private readonly int damage;
    private readonly int range;

    public MassHitLineAbility(int damage, int range)
    {
        this.damage = damage;
        this.range = range;
        additionalStrings.Add("_damage", damage.ToString());
        additionalStrings.Add("_range", range.ToString());
    }

    public override bool IsTargeted()
    {
        return true;
    }

    public override float GetRange()
    {
        return range;
    }

    private static bool OnLine(TileControl from, TileControl target)
    {
        int dx = target.x - from.x;
        int dy = target.y - from.y;
        // The caster's own tile is excluded. For example, an offset of (2, -2) is on a diagonal
        // and passes, while (2, 1) fails.
        return (dx != 0 || dy != 0) && (dx == 0 || dy == 0 || Math.Abs(dx) == Math.Abs(dy));
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        // Returns false for every unit, so only the tile overload can accept a target.
        return false;
    }

    public override bool CanTarget(UnitControl unit, TileControl target)
    {
        return OnLine(unit.tile, target) && unit.InRange(target, range);
    }

    /// <summary>
    /// True for tiles in the same direction from the caster as the target, within range.
    /// </summary>
    private bool InLine(TileControl from, TileControl target, TileControl tile)
    {
        if (!OnLine(from, tile) || from.Range(tile) > range)
        {
            return false;
        }
        // Comparing signs picks one of the eight directions. With the caster at (2,2) and the
        // target at (5,5), tile (4,4) has signs (1,1) and passes; (1,1) gives (-1,-1) and fails;
        // (2,5) gives x sign 0 against 1 and fails. Tiles past the chosen one are still hit while
        // within range.
        return Math.Sign(tile.x - from.x) == Math.Sign(target.x - from.x)
            && Math.Sign(tile.y - from.y) == Math.Sign(target.y - from.y);
    }

    public override bool WillHit(TileControl hovering, TileControl tileControl)
    {
        // The selected unit's tile is the line's origin for the hover preview.
        return InLine(UnitManager.getInstance().getSelectedUnit().tile, hovering, tileControl);
    }

    private List<UnitControl> EnemiesHit(UnitControl unit, TileControl target)
    {
        List<UnitControl> units = new List<UnitControl>();
        foreach (var tile in GameMaster.getInstance().GetTiles())
        {
            if (tile.unit != null && tile.unit.IsAlive() && tile.unit.party != unit.party && InLine(unit.tile, target, tile))
            {
                units.Add(tile.unit);
            }
        }
        return units;
    }

    protected override void OnTargetedTileAction(UnitControl unit, TileControl target)
    {
        unit.TurnFace(target.transform.position);
        foreach (var enemy in EnemiesHit(unit, target))
        {
            TargetUnit(unit, enemy, true);
        }
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.Hit(damage);
    }

    /// <summary>
    /// 5 per enemy on the line.
    /// </summary>
    protected override int AI(UnitControl caster, TileControl target)
    {
        int count = EnemiesHit(caster, target).Count;
        // With no enemy on the line it returns -1; three enemies score 15.
        return count > 0 ? count * 5 : -1;
    }

    public override string GetVisualEffect()
    {
        return "top_1";
    }
}
