/*
 * Pairs an item id with an amount; equality and hashing use only the id, so jars with equal ids
 * but different amounts count as equal.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemJar
{
    public string id = null;
    public int amount = 1;

    public ItemJar(string id, int amount = 1)
    {
        this.id = id;
        this.amount = amount;
    }

    public override bool Equals(object obj)
    {
        return obj is ItemJar jar &&
               id == jar.id;
    }

    public override int GetHashCode()
    {
        return 1877310944 + EqualityComparer<string>.Default.GetHashCode(id);
    }
}
