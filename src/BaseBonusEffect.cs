/// <summary>
/// Item effect: a timed bonus of amount to one stat, working as the buff of the same stat.
/// </summary>
public class BaseBonusEffect : BaseBuffEffect
{
    public new enum Type { Attack, Health, Defense, Points, Range }

    public BaseBonusEffect(Type type, int amount, int cooldown)
        : base((BaseBuffEffect.Type)System.Enum.Parse(typeof(BaseBuffEffect.Type), type.ToString()), amount, cooldown)
    {
    }
}
