using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the battle map on the GameMaster object: Config.mapX by Config.mapY tiles, the
/// environment around them, and the two deploy zones; then picks the enemies' places.
/// </summary>
public class MapLoader : MonoBehaviour
{
    /// <summary>
    /// Rows at each end of the map given to a side for deployment.
    /// </summary>
    private const int DEPLOY_ROWS = 2;

    public GameObject tilePrefab;
    public Transform tilesParent;
    /// <summary>
    /// Indexed by the battle's environment code (0 water, 1 grass, 2 dirt, 3 lava, 4 snow, 5 sand);
    /// -1 places none.
    /// </summary>
    public GameObject[] environments;
    public float tileSize = 2f;
    public bool playerInvaide;
    public Dictionary<string, TileControl> mapDict = new Dictionary<string, TileControl>();
    /// <summary>
    /// Free enemy deploy tiles in random order, filled by PlaceEnemies.
    /// </summary>
    internal List<TileControl> enemyPlaces = new List<TileControl>();

    /// <summary>
    /// The player deploys on the low rows and the enemy on the high ones; an invading player
    /// comes from the other side.
    /// </summary>
    public void Generate(Battle battle, TileToGenerate[] tiles, int envTile)
    {
        GameMaster gameMaster = GetComponent<GameMaster>();
        mapDict.Clear();
        for (int x = 0; x < Config.mapX; x++)
        {
            for (int y = 0; y < Config.mapY; y++)
            {
                GameObject tileObject = Instantiate(tilePrefab, tilesParent);
                tileObject.SetActive(true);
                tileObject.name = "Tile_" + x + "_" + y;
                tileObject.transform.position = new Vector3(x * tileSize, 0, y * tileSize);
                TileControl tile = tileObject.GetComponent<TileControl>();
                tile.x = x;
                tile.y = y;
                tile.gameMaster = gameMaster;
                tile.sprite.sprite = tiles[Random.Range(0, tiles.Length)].GetSprite();
                tile.propagate = new UnitManager.Propagate();
                tile.selectedUnitPropagate = new UnitManager.Propagate();
                tile.ping = new UnitManager.Propagate();
                bool low = y < DEPLOY_ROWS;
                bool high = y >= Config.mapY - DEPLOY_ROWS;
                if (low || high)
                {
                    tile.deployField = low != playerInvaide ? TileControl.DeployFieldType.Player : TileControl.DeployFieldType.Enemy;
                }
                mapDict.Add(x + "," + y, tile);
            }
        }
        if (envTile >= 0 && envTile < environments.Length)
        {
            Instantiate(environments[envTile], tilesParent).SetActive(true);
        }
    }

    public void PlaceEnemies()
    {
        enemyPlaces.Clear();
        foreach (TileControl tile in mapDict.Values)
        {
            if (tile.deployField == TileControl.DeployFieldType.Enemy && tile.unit == null && !tile.IsBlocked())
            {
                enemyPlaces.Insert(Random.Range(0, enemyPlaces.Count + 1), tile);
            }
        }
    }
}
