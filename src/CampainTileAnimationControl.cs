/*
 * Passes two calls on to its tile: one marks it captured, the other lets it react to hover.
 */
using UnityEngine;

public class CampainTileAnimationControl : MonoBehaviour
{
    public CampainTile CampainTile;

    public void Disable()
    {
        CampainTile.Captured();
    }

    public void CanHover()
    {
        CampainTile.CanHover = true;
    }
}
