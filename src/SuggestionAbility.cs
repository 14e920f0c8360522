/*
 * Blesses allies and curses enemies. On construction it picks at random one buff type and one
 * debuff type from Attack, Defense, Health and Points, and keeps them for the instance's life. On
 * use it applies the buff to a same-party target or the debuff otherwise, then shouts one of a
 * fixed set of lines. Range, amount, duration, cost and cooldown work as in BuffAbility, and the
 * AI scores enemies by the debuff and allies in range by the buff.
 */
using System;
using UnityEngine;

public class SuggestionAbility : Ability
{
    public BaseBuffEffect.Type buffType;
    public BaseDebuffEffect.Type debuffType;
    public int range  = 1;
    public int amount = 1;
    public int cooldown = 1;
    public string visualEffect = "bottom_1";
    public int cost = 1;
    public int abilityCooldown = 5;
    public SuggestionAbility(int range, int amount, int cooldown)
    {
        // Range is left out of both pools, so a random pick is never the Range type.
        var bt = new[] {BaseBuffEffect.Type.Attack, BaseBuffEffect.Type.Defense, BaseBuffEffect.Type.Health, BaseBuffEffect.Type.Points};
        var dt = new[] {BaseDebuffEffect.Type.Attack, BaseDebuffEffect.Type.Defense, BaseDebuffEffect.Type.Health, BaseDebuffEffect.Type.Points};
        buffType = bt[ UnityEngine.Random.Range(0, bt.Length)];
        debuffType = dt[ UnityEngine.Random.Range(0, dt.Length)];
        this.range = range;
        this.amount = amount;
        this.cooldown = cooldown;
        // Only the numeric settings are published; the picked types do not appear in
        // additionalStrings.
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
        return  unit.Range(target) <= range ;
    }
    public override float GetRange()
    {
        return range;
    }
    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        if (unit.party == target.party)
        {
            target.AddEffect(new BaseBuffEffect(buffType, amount, cooldown) {name = GetID()} );
        }
        else
        {
            target.AddEffect(new BaseDebuffEffect(debuffType, amount, cooldown) {name = GetID()} );
        }
        

        unit.ShowShout(new[]
            {"Esvetora sctemer", "Cont mporeto", "Merae etie tassmplur", "Nom sulumec atoenagela", "Eni auti ato", "Sisisuisi sati ttum", "Qusec nsonac namet"});
    }


    protected override int AI(UnitControl caster, UnitControl target)
    {
        // Any target already carrying a BaseBuffEffect scores -1, enemies included.
        if (target.hasActiveEffect("BaseBuffEffect"))
        {
            return -1;
        }
        // Enemies are scored by the stat for the debuff type, with no range check.
        if (caster.party != target.party)
        {
            switch (debuffType)
            {
                case BaseDebuffEffect.Type.Attack:
                    return target.AttackHit;
                case BaseDebuffEffect.Type.Defense:
                    return target.Defense;
                case BaseDebuffEffect.Type.Health:
                    return (int)target.Health;
                case BaseDebuffEffect.Type.Range:
                    return 1;
                case BaseDebuffEffect.Type.Points:
                    return target.Points;
            }
        }


        // Allies, including the caster, fall through to the buff scoring. For Attack, Defense and
        // Health, this needs the target within range and the nearest enemy closer than the
        // caster's Points.
        if (caster.Range (target) <= range ) {
            switch (buffType)
            {
                case BaseBuffEffect.Type.Attack:
                    if (caster.RangeToNearestEnemy() < caster.Points)
                    {
                        // Mathf.Max keeps the divisor at 1 or more. Example: a self-target at
                        // distance 0 with amount 3 gives AttackHit * 3, while distance 2 gives
                        // AttackHit * 1.
                        return target.AttackHit * (int)(amount / Mathf.Max(1f, caster.Range(target))) ;
                    }
                    break;
                case BaseBuffEffect.Type.Defense:
                    if (caster.RangeToNearestEnemy() < caster.Points)
                    {
                        return target.Defense * (int)(amount / Mathf.Max(1f, caster.Range(target))) / 10 ;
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
        // Self-scoring goes through the ally branch, because the caster shares its own party.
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
