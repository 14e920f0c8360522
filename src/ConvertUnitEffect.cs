/// <summary>
/// Moves the unit to another party for a number of that party's turns, with fresh points when the
/// party really changes; when it ends the unit returns to its primary party.
/// </summary>
public class ConvertUnitEffect : Effect
{
    private readonly string party;
    private readonly int turns;

    public ConvertUnitEffect(string party, int turns)
    {
        this.party = party;
        this.turns = turns;
        ResetCooldown();
        additionalStrings.Add("_turn", turns.ToString());
    }

    protected override int BaseCooldown()
    {
        return turns;
    }

    protected override void OnSetAction(UnitControl unit)
    {
        if (unit.party != party)
        {
            unit.party = party;
            unit.RestorePoints();
            unit.SetColorByParty();
        }
    }

    protected override void OnEndAction(UnitControl unit)
    {
        unit.party = unit.primaryParty;
        unit.SetColorByParty();
        UnitManager.getInstance().InvalidCache();
    }
}
