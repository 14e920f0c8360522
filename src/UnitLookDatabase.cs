using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites for each look part, named as the UnitLook fields; a look index picks one.
/// </summary>
public class UnitLookDatabase : MonoBehaviour
{
    [Serializable]
    public class Part
    {
        public string type;
        public List<Sprite> sprites;
    }

    public List<Part> parts;

    /// <summary>
    /// Index -1 (none), an index out of range or an unknown part gives null.
    /// </summary>
    public Sprite GetSprite(string type, int index)
    {
        Part part = parts.Find(x => x.type == type);
        if (part == null || index < 0 || index >= part.sprites.Count)
        {
            return null;
        }
        return part.sprites[index];
    }
}
