using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a list of item jars, one ItemControl each, and reports their clicks and hovers to the
/// reciever together with this inventory. With no reciever it only displays.
/// </summary>
public class Inventory : MonoBehaviour, IItemReciever
{
    public IInventoryReciever reciever;
    public string id;
    public GameObject itemPrefab;
    public Transform itemsParent;

    /// <summary>
    /// Works while the inventory is inactive; the controls are named by item id.
    /// </summary>
    public void SetItems(List<ItemJar> items)
    {
        Clear(itemsParent, itemPrefab);
        foreach (ItemJar jar in items)
        {
            GameObject obj = Instantiate(itemPrefab, itemsParent);
            obj.name = jar.id;
            obj.SetActive(true);
            obj.GetComponent<ItemControl>().Init(jar, this);
        }
    }

    /// <summary>
    /// Removes the children of parent except the prefab kept there.
    /// </summary>
    internal static void Clear(Transform parent, GameObject prefab)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject old = parent.GetChild(i).gameObject;
            if (old != prefab)
            {
                // Hidden at once, since Destroy only happens at the end of the frame.
                old.SetActive(false);
                Destroy(old);
            }
        }
    }

    public bool IsActive(ItemControl itemControl)
    {
        return reciever == null || reciever.IsActive(this, itemControl);
    }

    public void OnInventoryClick(ItemControl itemControl)
    {
        if (reciever != null)
        {
            reciever.OnInventoryClick(this, itemControl);
        }
    }

    public void OnInventoryHoverIn(ItemControl itemControl)
    {
        if (reciever != null)
        {
            reciever.OnInventoryHoverIn(this, itemControl);
        }
    }

    public void OnInventoryHoverOut(ItemControl itemControl)
    {
        if (reciever != null)
        {
            reciever.OnInventoryHoverOut(this, itemControl);
        }
    }
}
