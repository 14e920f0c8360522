/// <summary>
/// Callback contract for inventory item events: an activity check plus click and hover in and out
/// handlers, each given both the inventory and the item control.
/// </summary>
public interface IInventoryReciever
{
    bool IsActive(Inventory inventory, ItemControl itemControl);
    void OnInventoryClick(Inventory inventory, ItemControl itemControl);
    void OnInventoryHoverIn(Inventory inventory, ItemControl itemControl);
    void OnInventoryHoverOut(Inventory inventory, ItemControl itemControl);
}
