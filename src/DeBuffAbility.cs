/*
 * Mirrors BuffAbility for enemies: it applies a named BaseDebuffEffect of a chosen type, amount
 * and duration to a unit within range, then shouts one of a fixed set of lines. Its AI scores only
 * enemies that do not already carry a BaseDebuffEffect.
 */
using System;
using UnityEngine;

public class DeBuffAbility : Ability
{
    public BaseDebuffEffect.Type type;
    public int range  = 1;
    public int amount = 1;
    public int cooldown = 1;
    public string visualEffect = "top_1";
    public int cost = 1;
    /// <summary>
    /// cost and abilityCooldown reach additionalStrings only through the constructor, using these
    /// defaults, so later changes to the fields are not reflected there.
    /// </summary>
    public int abilityCooldown = 5;
    public DeBuffAbility(BaseDebuffEffect.Type type, int range, int amount, int cooldown)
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
        return "Select target to cast a curse";
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        // Party is not checked here, so allies within range are also valid targets.
        return  unit.Range(target) <= range ;
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.AddEffect(new BaseDebuffEffect(type, amount, cooldown) {name = GetID()} );
        unit.ShowShout(new[]
            {"Seusa ventori", "Sisaus nisari", "Nimer tolau ttie", "Agn iaesu", "Severar eorenac", "Suri eto diti", "Ace ag ninegera natis"});
    }


    protected override int AI(UnitControl caster, UnitControl target)
    {
        if (caster.party == target.party) {
            return -1;
        }
        if (target.hasActiveEffect("BaseDebuffEffect"))
        {
            return -1;
        }

        // Within range, the score is the target's raw stat for the debuff type, so stronger
        // targets score higher; the Range type always scores 1, and a target out of range scores
        // -1.
        if (caster.Range (target) <= range && caster.party != target.party) {
            switch (type)
            {
                case BaseDebuffEffect.Type.Attack:
                    return target.AttackHit;
                case BaseDebuffEffect.Type.Defense:
                    return target.Defense;
                case BaseDebuffEffect.Type.Health:
                    return (int) target.Health;
                case BaseDebuffEffect.Type.Range:
                    return 1;
                case BaseDebuffEffect.Type.Points:
                    return target.Points;
            }
        }
        return -1;
    }

    public override float GetRange()
    {
        return range;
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
