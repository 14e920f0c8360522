using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tile of the campaign map. Its state lives in the save as CampainTileData, found by x and y;
/// a click opens the window of its building, or hands the click to the open window.
/// </summary>
public class CampainTile : MonoBehaviour, IPointerClickHandler
{
    public int x;
    public int y;
    /// <summary>
    /// Distance ring from the map centre.
    /// </summary>
    public int ring;
    public bool CanBeFallen;
    public bool ForceFallen;
    public bool CanHover = true;
    /// <summary>
    /// Building a new tile gets at Home, and on the other islands, where only a Camp is owned.
    /// </summary>
    public Building.Type homeBuilding = Building.Type.Nothing;
    public Building.Type islandBuilding = Building.Type.Nothing;

    public CampainTileData tileData;

    public GameObject body;
    public GameObject notOwned;
    public GameObject blocked;
    public SpriteRenderer buildingSprite;
    public Animator animator;

    /// <summary>
    /// Links this tile to its entry in the save, creating the entry with the defaults when the
    /// region has none for it yet (or always, when reset is true).
    /// </summary>
    internal CampainTileData GetTileData(bool reset)
    {
        Save save = SaveManager.Instance.GetSave();
        tileData = save.Tiles.Find(t => t.x == x && t.y == y);
        if (tileData != null && !reset)
        {
            return tileData;
        }
        save.Tiles.Remove(tileData);

        bool home = save.place == Mission.Place.Home;
        Building.Type type = home ? homeBuilding : islandBuilding;
        tileData = new CampainTileData(x, y)
        {
            ID = save.GetNextID(),
            Present = !ForceFallen,
            Owned = home || type == Building.Type.Camp
        };
        if (CampainMaster.Instance.EmptyTiles.Count > 0)
        {
            tileData.tileID = CampainMaster.Instance.EmptyTiles[Random.Range(0, CampainMaster.Instance.EmptyTiles.Count)];
        }
        tileData.SetBuilding(SaveManager.GetBuilding(type));
        save.Tiles.Add(tileData);
        return tileData;
    }

    /// <summary>
    /// Draws the tile from its data and plays the build or rise animation once for the flags set.
    /// </summary>
    public void Refresh(bool force = false)
    {
        GetTileData(false);
        body.SetActive(tileData.Present);
        notOwned.SetActive(!tileData.Owned);
        blocked.SetActive(IsBlocked());
        buildingSprite.sprite = tileData.building.icon;

        if (tileData.NewBuilding)
        {
            tileData.NewBuilding = false;
            animator.SetTrigger("Build");
        }
        if (tileData.Returning)
        {
            tileData.Returning = false;
            CanHover = true;
            animator.SetTrigger("Rise");
        }
    }

    public void RunFallenAnimation()
    {
        CanHover = false;
        animator.SetTrigger("Fall");
    }

    /// <summary>
    /// End of the capture animation.
    /// </summary>
    public void Captured()
    {
        Refresh();
    }

    /// <summary>
    /// The longer of the current and the new block is kept.
    /// </summary>
    public void Block(int turns)
    {
        tileData.block = Mathf.Max(tileData.block, turns);
        Refresh();
    }

    public bool IsBlocked()
    {
        return tileData.block > 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!tileData.Present || !CanHover)
        {
            return;
        }
        CampainMaster master = CampainMaster.Instance;
        if (master.IsActiveWindow())
        {
            master.ClickEvent(this);
            return;
        }
        if (master.IsShowingExit())
        {
            return;
        }

        if (!tileData.Owned)
        {
            master.ShowNotOwnedBuilding(this);
        }
        else if (tileData.building.type == Building.Type.Empty)
        {
            master.ShowBuildMode(this);
        }
        else
        {
            master.ShowBuilding(this);
        }
    }

    void OnMouseEnter()
    {
        if (CanHover && tileData.Present && CampainMaster.Instance.CanShow())
        {
            CampainMaster.Instance.ShowName(tileData.HasString("Name") ? tileData.GetString("Name") : tileData.building.name);
        }
    }

    void OnMouseExit()
    {
        CampainMaster.Instance.HideName();
    }
}
