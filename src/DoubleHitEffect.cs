/// <summary>
/// Two strikes per attack until the end of the unit's turn.
/// </summary>
public class DoubleHitEffect : Effect
{
    internal override int getBonus(UnitControl unit, string field)
    {
        return field == UnitControl.ATTACKS_PER_HIT ? 1 : 0;
    }
}
