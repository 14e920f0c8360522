using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Item effect: the timed stat bonuses of the items used on a unit, each stat's bonus with its own
/// turns. An item used later stacks in: a new stat is added, the same stat adds up and lasts the
/// longer of the two. A health bonus also heals by amount and a points bonus also grants amount
/// points at once.
/// </summary>
public class BaseBonusEffect : StackableEffect
{
    public enum Type { Attack, Health, Defense, Points, Range }

    // Keyed by the stat's field (UnitControl.ATTACK and so on), the type's name in lower case.
    private readonly Dictionary<string, int> amounts = new Dictionary<string, int>();
    private readonly Dictionary<string, int> turns = new Dictionary<string, int>();

    public BaseBonusEffect(Type type, int amount, int cooldown)
    {
        string field = type.ToString().ToLower();
        amounts[field] = amount;
        turns[field] = cooldown;
        ResetCooldown();
    }

    /// <summary>
    /// The effect lasts as long as its longest bonus.
    /// </summary>
    protected override int BaseCooldown()
    {
        return turns.Values.DefaultIfEmpty(0).Max();
    }

    public override void Stack(UnitControl unitControl, StackableEffect stackEffect)
    {
        BaseBonusEffect bonus = stackEffect as BaseBonusEffect;
        foreach (string field in bonus.amounts.Keys)
        {
            amounts[field] = amounts.GetValueOrDefault(field) + bonus.amounts[field];
            turns[field] = System.Math.Max(turns.GetValueOrDefault(field), bonus.turns[field]);
        }
        ResetCooldown();
        // The new bonus is already counted here, so its heal fits under the raised maximum.
        bonus.OnSet(unitControl);
    }

    protected override void OnSetAction(UnitControl unit)
    {
        if (amounts.ContainsKey(UnitControl.HEALTH))
        {
            unit.Health += amounts[UnitControl.HEALTH];
        }
        if (amounts.ContainsKey(UnitControl.POINTS))
        {
            unit.Points += amounts[UnitControl.POINTS];
        }
    }

    /// <summary>
    /// Each bonus loses a turn and the ended ones are dropped; health is then clamped back to the
    /// maximum without them.
    /// </summary>
    protected override void OnEndTurnAction(UnitControl unit)
    {
        foreach (string field in turns.Keys.ToList())
        {
            turns[field] -= 1;
            if (turns[field] <= 0)
            {
                turns.Remove(field);
                amounts.Remove(field);
            }
        }
        unit.Health = unit.GetBaseHealth();
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        return amounts.GetValueOrDefault(field);
    }

    protected override string GetAdditionalString(UnitControl unit, string key)
    {
        if (key == "_bonuses")
        {
            return string.Join(", ", amounts.Keys.Select(field => "+" + amounts[field] + " " + field + " for " + turns[field] + " turns"));
        }
        return "";
    }
}
