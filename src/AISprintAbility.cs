/// <summary>
/// Sprint the AI uses: only when no enemy can be reached with the points left but one can with
/// the sprint's extra points. The score is the distance to that enemy.
/// </summary>
public class AISprintAbility : SprintAbility
{
    public AISprintAbility(int points) : base(points)
    {
    }

    protected override int AI(UnitControl caster)
    {
        int distance = caster.RangeToNearestEnemy();
        if (distance < 0 || !caster.NoTargetInRange())
        {
            return -1;
        }
        // Reaching attack range costs the steps beyond it, and the attack costs one more point.
        int needed = distance - caster.RangeAttack + 1;
        int left = caster.Points - GetCost();
        if (needed > left && needed <= left + points)
        {
            return distance;
        }
        return -1;
    }
}
