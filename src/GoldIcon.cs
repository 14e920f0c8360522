/*
 * A serializable pairing of a sprite with an integer maxAmount, editable as Unity data.
 */
using System;
using UnityEngine;

[Serializable]
public struct GoldIcon
{
    public int maxAmount;
    public Sprite sprite;
}
