using UnityEngine;

/// <summary>
/// Heals a unit of the caster's party within range by a fixed amount, up to its maximum health.
/// </summary>
public class HealAbility : Ability
{
    private readonly int heal;

    public HealAbility(int heal)
    {
        this.heal = heal;
        additionalStrings.Add("_heal", heal.ToString());
    }

    public override bool IsTargeted()
    {
        return true;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return unit.party == target.party && unit.InRange(target, GetRange());
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.Health += heal;
    }

    /// <summary>
    /// Only allies below half health; the score is the health actually restored.
    /// </summary>
    protected override int AI(UnitControl caster, UnitControl target)
    {
        if (caster.party != target.party || target.HealthRatio >= 0.5f)
        {
            return -1;
        }
        return (int)Mathf.Min(heal, target.MaxHealth - target.Health);
    }

    public override string GetVisualEffect()
    {
        return "heal_1";
    }
}
