/// <summary>
/// Sprint: the unit gains points at once. This player version is never chosen by the AI.
/// </summary>
public class SprintAbility : Ability
{
    protected readonly int points;

    public SprintAbility(int points)
    {
        this.points = points;
        additionalStrings.Add("_points", points.ToString());
    }

    protected override void OnCastAction(UnitControl unit)
    {
        unit.Points += points;
    }

    public override string GetVisualEffect()
    {
        return "bottom_1";
    }
}
