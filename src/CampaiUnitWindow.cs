using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unit window: shows the unit and lets the look editor change its look in place.
/// </summary>
public class CampaiUnitWindow : CampainWindow
{
    public Text unitName;
    public UnitEditor unitEditor;
    public Slider armorSetSlider;
    public Slider weaponSlider;
    public Slider helmetSlider;

    public virtual void InitUnit(CampainUnit campainUnit)
    {
        unitName.text = campainUnit.unit.UnitPrefab.name;
        // The editor works on the unit's own look, so its changes are kept in the save. It and its
        // sliders open at the look's armour set, weapon (one- or two-handed) and helmet; the
        // sliders are set without their callbacks, which would write into the look.
        UnitLook look = unitEditor.unitLook = campainUnit.unit.UnitPrefab.unitLook;
        unitEditor.ArmorSet = look.Torso;
        unitEditor.Weapon = Mathf.Max(look.Weapon1H, look.Weapon2H);
        unitEditor.Helmet = look.Helmet;
        armorSetSlider.SetValueWithoutNotify(unitEditor.ArmorSet);
        weaponSlider.SetValueWithoutNotify(unitEditor.Weapon);
        helmetSlider.SetValueWithoutNotify(unitEditor.Helmet);
        unitEditor.unitLookDatabase = CampainMaster.Instance.UnitLookDatabase;
        unitEditor.Render();
    }
}
