/*
 * Forwards clicks and mouse hover on a unit's collider to the UnitControl on its parent, and
 * registers and clears the hovered unit with UnitManager.
 */
using UnityEngine;

public class UnitClick : HitBehavior 
{
    public override void Click()
    {
        transform.parent.GetComponent<UnitControl>().Click();

    }

    private void OnMouseEnter()
    {
        UnitManager.getInstance().RegisterHoverUnit(transform.parent.GetComponent<UnitControl>());
    }

    private void OnMouseExit()
    {
        UnitManager.getInstance().UnregisterHoverUnit();
    }
}
