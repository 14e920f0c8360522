using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a UnitLook on a character: each renderer in parts is named as a UnitLook field and gets
/// the sprite at that field's index.
/// </summary>
public class UnitLookAssigner : MonoBehaviour
{
    public List<SpriteRenderer> parts;
    public UnitLook look;

    /// <summary>
    /// With no database (in battle) the sprites come from the GameMaster's database.
    /// </summary>
    public void AssignLook(UnitLook look, UnitLookDatabase db)
    {
        this.look = look;
        foreach (SpriteRenderer part in parts)
        {
            int index = (int)typeof(UnitLook).GetField(part.name).GetValue(look);
            part.sprite = db != null ? db.GetSprite(part.name, index) : GameMaster.getInstance().GetSprite(part.name, index);
        }
    }
}
