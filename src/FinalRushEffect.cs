/// <summary>
/// Permanent, active only while health is below threshold percent: the unit gets extra points and
/// as many extra attacks.
/// </summary>
public class FinalRushEffect : Effect
{
    private readonly int points;
    private readonly int threshold;

    public FinalRushEffect(int points, int threshold)
    {
        this.points = points;
        this.threshold = threshold;
        additionalStrings.Add("_points", points.ToString());
        additionalStrings.Add("_threshold", threshold.ToString());
    }

    protected override int BaseCooldown()
    {
        return -1;
    }

    protected override bool CheckActiveEffect(UnitControl unit)
    {
        return unit.HealthRatio * 100 < threshold;
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        return field == UnitControl.POINTS || field == UnitControl.ATTACKS ? points : 0;
    }
}
