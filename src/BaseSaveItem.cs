using System;
using System.Collections.Generic;

/// <summary>
/// Base of saved objects, with a key/value store kept as lists because Unity cannot serialise a
/// Dictionary. Missing keys read as 0 or null.
/// </summary>
[Serializable]
public class BaseSaveItem
{
    public List<DictStringItem> strings;
    public List<DictIntItem> ints;

    /// <summary>
    /// Creates the store lists that are still missing, then runs the subclass's InitSave.
    /// </summary>
    protected void InitLists()
    {
        if (strings == null)
        {
            strings = new List<DictStringItem>();
        }
        if (ints == null)
        {
            ints = new List<DictIntItem>();
        }
        InitSave();
    }

    protected virtual void InitSave()
    {
    }

    public string GetString(string key)
    {
        DictStringItem item = strings == null ? null : strings.Find(x => x.key == key);
        return item == null ? null : item.value;
    }

    public bool HasString(string key)
    {
        return strings != null && strings.Exists(x => x.key == key);
    }

    public int GetInt(string key)
    {
        DictIntItem item = ints == null ? null : ints.Find(x => x.key == key);
        return item == null ? 0 : item.value;
    }

    public bool HasInt(string key)
    {
        return ints != null && ints.Exists(x => x.key == key);
    }

    public void Set(string key, int value)
    {
        if (ints == null)
        {
            ints = new List<DictIntItem>();
        }
        DictIntItem item = ints.Find(x => x.key == key);
        if (item == null)
        {
            ints.Add(new DictIntItem(key, value));
        }
        else
        {
            item.value = value;
        }
    }

    public void Set(string key, string value)
    {
        if (strings == null)
        {
            strings = new List<DictStringItem>();
        }
        DictStringItem item = strings.Find(x => x.key == key);
        if (item == null)
        {
            strings.Add(new DictStringItem(key, value));
        }
        else
        {
            item.value = value;
        }
    }
}
