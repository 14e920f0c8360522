/*
 * Serializable wrapper around one sprite, which GetSprite returns unchanged.
 */
using UnityEngine;

[System.Serializable]
public class TileToGenerate
{
    public Sprite Sprite;

    public TileToGenerate(Sprite sprite)
    {
        Sprite = sprite;
    }

    internal Sprite GetSprite()
    {
        return Sprite;
    }
}
