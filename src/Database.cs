/*
 * Holds the game's data lists (permissions, skills, buildings, items, named sprites, effects and
 * unit icons) behind a static Instance claimed by the first Awake. It offers lookups by name, by
 * unit type or by filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Database : MonoBehaviour
{
    private static Database instance;

    public List<Permission> Permissions;

    public List<Skill> Skills;

    public List<Building> Buildings;

    public List<Item> items;

    [Serializable]
    public class SpriteName
    {
        public string name;
        public Sprite sprite;
    }

    public List<SpriteName> sprites;

    [Serializable]
    public struct EffectByName
    {
        public string effectName;
        public GameObject prefab;
    }

    [Header("Effects")]
    public List<EffectByName> effects;

    [Serializable]
    public class DeployIcon
    {
        public Unit.Type unitType;
        public Sprite icon;
    }

    public List<DeployIcon> deployIcons;
    public Sprite deployIconDefault;

    [Header("Sprites")]
    public List<Sprite> tilesSprites;

    public List<int> emptyTiles;
    public List<int> emptyTilesWater;
    public List<int> emptyTilesDesert;
    public List<int> emptyTilesSnow;
    public List<int> emptyTilesVulcanic;

    public static Database Instance { get => instance; set => instance = value; }

    void Awake()
    {
        // A second Database destroys its whole GameObject and returns, so the first one stays the
        // Instance.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    internal IEnumerable<Skill> GetSkills()
    {
        List<Skill> skills = new List<Skill>();
        foreach(Skill skill in Skills)
        {
            // Only active skills with a non-empty id are listed; Neverending skills are left out,
            // and AbilityList checks those against stat caps instead.
            if(skill.Active && skill.id.Length > 0 && !skill.Neverending)
            {
                skills.Add(skill);
            }
        }
        return skills;
    }

    public Sprite GetUnitIcon(Unit unit)
    {
        // Reads the static instance's list, not this object's; a unit type with no entry gets
        // deployIconDefault.
        DeployIcon deployIcon = instance.deployIcons.Find(x => x.unitType == unit.type);
        if(deployIcon != null)
        {
            return deployIcon.icon;
        }
        
        return deployIconDefault;
    }

    public GameObject GetEffect(string effectName)
    {
        foreach(EffectByName effect in this.effects)
        {
            if(effect.effectName == effectName)
            {
                return effect.prefab;
            }
        }
        // Unknown names fall back to the effect named "error"; if that entry is missing too, null.
        return effectName == "error" ? null : GetEffect("error");
    }

    internal Sprite GetSprite(string spriteName)
    {
        // A missing name gives null; when names repeat, the first match wins.
        SpriteName spriteName1 = sprites.Find(x => x.name == spriteName);
        if(spriteName1 == null)
        {
            return null;
        }
        return spriteName1.sprite;
    }

    internal static bool HasInstance()
    {
        return instance != null;
    }
}
