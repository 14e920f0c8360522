/// <summary>
/// Raises obstacles around a chosen tile: every tile within radius of it is blocked for time
/// half-turns. Tiles holding a unit are skipped unless blockUnits is set.
/// </summary>
public class TileBlockTargetAbility : Ability
{
    private readonly int radius;
    private readonly int time;
    private readonly bool blockUnits;

    public TileBlockTargetAbility(int radius, int time, bool blockUnits)
    {
        this.radius = radius;
        this.time = time;
        this.blockUnits = blockUnits;
        additionalStrings.Add("_radius", radius.ToString());
        additionalStrings.Add("_time", time.ToString());
    }

    public override bool IsTargeted()
    {
        return true;
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return false;
    }

    public override bool CanTarget(UnitControl unit, TileControl target)
    {
        return unit.InRange(target, GetRange());
    }

    public override bool WillHit(TileControl hovering, TileControl tileControl)
    {
        return hovering.Range(tileControl) <= radius;
    }

    protected override void OnTargetedTileAction(UnitControl unit, TileControl target)
    {
        foreach (var tile in GameMaster.getInstance().GetTiles())
        {
            if (WillHit(target, tile) && (blockUnits || tile.unit == null))
            {
                tile.Block(time);
                tile.Hop();
            }
        }
        UnitManager.getInstance().InvalidCache();
    }

    public override string GetVisualEffect()
    {
        return "bottom_1";
    }
}
