/*
 * Fills a tile's info window with the tile's own "Name" and "Info" strings when present, falling
 * back to the building's name and description.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindow : CampainTileWindow
{
    public Text nameText;
    public Text text;

    internal override void InitTile(CampainTile campainTile)
    {
        base.InitTile(campainTile);
        if(campainTile.tileData.HasString("Name"))
        {
            nameText.text = campainTile.tileData.GetString("Name");
        }
        else
        {
            nameText.text = campainTile.tileData.building.name;
        }

        if (campainTile.tileData.HasString("Info"))
        {
            text.text = campainTile.tileData.GetString("Info");
        }
        else
        {
            text.text = campainTile.tileData.building.description;
        }

    }

    public void Hide()
    {
        // Closing goes through CampainMaster rather than this window.
        CampainMaster.Instance.HideWindows();
    }
}
