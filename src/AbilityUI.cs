/*
 * Keeps a row of ability buttons in step with the unit UnitManager has selected. Each frame Update
 * rebuilds the row when the selection or its ability count changes, then sets each button's
 * interactable state and cooldown label. A click goes through Cast, which rechecks CanUse before
 * handing the ability to UnitManager. GetString serves the tooltip by finding the ability whose id
 * the hovered tooltip registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button per ability of the selected unit, under this transform, made from
/// AbilityButtonPrefab (Button, Image, AbilityTooltip, and a child Text for the cooldown). A button
/// casts its ability when usable; its tooltip reads the ability's strings through GetString.
/// </summary>
public class AbilityUI : MonoBehaviour, ParserInterface
{
    public GameMaster gameMaster;
    public GameObject AbilityButtonPrefab;
    public AbilityTooltip HoveredAbility;
    /// <summary>
    /// Unit the current buttons were built for; null when none are shown.
    /// </summary>
    private UnitControl shownUnit;
    private List<GameObject> buttons = new List<GameObject>();

    internal void RegisterHoveredAbility(AbilityTooltip tooltip)
    {
        HoveredAbility = tooltip;
    }

    private void Update()
    {
        UnitManager unitManager = UnitManager.getInstance();
        UnitControl unit = unitManager.isSelectingUnit() ? unitManager.getSelectedUnit() : null;
        // The casts compare references rather than Unity's overloaded equality, so a destroyed
        // unit still counts as a change. A changed ability count also forces a rebuild, so button
        // i always maps to abilities[i].
        if ((object)unit != (object)shownUnit || (unit != null && unit.abilities.Count != buttons.Count))
        {
            Rebuild(unit);
        }
        // When unit is null, Rebuild has just cleared buttons, so this loop never indexes a null
        // unit.
        for (int i = 0; i < buttons.Count; i++)
        {
            Ability ability = unit.abilities[i];
            buttons[i].GetComponent<Button>().interactable = CanUse(unit, ability);
            int cooldown = ability.GetCooldown(unit);
            // A cooldown of 0 or less leaves the label empty.
            buttons[i].GetComponentInChildren<Text>().text = cooldown > 0 ? cooldown.ToString() : "";
        }
    }

    private void Rebuild(UnitControl unit)
    {
        foreach (GameObject button in buttons)
        {
            Destroy(button);
        }
        buttons.Clear();
        shownUnit = unit;
        if (unit == null)
        {
            return;
        }
        for (int i = 0; i < unit.abilities.Count; i++)
        {
            string id = unit.abilities[i].GetID();
            GameObject buttonObject = Instantiate(AbilityButtonPrefab, transform);
            buttonObject.SetActive(true);
            buttonObject.name = id;
            AbilityTooltip tooltip = buttonObject.GetComponent<AbilityTooltip>();
            tooltip.abilityID = id;
            tooltip.AbilityUI = this;
            tooltip.data = gameMaster;
            tooltip.AdditionalData = this;
            // Without a matching skill, the button keeps the prefab's sprite and tooltip text.
            Skill skill = Database.Instance.Skills.Find(x => x.id == id);
            if (skill != null)
            {
                tooltip.tooltip = skill.description;
                buttonObject.GetComponent<Image>().sprite = skill.icon;
            }
            // Each button needs its own copy. Otherwise every lambda captures the shared loop
            // variable and casts at abilities.Count.
            int index = i;
            buttonObject.GetComponent<Button>().onClick.AddListener(() => Cast(index));
            buttons.Add(buttonObject);
        }
    }

    private bool CanUse(UnitControl unit, Ability ability)
    {
        UnitManager unitManager = UnitManager.getInstance();
        return unit.party == GameMaster.PLAYER && gameMaster.IsTurn(GameMaster.PLAYER)
            && !unitManager.isLocked() && !unitManager.DeployingUnits() && unit.CanCast(ability);
    }

    /// <summary>
    /// Casts the selected unit's ability at index; a targeted one waits for a target click.
    /// </summary>
    public void Cast(int index)
    {
        UnitManager unitManager = UnitManager.getInstance();
        // A click can land before the next Update rebuilds, so the index is checked against the
        // current list.
        if (!unitManager.isSelectingUnit() || index >= unitManager.getSelectedUnit().abilities.Count)
        {
            return;
        }
        UnitControl unit = unitManager.getSelectedUnit();
        Ability ability = unit.abilities[index];
        if (CanUse(unit, ability))
        {
            MusicMaster.Instance.PlaySet("click", 1f);
            // Any pending targeting, an item's included, is dropped first.
            unitManager.Reset();
            unitManager.CastAbility(unit, ability);
            unitManager.AfterActionProcessing();
        }
    }

    public string GetString(string key)
    {
        UnitManager unitManager = UnitManager.getInstance();
        if (HoveredAbility != null && unitManager.isSelectingUnit())
        {
            UnitControl unit = unitManager.getSelectedUnit();
            // Matching by id still finds the ability after a rebuild. With nothing hovered or
            // selected, the result is empty.
            Ability ability = unit.abilities.Find(x => x.GetID() == HoveredAbility.abilityID);
            if (ability != null)
            {
                return ability.GetString(unit, key);
            }
        }
        return "";
    }
}
