/// <summary>
/// Kills an enemy unit within range outright. One use per battle; the AI picks the enemy with the
/// most health.
/// </summary>
public class InstantKillAbility : Ability
{
    public override bool IsTargeted()
    {
        return true;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return unit.party != target.party && unit.InRange(target, GetRange());
    }

    protected override void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
        target.MakeEffect("blood");
        target.Health = 0;
        target.CheckHealth();
    }

    protected override int AI(UnitControl caster, UnitControl target)
    {
        if (caster.party == target.party || !target.IsAlive())
        {
            return -1;
        }
        return (int)target.Health;
    }

    internal override int GetMaxUses()
    {
        return 1;
    }

    public override string GetVisualEffect()
    {
        return "top_1";
    }
}
