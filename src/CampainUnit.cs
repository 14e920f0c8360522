using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An entry of the campaign unit list: name, health and a rendered portrait of the unit. Clicks
/// come through CampainUnitEditDbClick; a double click opens the unit window.
/// </summary>
public class CampainUnit : MonoBehaviour
{
    public const string UNIT_WINDOW = "UnitWindow";

    public Unit unit;
    public Text unitName;
    public Text health;
    public Image healthFill;
    public GameObject selected;
    public UnitLookAssigner unitLook;
    public Camera renderCamera;
    public RawImage render;
    public RenderTexture renderTexture;

    public Unit GetUnit()
    {
        return unit;
    }

    /// <summary>
    /// Also activates a fresh copy of an inactive template, so GameObject.Find sees it.
    /// </summary>
    public void Refresh()
    {
        gameObject.SetActive(true);
        unitName.text = unit.UnitPrefab.name;
        health.text = Mathf.Floor(unit.UnitState.health) + " / " + Mathf.Floor(unit.UnitPrefab.health);
        healthFill.fillAmount = unit.UnitState.health / unit.UnitPrefab.health;
        unitLook.AssignLook(unit.UnitPrefab.unitLook, CampainMaster.Instance.UnitLookDatabase);
        // Each unit renders to its own texture, which the attack window also shows.
        if (renderTexture == null)
        {
            renderTexture = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
            renderTexture.name = gameObject.name;
            renderTexture.Create();
            renderCamera.targetTexture = renderTexture;
            render.texture = renderTexture;
        }
    }

    public void Select()
    {
        selected.SetActive(true);
    }

    public void Deselect()
    {
        selected.SetActive(false);
    }

    /// <summary>
    /// The open window, if any, gets the click.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        CampainMaster.Instance.ClickEvent(this);
    }

    public void StartEdit()
    {
        CampainMaster.Instance.ShowUnitWindow(this, UNIT_WINDOW);
    }
}
