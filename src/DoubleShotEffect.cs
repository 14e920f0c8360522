/// <summary>
/// Two shots per attack. Permanent by default (a unit's own trait); DoubleShotAbility grants it for
/// one turn.
/// </summary>
public class DoubleShotEffect : DoubleHitEffect
{
    private readonly int turns;

    public DoubleShotEffect(int turns = -1)
    {
        this.turns = turns;
        ResetCooldown();
    }

    protected override int BaseCooldown()
    {
        return turns;
    }
}
