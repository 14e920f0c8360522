using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unit window: shows the unit and lets the look editor change its look in place.
/// </summary>
public class CampaiUnitWindow : CampainWindow
{
    public Text unitName;
    public UnitEditor unitEditor;

    public virtual void InitUnit(CampainUnit campainUnit)
    {
        unitName.text = campainUnit.unit.UnitPrefab.name;
        // The editor works on the unit's own look, so its changes are kept in the save.
        unitEditor.unitLook = campainUnit.unit.UnitPrefab.unitLook;
        unitEditor.Weapon = unitEditor.unitLook.Weapon1H;
        unitEditor.unitLookDatabase = CampainMaster.Instance.UnitLookDatabase;
        unitEditor.Render();
    }
}
