/*
 * Fills one building card with its name, description, cost and icon, and passes its build button
 * on to the build window.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingControl : MonoBehaviour
{

    BuildWindow buildingWindow;

    Building building;

    public Text bName;
    public Text description;
    public CampainMoneyText cost;
    public Image image;
    public Button build;
    public GameObject content;
    public GameObject blocked;

    internal void Init(Building building, BuildWindow buildingWindow, bool active)
    {
        this.buildingWindow = buildingWindow;
        this.building = building;
        bName.text = building.name;
        description.text = building.description;
        cost.amount = building.GetCost();
        image.sprite = building.icon;
        build.interactable = active;

        // Inactive cards are dimmed to 0.3 alpha and covered by the blocked overlay.
        if (active)
        {
            content.GetComponent<CanvasGroup>().alpha = 1f;
            blocked.SetActive(false);
        }
        else
        {
            content.GetComponent<CanvasGroup>().alpha = 0.3f;
            blocked.SetActive(true);
        }

        // This final value replaces the one set from active: the button works only when the save
        // holds enough money and allows this building.
        build.interactable = SaveManager.Instance.HasMoney(building.cost) && SaveManager.Instance.CanBuild(building.id);
    }

    public void Build()
    {
        buildingWindow.Build(building);
    }
}
