/// <summary>
/// An ability with the unit or tile it would be used on and the AI's score for that use.
/// </summary>
public class AbilityTarget
{
    public Ability ability;
    public int score;
    public UnitControl UnitTarget;
    public TileControl TileTarget;

    public AbilityTarget(Ability ability, int score, UnitControl unitTarget, TileControl tileTarget)
    {
        this.ability = ability;
        this.score = score;
        UnitTarget = unitTarget;
        TileTarget = tileTarget;
    }
}
