/*
 * Shows both factions and counts the kingdoms in the save whose faction is still None. While any
 * remain, that count is shown; once none remain, the final battle option appears instead, and its
 * handler opens the missions view.
 */
using UnityEngine;
using UnityEngine.UI;

public class FactionWindow : CampainWindow
{
    public FactionControl playerFaction, enemyFaction;

    public Text undecidedText;

    public GameObject finalBattle;

    public override void InitWindow()
    {
        playerFaction.Init();
        enemyFaction.Init();

        var count = SaveManager.Instance.GetSave().placeProgress.FindAll(x => x.faction == Faction.Type.None).Count;

        if(count > 0)
        {
            undecidedText.gameObject.SetActive(true);
            finalBattle.SetActive(false);
            undecidedText.text = Parse("Number of undecided kingdoms: #yellow=" + count + "#");
        }
        else
        {
            undecidedText.gameObject.SetActive(false);
            finalBattle.SetActive(true);
        }
    }

    public void StartBattle()
    {
        CampainMaster.Instance.ShowMissions();
    }
}
