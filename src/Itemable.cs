/*
 * Keeps a list of ItemJar stacks for a saved object, merging each addition into the entry that
 * equals the new jar and appending one otherwise. SubItem lowers that entry's amount, drops it
 * once it reaches zero or below, and throws when no entry matches.
 */
using System;
using System.Collections.Generic;

public abstract class Itemable : BaseSaveItem
{
    public List<ItemJar> items;

    /// <summary>
    /// The overloads taking an Item or an ItemJar forward here by id.
    /// </summary>
    public void AddItem(string itemId, int amount = 1)
    {
        ItemJar itemSave = new ItemJar(itemId, amount);
        if (items.Contains(itemSave))
        {
            items.Find(x => x.Equals(itemSave)).amount += amount;
        }
        else
            items.Add(itemSave);
    }

    public void AddItem(Item item, int amount = 1)
    {
        AddItem(item.id, amount);
    }

    public void AddItem(ItemJar item)
    {
        AddItem(item.id, item.amount);
    }

    public void SubItem(string itemId, int amount = 1)
    {
        ItemJar itemSave = new ItemJar(itemId, amount);
        if (items.Contains(itemSave))
        {
            ItemJar stack = items.Find(x => x.Equals(itemSave));
            stack.amount -= amount;
            if (stack.amount <= 0)
            {
                items.Remove(stack);
            }
        }
        else
            throw new Exception(itemId + " is not in items!");
    }

    public void SubItem(Item item, int amount = 1)
    {
        SubItem(item.id, amount);
    }
}
