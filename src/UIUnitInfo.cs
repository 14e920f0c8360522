/*
 * Side-panel entry for one player unit. RegisterUnitControl links it to the unit, shows the unit's
 * render texture and chooses an icon for its type. Each frame the health and points bars are
 * scaled to the unit's current share, and both selection images are tinted while this unit is the
 * manager's selected one. A click plays the panel animation and selects the unit. Nothing is drawn
 * or updated until a unit is registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUnitInfo : MonoBehaviour
{
    public RawImage render;
    private UnitControl unitControl;
    public GameObject health;
    public GameObject points;
    public Image selectingSprite;
    public Image selectingSprite2;
    public Color32 selectingColor;
    public Image icon;
    private Animation animation;

    // Start is called before the first frame update
    void Start()
    {
        animation = GetComponent<Animation>();
    }

    internal void RegisterUnitControl(UnitControl unitControl)
    {
        this.render.texture = unitControl.Render;
        this.unitControl = unitControl;
        // Uses the first deploy icon that matches the unit's type, and the database default icon
        // if none does.
        var iconDeploy = Database.Instance.deployIcons.Find(x => x.unitType == unitControl.getUnit().type);
        if(iconDeploy != null)
        {
            this.icon.sprite = iconDeploy.icon;
        }
        else
        {
            this.icon.sprite = Database.Instance.deployIconDefault;
        }
    }

    public void Click()
    {
        if(unitControl != null)
        {
            animation.Play();
            unitControl.Select();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (unitControl != null)
        {
            health.transform.localScale = new Vector3(unitControl.Health / unitControl.MaxHealth, 1, 1);
            // The bar width is the share of points left: 1 of 2 points gives a scale of 0.5.
            points.transform.localScale = new Vector3((float)unitControl.Points / unitControl.MaxPoints, 1, 1);
            
            if (UnitManager.getInstance().isSelectingUnit() && UnitManager.getInstance().getSelectedUnit() == unitControl)
            {
                this.Hightlight(true);
            }
            else
            {
                this.Hightlight(false);
            }
        }
    }

    private void Hightlight(bool isSelecting)
    {
        if (isSelecting)
        {
            selectingSprite.color = selectingColor;
            selectingSprite2.color = selectingColor;
        }
        else
        {
            selectingSprite.color = Color.white;
            selectingSprite2.color = Color.white;
        }
    }
}
