/*
 * Builds a conquest mission for the clicked tile from the current place's progress and shows it;
 * claiming hands the mission to the attack window and opens that window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConquestWindow : CampainTileWindow, IMissionClaimer
{
    public AttackWindow attackWindow;

    public Mission mission;

    public MissionControl missionControl;

    internal override void InitTile(CampainTile campainTile)
    {
        // A new generator is made from the current save on each opening.
        var generator = new MissionGenerator(SaveManager.Instance.GetSave());

        mission = generator.MakeConquestTileMission(SaveManager.Instance.GetSave().GetPlaceProgress(SaveManager.Instance.GetSave().place), campainTile.tileData);

        missionControl.Init(mission, this);
    }

    public void ClaimMission()
    {
        
    }

    public void Claim(Mission mission)
    {
        attackWindow.AssignMission(mission);
        CampainMaster.Instance.ShowWindow(attackWindow);
    }
}
