/// <summary>
/// Stone stance: the caster changes its points by points, now and on its next turn, and gains
/// defense until the end of its next turn.
/// </summary>
public class UnitLikeStoneAbility : Ability
{
    private readonly int points;
    private readonly int defense;

    public UnitLikeStoneAbility(int points, int defense)
    {
        this.points = points;
        this.defense = defense;
        additionalStrings.Add("_points", points.ToString());
        additionalStrings.Add("_defense", defense.ToString());
    }

    protected override void OnCastAction(UnitControl unit)
    {
        unit.Points += points;
        unit.AddEffect(new UnitLikeStoneEffect(points, defense, 2) {name = GetID()});
    }

    /// <summary>
    /// Used when hurt below half health and within reach of enemies: 1 per enemy per 10 defense.
    /// </summary>
    protected override int AI(UnitControl caster)
    {
        if (caster.hasActiveEffect(GetID()) || caster.HealthRatio >= 0.5f)
        {
            return -1;
        }
        int threat = caster.EnemiesTargeting(caster.tile);
        return threat > 0 ? threat * defense / 10 : -1;
    }

    public override string GetVisualEffect()
    {
        return "top_2";
    }
}
