/*
 * Shows the name and gold of the current place's progress and enables the claim button only when
 * the tile is owned. Claiming pays out that gold, loads the home island and assigns a kingdom
 * reward for the place.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyGuildWindow : CampainTileWindow
{
    private PlaceProgress place;
    public Text name;
    public Text gold;
    public Button claim;

    internal override void InitTile(CampainTile campainTile)
    {
        place = SaveManager.Instance.GetPlaceProgress(SaveManager.Instance.GetSave().place);

        name.text = place.Name;
        gold.text = "" + place.Gold;
        claim.interactable = campainTile.tileData.Owned;
    }

    public void Claim()
    {
        SaveManager.Instance.AddMoney(place.Gold);

        CampainMaster.Instance.LoadIsland(Mission.Place.Home);
        SaveManager.Instance.AssignReword(new Reword(Reword.RewordType.KINGDOM, place.Name)
        {
            place = place.place
        });
    }
}
