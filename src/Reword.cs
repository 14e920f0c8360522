/*
 * Serializable record of one mission reward, where type decides which fields carry data: amount
 * for gold, permission for skills and buildings, item for items, and AdditionalIntId as the tile
 * sprite index for tile rewards. GetSprite resolves the reward's icon from these fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Reword
{
    public RewordType type;
    public int AdditionalIntId;
    public int AdditionalIntId2;
    public int AdditionalIntId3;
    public int AdditionalStringId;
    public int amount = -1;
    public string tooltip;
    public string altInfo = "";
    public Permission permission;
    public Unit unit;
    public ItemJar item;
    public Mission.Place place;

    public Reword(RewordType type, string tooltip)
    {
        this.type = type;
        this.tooltip = tooltip;
    }

    /// <summary>
    /// X and Y share storage with AdditionalIntId2 and AdditionalIntId3; conquest tile rewards keep
    /// their coordinates there.
    /// </summary>
    public int X { get { return AdditionalIntId2; } set { AdditionalIntId2 = value; } }
    public int Y { get { return AdditionalIntId3; } set { AdditionalIntId3 = value; } }

    public enum RewordType {
        GOLD,
        SKILL,
        UNIT,
        BUILDING,
        ITEM,
        TILE,
        KINGDOM,
        KINGDOM_TILE
    }

    /// <summary>
    /// Returns the icon for the reward type. A SKILL or BUILDING reward whose permission has a
    /// different type, and any UNIT reward, falls back to the exception icon.
    /// </summary>
    public Sprite GetSprite()
    {
        switch (type)
        {
            case RewordType.GOLD:
                {
                    return CampainMaster.Instance.GetGoldRewordIcon(amount);
                }

            case RewordType.SKILL:
                {
                    if (permission.type == Permission.Type.SKILL)
                        return CampainMaster.Instance.Database.Skills.Find(x => x.id == permission.id).icon;
                    break;
                }
            case RewordType.BUILDING:
                {
                    if (permission.type == Permission.Type.BUILDING)
                        return CampainMaster.Instance.Database.Buildings.Find(x => x.id == permission.id).icon;
                    break;
                }

            case RewordType.ITEM:
                {
                    return CampainMaster.Instance.Database.items.Find(x => x.id == item.id).icon;
                }

            case RewordType.KINGDOM_TILE:
                {
                    return Database.Instance.tilesSprites[AdditionalIntId];
                }
            case RewordType.TILE:
                {
                    return Database.Instance.tilesSprites[AdditionalIntId];
                }

            case RewordType.KINGDOM:
                {
                    return Database.Instance.GetSprite("reword_kingdom");
                }
        }

        return CampainMaster.Instance.ExceptionRewordIcon;
    }
}
