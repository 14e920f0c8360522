/*
 * Shows icons for the selected unit's effects. Start makes one hidden icon for each configured
 * EffectData. Each Update hides every icon, then shows the icons that match the unit's effects:
 * active effects at full opacity and the rest faded, each with cooldown text. An active effect
 * with no icon gets a new one at run time if a Database skill has its name. RegisterHoveredEffect
 * stores the hovered tooltip, and GetString passes keys to the matching effect on the selected
 * unit.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

public class EffectUI : MonoBehaviour, ParserInterface
{
    /// <summary>
    /// Set in Start from the singleton, so Update and GetString rely on Start having run first.
    /// </summary>
    UnitManager unitManager;
    [SerializeField] public GameMaster gameMaster;
    [SerializeField] public SelectedUnitInfo unitInfo;
    [SerializeField] public EffectTooltip HoveredEffect;
    /// <summary>
    /// Filled in the inspector and grown at run time by AddNewEffect with Add set to true; Update
    /// searches it for fallback icons and descriptions.
    /// </summary>
    public List<EffectData> EffectsToCreate;

    [Serializable]
    public class EffectMapGameObject
    {
        public string effectName;
        public GameObject gameObject;

        public EffectMapGameObject(string effectName, GameObject gameObject)
        {
            this.effectName = effectName;
            this.gameObject = gameObject;
        }
    }
    
    [Serializable]
    public class EffectData
    {
        public string name;
        public Sprite icon;
        [TextArea]
        public string description;
    }

    /// <summary>
    /// Pairs an effect name with its icon object. In the active branch Find lights only the first
    /// entry with a name, while the inactive branch shows every entry with that name.
    /// </summary>
    List<EffectMapGameObject> EffectsRederers;

    public GameObject EffectIconPrefab;

    /// <summary>
    /// Kept for GetString; no code here clears it.
    /// </summary>
    internal void RegisterHoveredEffect(EffectTooltip effectHover)
    {
        HoveredEffect = effectHover;
    }

    // Start is called before the first frame update
    void Start()
    {
        unitManager = UnitManager.getInstance();
        EffectsRederers = new List<EffectMapGameObject>();
        foreach(EffectData item in EffectsToCreate)
        {
            AddNewEffect(item, false);
        }
    }

    /// <summary>
    /// With Add true the data is also appended to EffectsToCreate, so later name lookups in Update
    /// find it. The icon starts hidden, and Update decides each frame whether it shows.
    /// </summary>
    private void AddNewEffect(EffectData effectData, bool Add = false) 
    {
        if (Add) {
            EffectsToCreate.Add(effectData);
        }
        GameObject effectimg = Instantiate(EffectIconPrefab, transform);
        effectimg.SetActive(false);
        effectimg.name = effectData.name;
        EffectTooltip tooltip = effectimg.GetComponent<EffectTooltip>();
        tooltip.effectName = effectData.name;
        tooltip.EffectUI = this;
        tooltip.data = gameMaster;
        tooltip.AdditionalData = this;
        tooltip.tooltip = effectData.description;
        effectimg.GetComponent<Image>().sprite = effectData.icon;
        EffectsRederers.Add(new EffectMapGameObject(effectData.name, effectimg));
    }

    // Update is called once per frame
    void Update()
    {
        // While locked, the icons keep whatever state the last unlocked frame left.
        if (unitManager.isLocked()) return;

        // Hides all icons first, so icons for effects the unit has lost, or for no selection, do
        // not stay visible.
        foreach(EffectMapGameObject value in EffectsRederers)
        {
            value.gameObject.SetActive(false);
        }
        if(unitManager.isSelectingUnit())
        {
            UnitControl unit = unitManager.getSelectedUnit();
            foreach(Effect effect in unit.effects)
            {
                if (effect.Active() && effect.ActiveEffect(unit))
                {
                    EffectMapGameObject effectImg = EffectsRederers.Find(x => x.effectName == effect.GetName());
                    if (effectImg != null)
                    {
                        effectImg.gameObject.SetActive(true);
                        effectImg.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                        
                        // Values above 100 show "99+": a cooldown of 150 gives "99+", while
                        // exactly 100 gives "100".
                        if (effect.cooldown > 100) {
                            effectImg.gameObject.GetComponent<EffectUpdater>().Cooldown.text = "99+";
                        } else {
                            effectImg.gameObject.GetComponent<EffectUpdater>().Cooldown.text = effect.cooldown.ToString();
                        }
                        // The effect's own sprite wins; otherwise the icon comes from the
                        // configured entry with the same name.
                        if (effect.icon != null) {
                            effectImg.gameObject.GetComponent<Image>().sprite = effect.icon;
                        } else {
                            effectImg.gameObject.GetComponent<Image>().sprite = EffectsToCreate.Find(x => x.name == effect.GetName()).icon;
                        }
                    } else
                    {
                        // For an unknown name, the skill is found by effect name, but the config
                        // entry is found by the effect's runtime type full name.
                        Skill skill = Database.Instance.Skills.Find(x => x.id == effect.GetName());
                        EffectData effectData = EffectsToCreate.Find(x => x.name == effect.GetType().FullName);

                        // Non-stackable effects take the skill icon. Stackable ones keep the
                        // config icon, which may be null. If no skill matches, nothing is added. A
                        // new icon starts hidden and appears from the next Update.
                        Sprite icon = effectData != null ? effectData.icon : null;
                        if (skill != null) {
                            if (!(effect is StackableEffect)) {
                                icon = skill.icon;
                            }
                            AddNewEffect(new EffectData() {
                                name = effect.GetName(),
                                description = effectData != null ? effectData.description : skill.description,
                                icon = icon,
                           }, true);
                        }
                    }
                } else {
                    // Inactive effects are only shown at 0.3 alpha when an icon already exists;
                    // none is created here.
                    foreach (EffectMapGameObject value in EffectsRederers)
                    {
                        if (value.effectName == effect.GetName()) {
                            value.gameObject.SetActive(true);
                            value.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
                            if (effect.cooldown > 100) {
                                value.gameObject.GetComponent<EffectUpdater>().Cooldown.text = "99+";
                            } else {
                                value.gameObject.GetComponent<EffectUpdater>().Cooldown.text = effect.cooldown.ToString();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the value from the first effect on the selected unit whose name matches the hovered
    /// tooltip, or "" when nothing is hovered or no name matches.
    /// </summary>
    public string GetString(string key)
    {
        if (HoveredEffect != null)
        {
            UnitControl unit = unitManager.getSelectedUnit();
            foreach (Effect effect in unit.effects)
            {
                if (HoveredEffect.effectName == effect.GetName())
                {
                    return effect.GetString(unit, key);
                }
            }
        }
        return "";
    }
}
