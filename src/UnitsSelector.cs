using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list of units to choose from, one CampainUnitSelector entry each (named unit_0, unit_1, ...).
/// The first is selected on Init; each selection is reported to unitSelectorCaller.
/// </summary>
public class UnitsSelector : MonoBehaviour
{
    public IUnitSelectorCaller unitSelectorCaller;
    public GameObject entryPrefab;
    public Transform entriesParent;

    private List<Unit> units = new List<Unit>();
    private Unit selected;

    public void Init(List<Unit> units)
    {
        this.units = units;
        Inventory.Clear(entriesParent, entryPrefab);
        for (int i = 0; i < units.Count; i++)
        {
            GameObject entry = Instantiate(entryPrefab, entriesParent);
            entry.name = "unit_" + i;
            entry.SetActive(true);
            entry.GetComponent<CampainUnitSelector>().SetUnit(units[i]);
            int index = i;
            entry.GetComponent<Button>().onClick.AddListener(() => Select(index));
        }

        selected = null;
        if (units.Count > 0)
        {
            Select(0);
        }
    }

    /// <summary>
    /// The selection is stored before the caller's Refresh, which reads it back.
    /// </summary>
    public void Select(int index)
    {
        selected = units[index];
        unitSelectorCaller.Refresh(selected);
    }

    public Unit GetSelected()
    {
        return selected;
    }
}
