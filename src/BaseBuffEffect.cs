/// <summary>
/// Timed bonus of amount to one stat. A health buff also heals by amount and a points buff also
/// grants amount points at once; health is clamped back to the maximum when it ends.
/// </summary>
public class BaseBuffEffect : Effect
{
    public enum Type { Attack, Defense, Health, Range, Points }

    public Type type;
    public int amount;
    private readonly int turns;

    public BaseBuffEffect(Type type, int amount, int cooldown)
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
        // The effect is inactive here, so MaxHealth no longer counts it and the setter clamps.
        unit.Health = unit.GetBaseHealth();
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        switch (type)
        {
            case Type.Attack: return field == UnitControl.ATTACK ? amount : 0;
            case Type.Defense: return field == UnitControl.DEFENSE ? amount : 0;
            case Type.Health: return field == UnitControl.HEALTH ? amount : 0;
            case Type.Range: return field == UnitControl.RANGE ? amount : 0;
            case Type.Points: return field == UnitControl.POINTS ? amount : 0;
        }
        return 0;
    }
}
