/*
 * A tooltip that, just before showing, registers itself as the hovered effect with its EffectUI
 * when one is assigned.
 */
using UnityEngine.UI;
using UnityEngine;

public class EffectTooltip : TooltipParser 
{
    public string effectName;

    public EffectUI EffectUI;
    protected override void BeforeShow()
    {
        if (EffectUI != null)
        {
            EffectUI.RegisterHoveredEffect(this);
        }
    }
}
