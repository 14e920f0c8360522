using UnityEngine;

/// <summary>
/// Permanent debug effect that only logs the turn hooks of its unit.
/// </summary>
public class TestEffect : Effect
{
    protected override int BaseCooldown()
    {
        return -1;
    }

    protected override void OnStartTurnAction(UnitControl unit)
    {
        Debug.Log(GetName() + ": start turn of " + unit.name);
    }

    protected override void OnEndTurnAction(UnitControl unit)
    {
        Debug.Log(GetName() + ": end turn of " + unit.name);
    }
}
