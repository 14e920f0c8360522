/// <summary>
/// Tooltip for a skill. Its keys are read from CampainMaster, which answers for the selected unit.
/// </summary>
public class SkillParser : TooltipParser
{
    protected void InitSkillTooltip(Skill skill)
    {
        tooltip = "#yellow=" + skill.name + "#\n" + skill.description;
        icon = skill.icon;
        data = CampainMaster.Instance;
    }
}
