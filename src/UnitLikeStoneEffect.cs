/// <summary>
/// Stone stance: points change by points (negative slows or roots the unit) and defense rises by
/// defense. Permanent by default (a unit's own trait); abilities pass a number of turns.
/// </summary>
public class UnitLikeStoneEffect : Effect
{
    private readonly int points;
    private readonly int defense;
    private readonly int turns;

    public UnitLikeStoneEffect(int points, int defense, int turns = -1)
    {
        this.points = points;
        this.defense = defense;
        this.turns = turns;
        ResetCooldown();
        additionalStrings.Add("_points", points.ToString());
        additionalStrings.Add("_defense", defense.ToString());
    }

    protected override int BaseCooldown()
    {
        return turns;
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        if (field == UnitControl.POINTS)
        {
            return points;
        }
        return field == UnitControl.DEFENSE ? defense : 0;
    }
}
