/*
 * Fireball is aimed at a tile in range. On casting it, UnitsHit collects every living unit whose
 * tile passes WillHit, and each is handed to TargetUnit, whose unit action hits it for damage. The
 * AI scores a candidate tile over that same set of victims, using CalcHit to estimate each one's
 * loss.
 */
using System.Collections.Generic;

/// <summary>
/// Fireball on a tile: every unit within radius of it, allies and the caster included, is hit for
/// damage (defense applies).
/// </summary>
public class FireballAbility : Ability
{
    private readonly int radius;
    private readonly int damage;

    public FireballAbility(int radius, int damage)
    {
        this.radius = radius;
        this.damage = damage;
        additionalStrings.Add("_radius", radius.ToString());
        additionalStrings.Add("_damage", damage.ToString());
    }

    public override bool IsTargeted()
    {
        return true;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        // Units can't be picked directly; the fireball is aimed only at tiles, so this overload
        // returns false.
        return false;
    }

    public override bool CanTarget(UnitControl unit, TileControl target)
    {
        return unit.InRange(target, GetRange());
    }

    public override bool WillHit(TileControl hovering, TileControl tileControl)
    {
        return hovering.Range(tileControl) <= radius;
    }

    private List<UnitControl> UnitsHit(TileControl target)
    {
        List<UnitControl> units = new List<UnitControl>();
        // The scan covers every tile of the map, which is why the caster and its allies are caught
        // as well.
        foreach (var tile in GameMaster.getInstance().GetTiles())
        {
            if (tile.unit != null && tile.unit.IsAlive() && WillHit(target, tile))
            {
                units.Add(tile.unit);
            }
        }
        return units;
    }

    protected override void OnTargetedTileAction(UnitControl unit, TileControl target)
    {
        target.MakeEffect("explode_1");
        foreach (var victim in UnitsHit(target))
        {
            TargetUnit(unit, victim, true);
        }
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.Hit(damage);
    }

    /// <summary>
    /// Damage dealt to enemies minus twice the damage dealt to the caster's side.
    /// </summary>
    protected override int AI(UnitControl caster, TileControl target)
    {
        float score = 0;
        foreach (var victim in UnitsHit(target))
        {
            float hit = victim.CalcHit(damage);
            // Example: an enemy losing 8 and an ally losing 6 give 8 - 12 = -4.
            score += victim.party != caster.party ? hit : -2 * hit;
        }
        // A zero or negative total returns -1, and a total below one truncates to 0.
        return score > 0 ? (int)score : -1;
    }

    public override string GetVisualEffect()
    {
        return "bottom_1";
    }
}
