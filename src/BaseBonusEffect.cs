/// <summary>
/// Item effect: a timed bonus of amount to one stat. A health bonus also heals by amount and a
/// points bonus also grants amount points at once.
/// </summary>
public class BaseBonusEffect : Effect
{
    public enum Type { Attack, Health, Defense, Points, Range }

    public Type type;
    public int amount;
    private readonly int turns;

    public BaseBonusEffect(Type type, int amount, int cooldown)
    {
        this.type = type;
        this.amount = amount;
        turns = cooldown;
        ResetCooldown();
        additionalStrings.Add("_type", type.ToString());
        additionalStrings.Add("_amount", amount.ToString());
        additionalStrings.Add("_cooldown", cooldown.ToString());
    }

    protected override int BaseCooldown()
    {
        return turns;
    }

    protected override void OnSetAction(UnitControl unit)
    {
        if (type == Type.Health)
        {
            unit.Health += amount;
        }
        if (type == Type.Points)
        {
            unit.Points += amount;
        }
    }

    protected override void OnEndAction(UnitControl unit)
    {
        unit.Health = unit.GetBaseHealth();
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        switch (type)
        {
            case Type.Attack: return field == UnitControl.ATTACK ? amount : 0;
            case Type.Health: return field == UnitControl.HEALTH ? amount : 0;
            case Type.Defense: return field == UnitControl.DEFENSE ? amount : 0;
            case Type.Points: return field == UnitControl.POINTS ? amount : 0;
            case Type.Range: return field == UnitControl.RANGE ? amount : 0;
        }
        return 0;
    }
}
