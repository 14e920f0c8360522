/*
 * Strikes an enemy within range for twice the caster's AttackHit, with cost 1 and cooldown 1.
 */
using UnityEngine;
using Random = System.Random;

public class HardHitAbility : Ability
{
    public override bool IsTargeted()
    {
        return true;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return unit.InRange(target) && unit.party != target.party;
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.Hit(unit.AttackHit * 2);
    }
    protected override int AI(UnitControl caster, UnitControl target)
    {
        // The AI scores by the target's AttackHit doubled, while the hit itself uses the caster's
        // AttackHit, and the AI does not check party.
        if (caster.InRange(target))
        {
            return target.AttackHit * 2;
        }
        return -1;
    }
    public override string GetVisualEffect()
    {
        return "top_1";
    }
    internal override int GetCost()
    {
        return 1;
    }
    internal override int BaseCooldown()
    {
        return 1;
    }
}
