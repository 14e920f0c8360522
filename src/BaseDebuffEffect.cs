/// <summary>
/// Timed malus of amount to one stat. A points debuff also takes amount points at once; a health
/// debuff is damage over time: amount health lost at the end of each of the unit's turns.
/// </summary>
public class BaseDebuffEffect : Effect
{
    public enum Type { Attack, Defense, Health, Range, Points }

    public Type type;
    public int amount;
    private readonly int turns;

    public BaseDebuffEffect(Type type, int amount, int cooldown)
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
        if (type == Type.Points)
        {
            unit.Points -= amount;
        }
    }

    /// <summary>
    /// Health is lowered directly; RunEffects checks for death after the hooks.
    /// </summary>
    protected override void OnEndTurnAction(UnitControl unit)
    {
        if (type == Type.Health)
        {
            unit.Health -= amount;
            unit.tile.SpawnHitPoint(amount);
        }
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        switch (type)
        {
            case Type.Attack: return field == UnitControl.ATTACK ? -amount : 0;
            case Type.Defense: return field == UnitControl.DEFENSE ? -amount : 0;
            case Type.Range: return field == UnitControl.RANGE ? -amount : 0;
            case Type.Points: return field == UnitControl.POINTS ? -amount : 0;
        }
        return 0;
    }
}
