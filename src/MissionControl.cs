using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mission details panel (its parent is the panel the missions window shows and hides): title,
/// description, reward, enemies, difficulty and turns left, with a Claim button.
/// </summary>
public class MissionControl : MonoParser
{
    public Text title;
    public Text description;
    public Text dificulty;
    public Text turns;
    public Image reword;
    public TooltipParser rewordTooltip;
    public GameObject enemyPrefab;
    public Transform enemiesParent;

    private Mission mission;
    private IMissionClaimer claimer;

    public void Init(Mission mission, IMissionClaimer claimer)
    {
        this.mission = mission;
        this.claimer = claimer;
        title.text = mission.title;
        description.text = Parse(mission.description);
        dificulty.text = mission.dificulty.ToString();
        turns.text = mission.TTL.ToString();
        reword.sprite = mission.reword.GetSprite();
        rewordTooltip.tooltip = mission.reword.tooltip;
        ShowEnemies(mission, enemyPrefab, enemiesParent);
    }

    /// <summary>
    /// One icon per enemy, as in the attack window.
    /// </summary>
    internal static void ShowEnemies(Mission mission, GameObject enemyPrefab, Transform enemiesParent)
    {
        Inventory.Clear(enemiesParent, enemyPrefab);
        foreach (Unit enemy in mission.enemies)
        {
            GameObject icon = Instantiate(enemyPrefab, enemiesParent);
            icon.SetActive(true);
            icon.GetComponent<Image>().sprite = Database.Instance.GetUnitIcon(enemy);
        }
    }

    public void Claim()
    {
        MusicMaster.Instance.PlaySet("click");
        claimer.Claim(mission);
    }
}
