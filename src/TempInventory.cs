/*
 * Item store used when no save exists, starting with four of each of four item ids.
 */
using System.Collections.Generic;

public class TempInventory : Itemable
{
    public TempInventory()
    {
        InitLists();

        AddItem("potion_small", 4);
        AddItem("scroll_attack_1", 4);
        AddItem("scroll_attack_2", 4);
        AddItem("scroll_attack_3", 4);
    }

    protected override void InitSave()
    {
        items = new List<ItemJar>();
    }
}
