/// <summary>
/// Shields another unit of the caster's party: a defense buff of defense for two of its turns.
/// </summary>
public class ProtectUnitAbility : Ability
{
    private readonly int defense;
    private readonly int cooldown = 2;

    public ProtectUnitAbility(int defense)
    {
        this.defense = defense;
        additionalStrings.Add("_defense", defense.ToString());
        additionalStrings.Add("_cooldown", cooldown.ToString());
    }

    public override bool IsTargeted()
    {
        return true;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return unit.party == target.party && unit != target && unit.InRange(target, GetRange());
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.AddEffect(new BaseBuffEffect(BaseBuffEffect.Type.Defense, defense, cooldown) {name = GetID(), additionalStrings = {{"_defense", defense.ToString()}}});
    }

    /// <summary>
    /// Unprotected allies that enemies can hit: 1 per threatening enemy per 10 defense, doubled
    /// below half health.
    /// </summary>
    protected override int AI(UnitControl caster, UnitControl target)
    {
        if (caster.party != target.party || caster == target || target.hasActiveEffect(GetID()))
        {
            return -1;
        }
        int threat = caster.EnemiesTargeting(target.tile);
        if (threat == 0)
        {
            return -1;
        }
        return threat * defense / 10 * (target.HealthRatio < 0.5f ? 2 : 1);
    }

    public override string GetVisualEffect()
    {
        return "bottom_1";
    }
}
