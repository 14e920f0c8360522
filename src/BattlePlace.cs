/*
 * Builds the panel for one map place. Init reads the saved progress for its type, shows the
 * conquest button and faction badges, creates a MissionPlace for each mission of that place when
 * the place may be played, and fills the progress bar. Mission selection goes out to the window
 * through SelectMission and comes back to every mission entry through Select. GetString gives
 * faction names to the badge tooltips.
 */
using System;
using System.Collections.Generic;
using Unitycoding.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class BattlePlace : MonoBehaviour, ParserInterface
{
    List<Mission> missions;

    public GameObject missionsParent;
    public GameObject missionPrefab;

    public Mission.Place type;

    public bool HaveProgressbar = true;
    internal MissionsWindow window;

    public GameObject tile;

    internal MissionControl missionControl;
    List<MissionPlace> missionPlaces;

    public GameObject progresObj;
    public Image progresImage;
    public Text progresText;

    public GameObject yourFaction;
    public GameObject enemyFaction;

    public Button conquestButton;

    public void Init(List<Mission> allMissions)
    {
        PlaceProgress placeProgress = SaveManager.Instance.GetPlaceProgress(type);
        // The conquest button appears only while the place belongs to the enemy faction.
        conquestButton.gameObject.SetActive(placeProgress.faction == Faction.Type.Enemy);
        missions = allMissions.FindAll(x => x.place == type);
        // Destroy is deferred to the end of the frame, so the child count stays fixed and indexing
        // by i reaches every old entry.
        for (int i = 0; i < missionsParent.transform.childCount; i++)
        {
            Destroy(missionsParent.transform.GetChild(i).gameObject);
        }

        missionPlaces = new List<MissionPlace>();
        yourFaction.GetComponent<TooltipParser>().data = this;
        enemyFaction.GetComponent<TooltipParser>().data = this;
        yourFaction.SetActive(false);
        enemyFaction.SetActive(false);
        if (HaveProgressbar)
        {
            if (placeProgress.Win)
            {
                yourFaction.SetActive(true);
            }
            if (placeProgress.Lose)
            {
                enemyFaction.SetActive(true);
            }
        }

        // Missions are listed while the place is in progress (neither won nor lost, and above
        // zero), for the home place, or once the factions are decided.
        if ((!placeProgress.Win && !placeProgress.Lose && placeProgress.Progress > 0) || placeProgress.place == Mission.Place.Home || SaveManager.Instance.IsFactionDesided())
        {
            foreach (var mission in missions)
            {
                MissionPlace missionPlace = Instantiate(missionPrefab, missionsParent.transform).GetComponent<MissionPlace>();
                missionPlaces.Add(missionPlace);
                missionPlace.battlePlace = this;
                missionPlace.SetMission(mission);
            }
        }

        // progress
        if (HaveProgressbar)
        {
            // The cast keeps the division fractional: progress 3 of 10 gives a fill of 0.3 and the
            // text "3 / 10".
            progresImage.fillAmount = (float)placeProgress.Progress / placeProgress.progressFinish;
            progresText.text = placeProgress.Progress + " / " + placeProgress.progressFinish;
        }
        else
        {
            progresObj.SetActive(false);
        }
    }

    public void SelectMission(Mission mission)
    {
        window.SelectMission(mission);
    }

    public void InitCanvas()
    {
        // Moves this panel to the screen point of its tile so it sits over the tile on the map.
        Vector2 anchorPos = CampainMaster.Instance.mainCamera.WorldToScreenPoint(tile.transform.position);
        this.transform.position = anchorPos;
    }

    internal void Select(Mission mission)
    {
        foreach(MissionPlace missionPlace in missionPlaces)
        {
            missionPlace.OnSelect(mission);
        }
    }

    public string GetString(string key)
    {
        switch(key)
        {
            case "_player_faction":
                return SaveManager.Instance.GetSave().PlayerFaction.Name;
            case "_enemy_faction":
                return SaveManager.Instance.GetSave().EnemyFaction.Name;
        }
        return "";
    }

    public void Conquer()
    {
        CampainMaster.Instance.Conqure(type);
    }
}
