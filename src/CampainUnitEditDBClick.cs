/*
 * The second press of a double click starts editing the unit; any other press goes on as a normal
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CampainUnitEditDbClick : MonoBehaviour, IPointerDownHandler
{
    public CampainUnit CampainUnit;

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.clickCount == 2)
        {
            CampainUnit.StartEdit();
        } else
        {
            CampainUnit.OnPointerClick(eventData);
        }
    }
}
