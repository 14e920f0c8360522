/*
 * Lists the save's missions on the battle places and preselects one. InitWindow hides the
 * next-turn button and runs InitMissions. That method sorts the missions and initialises every
 * place with the shared mission control. It then selects the first mission for whose place
 * CanGoOnMissions holds, shows tutorial text after the first and second battles and runs the
 * campaign's post-turn step. InitCanvas later shows the places and, while no faction is decided,
 * the next-turn button. Claiming a mission passes it to the attack window.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionsWindow : CampainWindow, IMissionClaimer
{
    public AttackWindow attackWindow;

    public MissionControl missionControl;

    public List<BattlePlace> places;

    private void InitMissions()
    {
        // Once a faction is decided, the pending event is removed.
        if (SaveManager.Instance.IsFactionDesided())
        {
            SaveManager.Instance.RemoveEvent();
        }

        var missions = SaveManager.Instance.GetMissions();

        // The mission panel stays hidden unless a mission is selected below.
        missionControl.gameObject.transform.parent.gameObject.SetActive(false);

        // Sorts descending by GetSort, with ties broken by the higher ID first; for example, sorts
        // 2 and 5 put the 5 first, and equal sorts with IDs 4 and 7 put ID 7 first.
        missions.Sort((x, y) => y.GetSort() != x.GetSort() ? y.GetSort() - x.GetSort() : y.ID - x.ID);

        foreach (var place in places)
        {
            place.gameObject.SetActive(false);
            place.window = this;
            place.missionControl = missionControl;
            place.Init(missions);
        }

        foreach (var mission in missions)
        {
            if (SaveManager.Instance.CanGoOnMissions(mission.place))
            {
                SelectMission(mission);
                break;
            }
        }

        // A Battles count of exactly 1 or 2 picks which tutorial text appears.
        if(SaveManager.Instance.GetSave().statistics.Battles == 1)
        {
            Tutorial.InfoChain("missions_rep", "We have to talk about #yellow=reputation#. As you can see, each island has a #yellow=progress bar# how much they like you. Taking missions from one island #green=increases# your respect there, but also #red=decreases on every other island#. Additionally, #green=winning# battle boost it even more. When you #red=lose#, it is the opposite.", false, TutorialStep.Servant.Helpfull);
        }

        if(SaveManager.Instance.GetSave().statistics.Battles == 2)
        {
            Tutorial.InfoChain("missions_faction", "When your reputation hit #green=100%#, this island #green=joins your faction#. Unfortunately, when your status goes to #red=0%#, you don't have a chance to convince that kingdom to join you. #red=They form another team.#", false, TutorialStep.Servant.Helpfull);
        }

        CampainMaster.Instance.SafePostTurn();
    }

    public void Claim(Mission mission)
    {
        attackWindow.AssignMission(mission);
        CampainMaster.Instance.ShowWindow(attackWindow);
    }

    internal void SelectMission(Mission mission)
    {
        missionControl.Init(mission, this);
        missionControl.gameObject.transform.parent.gameObject.SetActive(true);

        foreach (var place in places)
        {
            place.Select(mission);
        }
    }

    internal void InitCanvas()
    {
        if(!SaveManager.Instance.IsFactionDesided())
        {
            nextTurn.SetActive(true);
        }

        foreach (var place in places)
        {
            place.gameObject.SetActive(true);
            place.InitCanvas();
        }
    }

    public GameObject nextTurn;
    public override void InitWindow()
    {
        nextTurn.SetActive(false);
        base.InitWindow();
        InitMissions();
    }
}
