/*
 * Opens the missions window by name for the camera's button, and passes canvas setup on to that
 * window.
 */
using Unitycoding.UIWidgets;
using UnityEngine;

public class CampainCameraMaster : MonoBehaviour
{
    public MissionsWindow MissionsWindow;

    public void ShowMissions()
    {
        CampainMaster.Instance.ShowWindow("MissionsWindow");
    }

    public void InitCanvas()
    {
        MissionsWindow.InitCanvas();
    }
}
