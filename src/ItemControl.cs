using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One item of an Inventory: icon, amount and tooltip; dimmed when the reciever marks it inactive.
/// Clicks and hovers go to the reciever.
/// </summary>
public class ItemControl : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public Text amount;
    public CanvasGroup canvasGroup;
    public TooltipParser tooltip;

    public Item ItemFromDB;
    private IItemReciever reciever;

    public void Init(ItemJar jar, IItemReciever reciever)
    {
        this.reciever = reciever;
        ItemFromDB = Database.Instance.items.Find(x => x.id == jar.id);
        icon.sprite = ItemFromDB.icon;
        amount.text = jar.amount.ToString();
        tooltip.tooltip = "#yellow=" + ItemFromDB.name + "#\n" + ItemFromDB.description + "\nPrice: #yellow=" + ItemFromDB.price + " gold#";
        tooltip.icon = ItemFromDB.icon;
        canvasGroup.alpha = reciever.IsActive(this) ? 1f : 0.4f;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        reciever.OnInventoryClick(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        reciever.OnInventoryHoverIn(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        reciever.OnInventoryHoverOut(this);
    }
}
