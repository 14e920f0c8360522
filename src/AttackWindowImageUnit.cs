/*
 * Shows one campaign unit in the attack window with its rendered image, name and health, and sends
 * a deselect click for it to the campaign master when clicked.
 */
using Unitycoding.UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AttackWindowImageUnit : MonoBehaviour, IPointerClickHandler
{
    public RawImage image;
    public Text name;
    public Image healthFill;
    public Text unitHealth;
    
    private CampainUnit unit;

    public void Init(CampainUnit unit)
    {
        this.unit = unit;
        image.texture = unit.renderTexture;
        name.text = unit.unit.UnitPrefab.name;
        unitHealth.text = Mathf.Floor(unit.unit.UnitState.health).ToString();
        // The bar keeps a 0.09 floor so it never looks empty; a health ratio of 0.5 fills 0.09 +
        // 0.455 = 0.545.
        healthFill.fillAmount = 0.09f + (unit.unit.UnitState.health / unit.unit.UnitPrefab.health) * 0.91f;
    }

    public void Deselect()
    {
        if (unit != null)
        {
            CampainMaster.Instance.ClickEvent(unit, true);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Deselect();
    }
}
