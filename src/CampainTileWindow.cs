using UnityEngine;

/// <summary>
/// A window opened on a tile. Opening it seeds Random from the tile, so what it generates stays
/// the same until RefreshSeed picks a new seed.
/// </summary>
public class CampainTileWindow : CampainWindow
{
    protected CampainTile campainTile;

    internal virtual void InitTile(CampainTile campainTile)
    {
        this.campainTile = campainTile;
        if (!campainTile.tileData.HasInt("seed"))
        {
            RefreshSeed();
        }
        Random.InitState(campainTile.tileData.GetInt("seed"));
    }

    protected bool IsBlocked()
    {
        return campainTile != null && campainTile.IsBlocked();
    }

    protected void Block(int turns)
    {
        campainTile.Block(turns);
    }

    protected void RefreshSeed()
    {
        campainTile.tileData.Set("seed", Random.Range(1, int.MaxValue));
    }
}
