/*
 * Applies a BaseBuffEffect of a chosen type, amount and duration to a unit within a whole-number
 * range, then shouts one of a fixed set of lines. The constructor copies the settings into
 * additionalStrings for tooltip text. The AI scores only allies other than the caster, and only
 * while an enemy is within the caster's attack range.
 */
using System;
using UnityEngine;

public class BuffAbility : Ability
{
    public BaseBuffEffect.Type type;
    public int range  = 1;
    public int amount = 1;
    public int cooldown = 1;
    public string visualEffect = "bottom_1";
    public int cost = 1;
    /// <summary>
    /// cost and abilityCooldown are written to additionalStrings in the constructor with these
    /// defaults, so later changes to the fields do not reach that text.
    /// </summary>
    public int abilityCooldown = 5;
    public BuffAbility(BaseBuffEffect.Type type, int range, int amount, int cooldown)
    {
        this.type = type;
        this.range = range;
        this.amount = amount;
        this.cooldown = cooldown;
        additionalStrings.Add("_type",type.ToString());
        additionalStrings.Add("_range",range.ToString());
        additionalStrings.Add("_amount",amount.ToString());
        additionalStrings.Add("_cooldown",cooldown.ToString());
        additionalStrings.Add("_cost",cost.ToString());
        additionalStrings.Add("_abilityCooldown",abilityCooldown.ToString());
      
    }

    public override bool IsTargeted()
    {
        return true;
    }

    internal override string GetTargetingText()
    {
        return "Select target to cast a blessing";
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        // Checks the distance directly against range rather than going through InRange.
        return  unit.Range(target) <= range ;
    }
    public override float GetRange()
    {
        return range;
    }
    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        // The effect is named by this ability's id.
        target.AddEffect(new BaseBuffEffect(type, amount, cooldown) {name = GetID()} );
        unit.ShowShout(new[]
            {"Esvetora sctemer", "Cont mporeto", "Merae etie tassmplur", "Nom sulumec atoenagela", "Eni auti ato", "Sisisuisi sati ttum", "Qusec nsonac namet"});
    }


    protected override int AI(UnitControl caster, UnitControl target)
    {
        if (caster.party != target.party) {
            return -1;
        }
        if (target.hasActiveEffect("BaseBuffEffect"))
        {
            return -1;
        }
        // Self-targeting always scores -1 here, as does any target while the nearest enemy lies
        // beyond the caster's attack range.
        if (target == caster || caster.RangeToNearestEnemy() > caster.RangeAttack)
        {
            return -1;
        }


        if (caster.Range (target) <= range ) {
            switch (type)
            {
                case BaseBuffEffect.Type.Attack:
                    if (caster.RangeToNearestEnemy() < caster.Points)
                    {
                        // Example: amount 3 at distance 2 gives a multiplier of 1 after the int
                        // cast, so the score equals the target's AttackHit.
                        return  target.AttackHit * (int)(amount / caster.Range(target)) ;
                    }
                    break;
                case BaseBuffEffect.Type.Defense:
                    if (caster.RangeToNearestEnemy() < caster.Points)
                    {
                        // Example: Defense 20, amount 3 and distance 1 give 20 * 3 / 10 = 6.
                        return target.Defense * (int)(amount / caster.Range(target)) / 10 ;
                    }
                    break;
                case BaseBuffEffect.Type.Health:
                    if (caster.RangeToNearestEnemy() < caster.Points)
                    {
                        return (int) target.Health ;
                    }
                    break;
                case BaseBuffEffect.Type.Range:
                    return 1 ;
                case BaseBuffEffect.Type.Points:
                    return target.Points ;
            }
        }
        return -1;

    }

    protected override int AI(UnitControl caster)
    {
        // Because the targeted overload returns -1 when the target is the caster, this untargeted
        // score is always -1.
        return AI(caster, caster);
    }

    public override string GetVisualEffect()
    {
        return visualEffect;
    }

    internal override int GetCost()
    {
        return cost;
    }

    internal override int BaseCooldown()
    {
        return abilityCooldown;
    }
}
