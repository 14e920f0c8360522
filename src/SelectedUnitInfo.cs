using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel for the selected unit: name, health and points, hidden while nothing is selected.
/// </summary>
public class SelectedUnitInfo : MonoBehaviour
{
    public GameObject panel;
    public Text unitName;
    public Text health;
    public Text points;

    private void Update()
    {
        UnitManager unitManager = UnitManager.getInstance();
        panel.SetActive(unitManager.isSelectingUnit());
        if (unitManager.isSelectingUnit())
        {
            UnitControl unit = unitManager.getSelectedUnit();
            unitName.text = unit.name;
            health.text = unit.Health + " / " + unit.MaxHealth;
            points.text = unit.Points + " / " + unit.MaxPoints;
        }
    }
}
