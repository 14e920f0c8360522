using System.Collections.Generic;
using Assets.HeroEditor.Common.CharacterScripts;
using HeroEditor.Common.Enums;
using UnityEngine;

/// <summary>
/// Puts a UnitLook on a character: each renderer in parts is named as a UnitLook field and gets
/// the sprite at that field's index. The character's weapon type follows the weapon worn: a bow
/// (Riser) shoots, a two-handed weapon alone casts magic, anything else strikes in melee.
/// </summary>
public class UnitLookAssigner : MonoBehaviour
{
    public List<SpriteRenderer> parts;

    /// <summary>
    /// With no database (in battle) the sprites come from the GameMaster's database.
    /// </summary>
    public void AssignLook(UnitLook look, UnitLookDatabase db)
    {
        Character character = GetComponent<Character>();
        if (character != null)
        {
            character.WeaponType = look.Riser >= 0 ? WeaponType.Bow
                : look.Weapon2H >= 0 && look.Weapon1H < 0 ? WeaponType.Firearms2H : WeaponType.Melee1H;
        }
        foreach (SpriteRenderer part in parts)
        {
            int index = (int)typeof(UnitLook).GetField(part.name).GetValue(look);
            part.sprite = db != null ? db.GetSprite(part.name, index) : GameMaster.getInstance().GetSprite(part.name, index);
        }
    }
}
