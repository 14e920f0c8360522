/// <summary>
/// Permanent debug effect granting +1 attack.
/// </summary>
public class TestBonusEffect : Effect
{
    protected override int BaseCooldown()
    {
        return -1;
    }

    internal override int getBonus(UnitControl unit, string field)
    {
        return field == UnitControl.ATTACK ? 1 : 0;
    }
}
