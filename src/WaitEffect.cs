/// <summary>
/// Defense bonus from waiting. It lasts through the opposing turn and ends when the unit's own turn
/// starts again.
/// </summary>
public class WaitEffect : Effect
{
    private readonly int defense;

    public WaitEffect(int defense)
    {
        this.defense = defense;
        additionalStrings.Add("_defense", defense.ToString());
    }

    protected override int BaseCooldown()
    {
        return 2;
    }

    protected override void OnStartTurnAction(UnitControl unit)
    {
        active = false;
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        return field == UnitControl.DEFENSE ? defense : 0;
    }
}
