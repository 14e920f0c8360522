/*
 * Can be cast only when the caster's points are full; the cast spends all points and adds a
 * ChordTensionEffect to the caster, and it can be used at most once.
 */
using UnityEngine;

public class ChordTensionAbility : Ability
{
    protected override void OnCastAction(UnitControl unit)
    {
        unit.Points = 0;
        unit.AddEffect(new ChordTensionEffect());
        
    }

    public override bool CanCast(UnitControl unitControl)
    {
        return unitControl.Points == unitControl.MaxPoints;
    }

    internal override int GetMaxUses()
    {
        return 1;
    }

    protected override int AI(UnitControl caster)
    {
        // Scores by distance to the nearest enemy when NoTargetInRange is true at RangeAttack but
        // false at twice RangeAttack.
        if (caster.NoTargetInRange(caster.RangeAttack) && !caster.NoTargetInRange(caster.RangeAttack * 2))
        {
            return caster.RangeToNearestEnemy();
        }
        return -1;
    }

    public override string GetVisualEffect()
    {
        return "top_3";
    }
}
