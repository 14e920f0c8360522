/// <summary>
/// Tooltip for a skill. Selected-unit keys are read from CampainMaster, the skill's own keys
/// ({_heal}, {_damage}, ...) from the ability the skill names, as the battle tooltip does.
/// </summary>
public class SkillParser : TooltipParser, ParserInterface
{
    private Ability ability;

    protected void InitSkillTooltip(Skill skill)
    {
        tooltip = "#yellow=" + skill.name + "#\n" + skill.description;
        icon = skill.icon;
        ability = new Factory(null).GetAbility(skill.id);
        data = this;
    }

    public string GetString(string key)
    {
        return key.StartsWith("selectedUnit.") ? CampainMaster.Instance.GetString(key) : ability.GetString(null, key);
    }
}
