/*
 * Heals the caster by a fixed amount on an untargeted cast, with cooldown 10 and cost 1, and
 * publishes the heal amount as _heal for tooltips.
 */
using UnityEngine;

public class BandageAbility : Ability
{
    public int heal = 5;

    public BandageAbility(int heal)
    {
        this.heal = heal;
        additionalStrings.Add("_heal", heal.ToString());
    }


    protected override void OnCastAction(UnitControl unit)
    {
        unit.Health += heal;
    }

    protected override int AI(UnitControl caster)
    {
        // Scores by health ratio: below 0.3 the score is twice current health, below 0.5 it is
        // current health, and otherwise it is -1.
        if(caster.Health / caster.MaxHealth < 0.3f)
        {
            return (int)caster.Health * 2 ;
        }
        else
        if(caster.Health / caster.MaxHealth < 0.5f)
        {
            return (int)caster.Health  ;
        }
        return -1;
    }

    public override string GetVisualEffect()
    {
        return "heal_1";
    }

    internal override int GetCost()
    {
        return 1;
    }

    internal override int BaseCooldown()
    {
        return 10;
    }
}
