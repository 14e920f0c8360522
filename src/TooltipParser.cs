/*
 * Shows a shared, named Tooltip widget when a UI pointer or a collider mouse enters, and closes it
 * on exit. The text is the tooltip template run through Parse and then coloured. Start switches
 * the component off if the widget cannot be found, and uses the game master as data when none is
 * set. A null parse result, or an Active checker that refuses, suppresses the tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Unitycoding.UIWidgets;

public class TooltipParser : MonoParser, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private string instanceName = "Tooltip";
    [SerializeField] private bool showBackground = true;
    [SerializeField] private float width = 300.0f;
    [SerializeField] private Color color = Color.white;
    [TextArea]
    public string tooltip;
    public Sprite icon;
    /// <summary>
    /// Optional gate; when it is null the tooltip is always allowed.
    /// </summary>
    public IPopupChecker Active;

    private Tooltip instance;

    private void Start()
    {
        instance = UIUtility.Find<Tooltip>(instanceName);
        if(enabled && instance == null)
        {
            enabled = false;
        }
        if(data == null)
        {
            data = GameMaster.getInstance();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.BeforeShow();
        string ret = this.Parse(this.tooltip);
        if (ret == null)
        {
            return;
        }
        if(this.Active != null && !this.Active.CanShow())
        {
            return;
        }
        instance.Show(UIUtility.ColorString(ret, this.color), icon, width, showBackground);
    }

    /// <summary>
    /// Hook for subclasses; it runs only on the UI pointer path, before parsing.
    /// </summary>
    protected virtual void BeforeShow()
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        instance.Close();
    }

    void OnMouseEnter()
    {
        string ret = this.Parse(this.tooltip);
        if (ret == null)
        {
            return;
        }
        if (this.Active != null && !this.Active.CanShow())
        {
            return;
        }
        instance.Show(UIUtility.ColorString(ret, this.color), icon, width, showBackground);
    }

    void OnMouseExit()
    {
        instance.Close();
    }
}
