/*
 * A decorative obstacle on a tile. It chooses its sprite either at random or by matching a numeric
 * mask, and it can spawn an item under itself. Each frame it turns dark grey while the game master
 * reports Tab held, and a lighter grey otherwise.
 */
using System;
using UnityEngine;

public class TileObstacle : MonoBehaviour
{
    public SpriteRenderer Sprite;
    public SpriteRenderer SpriteItem;
    public bool RandomSelect;
    public GameObject itemParent;

    public Sprite defaultSprite;
    public SpriteIdentificator[] Sprites;
    public string tilesName;

    private void Update()
    {
        if (GameMaster.getInstance() != null)
        {
            if (GameMaster.getInstance().IsHoldingTab())
            {
                this.Sprite.color = new Color(0.2f, 0.2f, 0.2f);
            }
            else
            {
                this.GrayOut();
            }
        }
    }

    [System.Serializable]
    public struct SpriteIdentificator
    {
        public string name;
        public Sprite sprite;
    }

    /// <summary>
    /// With RandomSelect on, the mask is ignored. Otherwise it returns the first entry whose name
    /// parses to the mask; names that do not parse are skipped, and defaultSprite is the fallback.
    /// </summary>
    public Sprite getSpriteByMask(int mask)
    {
        if (this.RandomSelect)
        {
            return this.Sprites[UnityEngine.Random.Range(0, this.Sprites.Length)].sprite;
        }
        foreach (var sprite in this.Sprites)
        {
            try
            {
                if (Int32.Parse(sprite.name) == mask)
                {
                    return sprite.sprite;
                }
            }
            catch (Exception) { }
        }
        return this.defaultSprite;
    }

    internal void SetSprite(Sprite sprite)
    {
        this.Sprite.sprite = sprite;
    }

    internal void GrayOut()
    {
        // Saturation 0 and value 0.8 give an RGB grey of 0.8.
        this.Sprite.color = Color.HSVToRGB(1, 0, 0.8f);
    }

    internal void setObject(GameObject gameObject)
    {
        GameObject.Instantiate(gameObject, this.itemParent.transform);
    }
}
