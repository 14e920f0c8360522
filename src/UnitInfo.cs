/*
 * Shows a stats panel for whichever unit UnitManager reports as hovered, refreshing it every frame
 * and hiding it when nothing is hovered. Each frame it copies name, health, attack, defense, range
 * and movement points into UI elements. It then tints attack, defense, range and points green,
 * white or red as the current value is above, equal to or below that unit's base value. The
 * UnitManager instance is fetched once in Start, which Unity runs before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;



public class UnitInfo : MonoBehaviour {
    public GameObject unitInfo;
    private UnitManager unitManager;
    public Text unitNameText;
    public Slider unitHealth;
    public Text unitHealthText;
    public Text attack;
    public Text range;
    public Text defense;
    public Text points;

    void Start() {
        unitManager = UnitManager.getInstance();
    }

    void Update() {
        if (unitManager.IsHoveringUnit()) {
            UnitControl unitControl = unitManager.GetHoveredUnit();
            unitInfo.SetActive(true);
            unitNameText.text = unitControl.name;
            // Fill is a fraction of max health, e.g. 30 of 120 gives 0.25.
            unitHealth.value = unitControl.Health / unitControl.MaxHealth;
            unitHealthText.text = unitControl.Health + " / " + unitControl.MaxHealth;

            if (unitControl.MaxAttacks > 1) {
                // With more than one attack the text reads hit times count, e.g. AttackHit 5 and
                // MaxAttacks 3 gives "5×3"; a single attack shows just 5.
                attack.text = unitControl.AttackHit + "×" + unitControl.MaxAttacks;
            }
            else {
                attack.text = unitControl.AttackHit.ToString();
            }
            
            defense.text = unitControl.Defense + "%";
            range.text = unitControl.RangeAttack.ToString();
            points.text = unitControl.MaxPoints.ToString();

            //攻击力变化
            if (unitControl.AttackHit > unitControl.GetBaseAttactHit()) {
                attack.color = Color.green;
            }
            else if (unitControl.AttackHit == unitControl.GetBaseAttactHit()) {
                attack.color = Color.white;
            }
            else if (unitControl.AttackHit < unitControl.GetBaseAttactHit()) {
                attack.color = Color.red;
            }

            //防御变化
            if(unitControl.Defense > unitControl.GetBaseDefense()) {
                defense.color = Color.green;
            }
            else if(unitControl.Defense == unitControl.GetBaseDefense()) {
                defense.color = Color.white;

            }
            else if (unitControl.Defense < unitControl.GetBaseDefense()) {
                defense.color = Color.red;
            }

            //处理攻击范围
            if(unitControl.RangeAttack > unitControl.GetBaseRangeAttack()) {
                range.color = Color.green;
            }
            else if (unitControl.RangeAttack == unitControl.GetBaseRangeAttack()) {
                range.color = Color.white;
            }
            else if (unitControl.RangeAttack < unitControl.GetBaseRangeAttack()) {
                range.color = Color.red;
            }

            //处理移动
            if (unitControl.MaxPoints > unitControl.GetBaseMaxPoints()) {
                points.color = Color.green;
            }
            else if (unitControl.MaxPoints == unitControl.GetBaseMaxPoints()) {
                points.color = Color.white;
            }
            else if (unitControl.MaxPoints < unitControl.GetBaseMaxPoints()) {
                points.color = Color.red;
            }

        }
        else {
            // The panel is only deactivated, not cleared, so its texts keep the last unit's values
            // until the next hover overwrites them.
            unitInfo.SetActive(false);
        }
    }

    
}
