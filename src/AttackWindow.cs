/*
 * Builds the team for a mission and starts its battle. AssignMission must come before InitWindow,
 * which fills in the mission's texts, enemies and reward and starts an empty selection. ClickEvent
 * toggles units in and out, up to the save's UnitLimit, and RefreshUnits redraws the rows. Attack
 * marks the chosen save units, builds a Battle with a random tile set for the mission and loads
 * the Combat scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Team choice for a claimed mission: unit list clicks toggle units up to the unit limit, and
/// Attack queues the mission's battle and loads Combat, which returns to Campain.
/// </summary>
public class AttackWindow : CampainWindow
{
    public Text title;
    public Text description;
    public Text dificulty;
    public Image reword;
    public TooltipParser rewordTooltip;
    public GameObject enemyPrefab;
    public Transform enemiesParent;
    public GameObject unitPrefab;
    public Transform unitsParent;
    public Text unitsCount;
    public Button attack;

    private Mission mission;
    /// <summary>
    /// Units chosen for the battle, in click order; never longer than UnitLimit.
    /// </summary>
    private List<CampainUnit> selected;

    public void AssignMission(Mission mission)
    {
        this.mission = mission;
    }

    public override void InitWindow()
    {
        base.InitWindow();
        // A fresh list each time, since HideWindows clears the registered one.
        selected = new List<CampainUnit>();
        CampainMaster.Instance.RegisterBattleUnits(selected);

        title.text = mission.title;
        description.text = Parse(mission.description);
        dificulty.text = mission.dificulty.ToString();
        reword.sprite = mission.reword.GetSprite();
        rewordTooltip.tooltip = mission.reword.tooltip;
        MissionControl.ShowEnemies(mission, enemyPrefab, enemiesParent);
        RefreshUnits();
    }

    public override void ClickEvent(CampainUnit campainUnit)
    {
        // Clicking a chosen unit removes it. A new unit is added only while below the limit, so
        // clicks beyond it only redraw.
        if (selected.Contains(campainUnit))
        {
            selected.Remove(campainUnit);
        }
        else if (selected.Count < SaveManager.Instance.GetSave().UnitLimit)
        {
            selected.Add(campainUnit);
        }
        RefreshUnits();
    }

    private void RefreshUnits()
    {
        Inventory.Clear(unitsParent, unitPrefab);
        foreach (CampainUnit campainUnit in selected)
        {
            GameObject obj = Instantiate(unitPrefab, unitsParent);
            obj.name = campainUnit.name;
            obj.SetActive(true);
            obj.GetComponent<AttackWindowImageUnit>().Init(campainUnit);
        }
        // For example, two chosen of four allowed shows "2 / 4". The button stays off until at
        // least one unit is chosen.
        unitsCount.text = selected.Count + " / " + SaveManager.Instance.GetSave().UnitLimit;
        attack.interactable = selected.Count > 0;
    }

    public void Attack()
    {
        // Guards against a call while the button would be disabled.
        if (selected.Count == 0)
        {
            return;
        }
        MusicMaster.Instance.PlaySet("click");
        List<Unit> units = selected.ConvertAll(x => x.unit);
        // LastInBattle is rewritten for every saved unit, so units that fought last time but sit
        // this one out are cleared. Only the chosen ones gain a use.
        foreach (Unit unit in SaveManager.Instance.GetSave().units)
        {
            unit.LastInBattle = units.Contains(unit);
            if (unit.LastInBattle)
            {
                unit.Uses++;
            }
        }

        // Conquering a tile or a kingdom is an invasion, so the enemy moves first.
        bool invading = mission.type == Mission.Type.Conquest || mission.type == Mission.Type.ConquestTile;
        // The tile layout is picked for mission.battle, and its name is kept on the battle.
        BattleRunner.RandomGenerateTiles generated = BattleRunner.GetRandomGenerateTile(mission.battle);
        Battle battle = new Battle(new Party(units), new Party(mission.enemies), invading, "Campain", generated.Tiles, true, generated.Env)
        {
            Mission = mission,
            tilesName = generated.name
        };
        BattleRunner.AddBattle(battle);

        CampainMaster.Instance.HideTooltip();
        CampainMaster.Instance.loading.SetActive(true);
        SceneManager.LoadScene("Combat");
    }
}
