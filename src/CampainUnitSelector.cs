/*
 * Shows a unit's look in the UI. On start a camera is pointed at a new render texture that a
 * RawImage displays, and SetUnit stores the unit and applies its look from the campaign database.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampainUnitSelector : MonoBehaviour
{
    public RawImage render;
    public UnitLookAssigner unitLook;

    public RenderTexture renderTexture;

    public Camera camera;

    public Unit unit;

    // Start is called before the first frame update
    void Start()
    {
        RegisterRender();
    }

    public void Refresh()
    {
        unitLook.AssignLook(unit.UnitPrefab.unitLook, CampainMaster.Instance.UnitLookDatabase);
    }

    public void SetUnit(Unit unit)
    {
        this.unit = unit;
        this.Refresh();
    }

    public void RegisterRender()
    {
        RenderTexture rt = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
        rt.name = "RT_A";
        rt.Create();
        camera.targetTexture = rt;
        render.texture = rt;
        renderTexture = rt;
    }
}
