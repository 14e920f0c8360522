/// <summary>
/// Teleports the caster to a free, unblocked tile within range. The AI uses it only to escape when
/// badly hurt and threatened, to a tile no enemy can hit.
/// </summary>
public class TeleportAbility : Ability
{
    private readonly int range;

    public TeleportAbility(int range)
    {
        this.range = range;
        additionalStrings.Add("_range", range.ToString());
    }

    public override bool IsTargeted()
    {
        return true;
    }

    public override float GetRange()
    {
        return range;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return false;
    }

    public override bool CanTarget(UnitControl unit, TileControl target)
    {
        return target.unit == null && !target.IsBlocked() && unit.InRange(target, range);
    }

    public override bool WillHit(TileControl hovering, TileControl tileControl)
    {
        return hovering == tileControl;
    }

    protected override void OnTargetedTileAction(UnitControl unit, TileControl target)
    {
        unit.Teleport(target);
        target.Hop();
        UnitManager.getInstance().InvalidCache();
    }

    protected override int AI(UnitControl caster, TileControl target)
    {
        int threat = caster.EnemiesTargeting(caster.tile);
        if (caster.HealthRatio < 0.3f && threat > 0 && caster.EnemiesTargeting(target) == 0)
        {
            return threat * 3;
        }
        return -1;
    }
}
