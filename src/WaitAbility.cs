/// <summary>
/// Sets the caster's points to 0 and adds a WaitEffect carrying the given defense (default 10),
/// which is also published as _defense; cooldown is 1 and the AI always scores -1.
/// </summary>
public class WaitAbility : Ability
{
    private readonly int attack;
    private readonly int defense;

    public WaitAbility(int defense = 10)
    {
        this.defense = defense;
        additionalStrings.Add("_defense",defense.ToString());
    }

    internal override int BaseCooldown()
    {
        return 1;
    }

    protected override void OnCastAction(UnitControl unit)
    {
        unit.Points = 0;
        unit.AddEffect(new WaitEffect(defense));
    }

    public override string GetVisualEffect()
    {
        return "none";
    }

    protected override int AI(UnitControl caster)
    {
       return -1;
               
    }
}
