/// <summary>
/// Permanent trait: an attack ends the unit's turn, so it cannot move (or act) after attacking.
/// </summary>
public class NoMoveAttackEffect : Effect
{
    protected override int BaseCooldown()
    {
        return -1;
    }

    protected override void OnAttackAction(UnitControl unit, UnitControl target)
    {
        unit.Points = 0;
    }
}
