/// <summary>
/// Raises obstacles: every tile within radius of the caster, except its own, is blocked for time
/// half-turns. Tiles holding a unit are skipped unless blockUnits is set.
/// </summary>
public class TileBlockAbility : Ability
{
    private readonly int radius;
    private readonly int time;
    private readonly bool blockUnits;

    public TileBlockAbility(int radius, int time, bool blockUnits)
    {
        this.radius = radius;
        this.time = time;
        this.blockUnits = blockUnits;
        additionalStrings.Add("_radius", radius.ToString());
        additionalStrings.Add("_time", time.ToString());
    }

    protected override void OnCastAction(UnitControl unit)
    {
        foreach (var tile in GameMaster.getInstance().GetTiles())
        {
            if (tile != unit.tile && unit.tile.Range(tile) <= radius && (blockUnits || tile.unit == null))
            {
                tile.Block(time);
                tile.Hop();
            }
        }
        UnitManager.getInstance().InvalidCache();
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return false;
    }

    public override string GetVisualEffect()
    {
        return "bottom_1";
    }
}
