/// <summary>
/// Fully drawn bow: attack range is doubled until the next attack or the end of the unit's next
/// turn.
/// </summary>
public class ChordTensionEffect : Effect
{
    protected override int BaseCooldown()
    {
        return 2;
    }

    protected override void OnAttackAction(UnitControl unit, UnitControl target)
    {
        active = false;
    }

    /// <summary>
    /// The effect is locked while this runs, so RangeAttack here is the range without it.
    /// </summary>
    internal override int getBonus(UnitControl unit, string field)
    {
        return field == UnitControl.RANGE ? unit.RangeAttack : 0;
    }
}
