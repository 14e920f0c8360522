/// <summary>
/// Ranged units that do not shoot twice already: two shots per attack for the rest of the turn. The AI
/// scores it 5 while an enemy is within attack range.
/// </summary>
public class DoubleShotAbility : DoubleHitAbility
{
    protected override void OnCastAction(UnitControl unit)
    {
        unit.AddEffect(new DoubleShotEffect(1));
    }

    public override bool CanCast(UnitControl unitControl)
    {
        return unitControl.RangeAttack > 1 && !unitControl.hasActiveEffect("DoubleShotEffect");
    }
}
