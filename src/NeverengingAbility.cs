/*
 * An ability built on a Skill record. For string lookups, "type" returns the skill's attribute and
 * "amount" returns its Amount as text; any other key returns an empty string.
 */
using UnityEngine;

public class NeverengingAbility : Ability
{

    private Skill skill;

    public NeverengingAbility(Skill skill)
    {
        this.skill = skill;
    }

    protected override string GetAdditionalString(UnitControl unit, string key)
    {
        switch (key)
        {
            case "type":
                return skill.attribute.ToString();
            case "amount":
                return skill.Amount.ToString();
            default:
                return "";
        }
    }
}
