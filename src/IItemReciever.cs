/// <summary>
/// The same item callbacks as the inventory receiver, but given only the item control.
/// </summary>
public interface IItemReciever
{
    bool IsActive(ItemControl itemControl);
    void OnInventoryClick(ItemControl itemControl);
    void OnInventoryHoverIn(ItemControl itemControl);
    void OnInventoryHoverOut(ItemControl itemControl);
}
