using UnityEngine;

/// <summary>
/// A campaign window registered by UniqueName under CampainMaster's window holders.
/// </summary>
public class CampainWindow : MonoParser
{
    public string UniqueName;
    /// <summary>
    /// Windows that take clicks on the unit list slide it in when they open.
    /// </summary>
    public bool showUnitList;

    public virtual void InitWindow()
    {
        if (showUnitList)
        {
            CampainMaster.Instance.ShowUnitList();
        }
    }

    public virtual void ClickEvent(CampainTile campainTile)
    {
    }

    public virtual void ClickEvent(CampainUnit campainUnit)
    {
    }

    public void CloseWindow()
    {
        CampainMaster.Instance.HideWindows();
    }
}
