/// <summary>
/// Last stand, castable only below threshold percent health: points extra points now, and a
/// FinalRushEffect that keeps granting them while health stays that low. Long cooldown.
/// </summary>
public class FinalRushAbility : Ability
{
    private readonly int points;
    private readonly int threshold;
    private readonly int abilityCooldown;

    public FinalRushAbility(int points, int threshold, int abilityCooldown)
    {
        this.points = points;
        this.threshold = threshold;
        this.abilityCooldown = abilityCooldown;
        additionalStrings.Add("_points", points.ToString());
        additionalStrings.Add("_threshold", threshold.ToString());
    }

    public override bool CanCast(UnitControl unitControl)
    {
        return unitControl.HealthRatio * 100 < threshold;
    }

    protected override void OnCastAction(UnitControl unit)
    {
        unit.Points += points;
        unit.AddEffect(new FinalRushEffect(points, threshold) {name = GetID()});
    }

    /// <summary>
    /// Used when the extra points bring an enemy within reach.
    /// </summary>
    protected override int AI(UnitControl caster)
    {
        int distance = caster.RangeToNearestEnemy();
        if (distance < 0 || distance > caster.RangeAttack + caster.Points - GetCost() + points)
        {
            return -1;
        }
        return 6;
    }

    internal override int BaseCooldown()
    {
        return abilityCooldown;
    }
}
