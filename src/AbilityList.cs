/*
 * Shows one skill as a row in an upgrade list. SetSkill fills the texts and hides both info
 * badges. Refresh, given the selected unit and whether the window is blocked, sets colors, badge
 * and button state. It first picks one of four cases from two tests, points and ownership, and
 * then the unavailable flag and the window block can only dim the row further. Add hands the skill
 * to the owning window.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityList : SkillParser
{
    public Text abilityName;
    public Skill skill;
    public Button AddButton;
    public GameObject UnavaliableInfo;
    public GameObject AddedInfo;
    public GameObject skillObject;
    public Text points;
    public UpgradeWindow window;
    /// <summary>
    /// Cleared by NotDiscovered and never set back to true in this class, so once a row is marked
    /// undiscovered every later Refresh dims it.
    /// </summary>
    internal bool Avaliable = true;

    public void Add()
    {
        window.Add(skill);
    }

    public void SetSkill(Skill skill)
    {
        this.skill = skill;
        InitSkillTooltip(skill);
        this.abilityName.text = skill.name;
        this.UnavaliableInfo.SetActive(false);
        this.AddedInfo.SetActive(false);
        this.points.text = skill.pointsRequired.ToString();
    }

    public void NotDiscovered()
    {
        this.UnavaliableInfo.SetActive(true);
        Avaliable = false;
    }

    internal void Unavaliable()
    {
    }

    public void NoInteraction()
    {
        this.abilityName.color = Color.gray;
        this.skillObject.GetComponent<CanvasGroup>().alpha = 0.5f;
        this.AddButton.interactable = false;
    }

    public void Interaction()
    {
        this.abilityName.color = Color.white;
        this.skillObject.GetComponent<CanvasGroup>().alpha = 1f;
        this.AddButton.interactable = true;
    }

    internal void Added()
    {
        this.AddedInfo.SetActive(true);
        this.AddButton.gameObject.SetActive(false);
        this.abilityName.color = Color.white;
        this.AddButton.interactable = true;
    }

    internal void ToAdd()
    {
        this.AddedInfo.SetActive(false);
        this.AddButton.gameObject.SetActive(true);
    }

    internal void NoHavaPoints()
    {
        points.color = Color.red;
    }

    internal void HavePoints()
    {
        points.color = Color.green;
    }

    internal void Refresh(Unit selected, bool windowBlocked)
    {
        // The test is greater-or-equal, so a unit with 3 points can take a skill that needs 3.
        bool havePoints = selected.UnitPrefab.skillPoints >= skill.pointsRequired;
        bool haveAbility = IfUnitHasAbility(skill, selected);

        if(!haveAbility && !havePoints)
        {
            NoInteraction();
            NoHavaPoints();
            ToAdd();
        }

        if(!haveAbility && havePoints)
        {
            HavePoints();
            ToAdd();
            Interaction();
        }

        // Added sets the button interactable and the name white, so NoInteraction has to come
        // after it to leave owned skills grey and locked.
        if (haveAbility && !havePoints)
        {
            NoHavaPoints();
            Added();
            NoInteraction();
        }

        if (haveAbility && havePoints)
        {
            HavePoints();
            Added();
            NoInteraction();
        }

        // These checks come last so they override whatever the four ownership branches enabled.
        if (!Avaliable)
        {
            NoInteraction();
        }

        if (windowBlocked)
        {
            NoInteraction();
        }
    }

    private bool IfUnitHasAbility(Skill skill, Unit selected)
    {
        // Neverending skills count as owned once the unit's stat reaches a fixed cap, for example
        // an Attack skill on a unit with 30 hits; other attributes fall through to the id search
        // below.
        if (skill.Neverending)
        {
            switch (skill.attribute)
            {
                case Unit.Attribute.Attack:
                    return selected.UnitPrefab.hits >= 30;
                case Unit.Attribute.Health:
                    return selected.UnitPrefab.health >= 50;
                case Unit.Attribute.Defense:
                    return selected.UnitPrefab.defense >= 100;
                case Unit.Attribute.Points:
                    return selected.UnitPrefab.points >= 20;
                case Unit.Attribute.Attacks:
                    return selected.UnitPrefab.attacks >= 3;
                case Unit.Attribute.Range:
                    return selected.UnitPrefab.range >= 15;
            }
        }
        // Otherwise ownership means the skill id appears in the unit's ability list; an empty list
        // gives false.
        foreach(string ability in selected.UnitPrefab.abilities)
        {
            if(skill.id == ability)
            {
                return true;
            }
        }
        return false;
    }
}
