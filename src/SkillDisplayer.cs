using UnityEngine.UI;

/// <summary>
/// A skill icon with its tooltip, as listed by the recruit window.
/// </summary>
public class SkillDisplayer : SkillParser
{
    public Image image;

    public void SetSkill(Skill skill)
    {
        gameObject.name = skill.id;
        gameObject.SetActive(true);
        image.sprite = skill.icon;
        InitSkillTooltip(skill);
    }
}
