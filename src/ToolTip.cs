/*
 * Shows a tooltip prefab on the canvas named "Canvas" when the mouse enters the object. The first
 * enter only creates the tooltip; text and position are set from the next enter onward. Exit does
 * nothing, so the tooltip stays where it was last placed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToolTip : MonoBehaviour
{
    public string text;
    GameObject tooltipObject;
    public GameObject tooltipPrefab;
    Text tooltipPrefabText;
    GameObject canvas;

    // Start is called before the first frame update
    void Start()
    {
        canvas = GameObject.Find("Canvas");
    }

    public void OnMouseEnter()
    {
        if(tooltipObject == null)
        {
            CreateObject();
            return;
        }
        tooltipPrefabText.text = text;
        Vector2 localPoint;
        // Converts the mouse position to canvas-local coordinates and then back to world space, so
        // the tooltip lands on the canvas under the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, Camera.main, out localPoint);
        tooltipObject.transform.position = canvas.transform.TransformPoint(localPoint);
    }

    public void CreateObject()
    {
        tooltipObject = GameObject.Instantiate(tooltipPrefab, canvas.transform);
        tooltipPrefabText = tooltipObject.transform.GetChild(0).GetComponent<Text>();
    }

    public void OnMouseExit()
    {
    }
}
