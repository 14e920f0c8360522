using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of one campaign tile: position, sprite, ownership, building, block turns, the
/// building's key/value data and a trader's stock.
/// </summary>
[Serializable]
public class CampainTileData : Itemable
{
    public int x;
    public int y;
    public int ID;
    public int tileID;
    public bool Present = true;
    public bool Owned;
    public bool Returning;
    public bool NewBuilding;
    public Building building = new Building();
    /// <summary>
    /// Turns the tile stays blocked; Turn lowers it by one.
    /// </summary>
    public int block;

    public CampainTileData(int x, int y)
    {
        this.x = x;
        this.y = y;
        InitLists();
    }

    protected override void InitSave()
    {
        if (items == null)
        {
            items = new List<ItemJar>();
        }
    }

    public void SubBlock(int amount)
    {
        block = Math.Max(0, block - amount);
    }

    /// <summary>
    /// Puts the building here and copies its default data and stock onto the tile.
    /// </summary>
    public void SetBuilding(Building building)
    {
        this.building = building;
        if (building.data != null && building.data.strings != null)
        {
            building.data.strings.ForEach(s => Set(s.key, s.value));
        }
        if (building.data != null && building.data.ints != null)
        {
            building.data.ints.ForEach(i => Set(i.key, i.value));
        }
        if (building.items != null)
        {
            building.items.ForEach(jar => AddItem(jar));
        }
    }
}
