/*
 * Before it shows, the tooltip registers itself as the hovered ability with its AbilityUI, if one
 * is set.
 */
using UnityEngine;
using Unitycoding.UIWidgets;

public class AbilityTooltip : TooltipParser
{
    public string abilityID;
    public AbilityUI AbilityUI;

    protected override void BeforeShow()
    {
        if (AbilityUI != null)
        {
            AbilityUI.RegisterHoveredAbility(this);
        }
    }
}
