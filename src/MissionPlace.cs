/*
 * Shows one mission's reward icon and turns left, with its highlight off. A click plays the click
 * sound and passes the mission to battlePlace, which must be set beforehand;
 * battlePlace.SelectMission then decides what to do with it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A mission marker on an island of the missions window; a click selects its mission.
/// </summary>
public class MissionPlace : MonoBehaviour, IPointerClickHandler
{
    internal BattlePlace battlePlace;
    public Image icon;
    public Text turns;
    public GameObject selected;

    private Mission mission;

    public void SetMission(Mission mission)
    {
        this.mission = mission;
        gameObject.name = "mission_" + mission.ID;
        gameObject.SetActive(true);
        icon.sprite = mission.reword.GetSprite();
        turns.text = mission.TTL.ToString();
        selected.SetActive(false);
    }

    internal void OnSelect(Mission selectedMission)
    {
        // Reference comparison: only the marker holding that very Mission object lights up.
        selected.SetActive(selectedMission == mission);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MusicMaster.Instance.PlaySet("click");
        battlePlace.SelectMission(mission);
    }
}
