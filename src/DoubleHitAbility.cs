/// <summary>
/// Adds a DoubleHitEffect to the caster on cast; the AI scores a flat 5 when the nearest enemy is
/// within attack range, and -1 otherwise.
/// </summary>
public class DoubleHitAbility : Ability
{
    protected override void OnCastAction(UnitControl unit)
    {
        unit.AddEffect(new DoubleHitEffect());
    }

    protected override int AI(UnitControl caster)
    {
        if (caster.RangeToNearestEnemy() > caster.RangeAttack)
        {
            return -1;
        }
        return 5;
    }

    public override string GetVisualEffect()
    {
        return "top_2";
    }
}
