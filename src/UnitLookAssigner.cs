using System.Collections.Generic;
using HeroEditor.Common.Enums;
using UnityEngine;

/// <summary>
/// Puts a UnitLook on a character: each renderer in parts is named as a UnitLook field and gets
/// the sprite at that field's index. In battle the character's weapon type follows its unit's type,
/// not the look: archers shoot, mages cast magic, the others strike in melee.
/// </summary>
public class UnitLookAssigner : MonoBehaviour
{
    public List<SpriteRenderer> parts;

    /// <summary>
    /// Sets a battle character's weapon type from the unit of the UnitControl above it, which
    /// TileControl.ShowUnit has set by the time Start runs.
    /// </summary>
    private void Start()
    {
        UnitControl unitControl = GetComponentInParent<UnitControl>();
        if (unitControl != null)
        {
            Unit.Type type = unitControl.getUnit().type;
            unitControl.character.WeaponType = type == Unit.Type.Archer ? WeaponType.Bow
                : type == Unit.Type.Mage ? WeaponType.Firearms2H : WeaponType.Melee1H;
        }
    }

    /// <summary>
    /// With no database (in battle) the sprites come from the GameMaster's database.
    /// </summary>
    public void AssignLook(UnitLook look, UnitLookDatabase db)
    {
        foreach (SpriteRenderer part in parts)
        {
            int index = (int)typeof(UnitLook).GetField(part.name).GetValue(look);
            part.sprite = db != null ? db.GetSprite(part.name, index) : GameMaster.getInstance().GetSprite(part.name, index);
        }
    }
}
