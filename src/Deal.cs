/*
 * Serializable data classes: key-value pairs with a string key and a string, int or float value,
 * and a Deal bundling a Reword, a Cost kind, targets, amount, description and TTL.
 */
using System;

[Serializable]
public class DictStringItem
{
    public string key;
    public string value;

    /// <summary>
    /// Copies both arguments into the public fields as given, with no check for null or duplicate
    /// keys.
    /// </summary>
    public DictStringItem (string key, string value)
    {
        this.key = key;
        this.value = value;
    }

}

[Serializable]
public class DictIntItem
{
    public string key;
    public int value;

    public DictIntItem (string key, int value)
    {
        this.key = key;
        this.value = value;
    }

}

[Serializable]
public class DictFloatItem
{
    public string key;
    public float value;

    public DictFloatItem (string key, float value)
    {
        this.key = key;
        this.value = value;
    }
}

[Serializable]
public class Deal
{
    public enum Cost
    {
        Gold,
        Unit,
        Item
    }

    public Reword reword;
    public Cost cost;
    public int targetInt;
    public string targetString;
    public int amount;
    public string description;
    public int TTL;
}
