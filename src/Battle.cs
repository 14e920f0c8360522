/*
 * Holds the setup for one battle: both parties, whether the player invades, the scene to return
 * to, tile ids, an environment id, and display settings for background color and clouds. The
 * constructor fills in defaults, and SetBackgroundColor can replace the color later.
 */
using System.Collections.Generic;
using UnityEngine;

public class Battle
{
    public readonly int EnvTile;
    public Party PlayerParty;
    public Party EnemyParty;
    public bool PlayerInvaiding;
    public string ReturnScene;
    public int[] Tiles;
    public Color backgroundColor;
    
    public bool clouds;
    
    public Mission Mission;
    public string tilesName;
    /// <summary>
    /// Each unit's state as GameMaster.Build first found it; every build of the battle starts the
    /// units from a copy of it.
    /// </summary>
    public Dictionary<Unit, UnitState> StartStates;

    public Battle(Party playerParty, Party enemyParty, bool playerInvaiding = false, string returnScene = null, int[] tiles = null, bool clouds=true, int EnvTile = 0)
    {
        PlayerParty = playerParty;
        EnemyParty = enemyParty;
        PlayerInvaiding = playerInvaiding;
        ReturnScene = returnScene;
        // A null tile list falls back to ids 0 through 8.
        if (tiles == null)
        {
            tiles = new int[] {0,1,2,3,4,5,6,7,8};
        }
        Tiles = tiles;
        backgroundColor = new Color(0.6f, 0.8392157f, 1);
        this.clouds = clouds;
        this.EnvTile = EnvTile;
    }
    public void SetBackgroundColor(Color backgroundColor)
    {
        this.backgroundColor = backgroundColor;
    }
}
