using System.Collections.Generic;

/// <summary>
/// Sweeping strike: every enemy on the eight tiles around the caster is hit for damage.
/// </summary>
public class MassHitAbility : Ability
{
    private readonly int damage;

    public MassHitAbility(int damage)
    {
        this.damage = damage;
        additionalStrings.Add("_damage", damage.ToString());
    }

    private List<UnitControl> EnemiesAround(UnitControl unit)
    {
        List<UnitControl> units = new List<UnitControl>();
        foreach (var tile in GameMaster.getInstance().GetTiles())
        {
            if (tile.unit != null && tile.unit.IsAlive() && tile.unit.party != unit.party
                && System.Math.Abs(tile.x - unit.tile.x) <= 1 && System.Math.Abs(tile.y - unit.tile.y) <= 1)
            {
                units.Add(tile.unit);
            }
        }
        return units;
    }

    protected override void OnCastAction(UnitControl unit)
    {
        foreach (var enemy in EnemiesAround(unit))
        {
            TargetUnit(unit, enemy, true);
        }
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.Hit(damage);
    }

    /// <summary>
    /// Worth it only against two or more adjacent enemies: 5 per enemy.
    /// </summary>
    protected override int AI(UnitControl caster)
    {
        int count = EnemiesAround(caster).Count;
        return count >= 2 ? count * 5 : -1;
    }

    public override string GetVisualEffect()
    {
        return "top_1";
    }
}
