/*
 * Runs a developer console. Toggle shows or hides it and focuses the input, Command runs the typed
 * text through a switch of cheat commands, and Print adds one text row for each output line and
 * scrolls down. Commands change the save through SaveManager, but touch battle or campaign state
 * only when GameMaster or CampainMaster exists, so many do nothing in the wrong scene. After any
 * submit the campaign gets a SafePostTurn call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Console : MonoBehaviour
{
    public GameObject CommandText;
    public ScrollRect scrollView;
    public GameObject Content;
    public InputField input;

    public void Toggle()
    {
        // The new state is read back right after the toggle, so the input is cleared and focused
        // only when opening.
        gameObject.SetActive(!gameObject.activeSelf);
        if (gameObject.activeSelf)
        {
            input.text = "";
            input.Select();
            input.ActivateInputField();

        }
    }

    public void Command()
    {
        // Empty input runs nothing but still clears the field, refocuses it and triggers the
        // post-turn call below.
        if (input.text.Length > 0)
        {
            Command(input.text);
        }
        input.text = "";
        input.Select();
        input.ActivateInputField();
        if(CampainMaster.Instance != null)
        {
            CampainMaster.Instance.SafePostTurn();
        }
    }

    private void Command(string command)
    {
        switch (command)
        {
            case "gold":
                SaveManager.Instance.AddMoney(500);
                Print("500 gold plz!");
                break;
            case "win_battle":
                if (GameMaster.getInstance() != null)
                {
                    GameMaster.getInstance().WinNow();
                    Print("You win!");
                }
                break;
            case "lost_battle":
                if (GameMaster.getInstance() != null)
                {
                    GameMaster.getInstance().Surrender();
                    Print("You lost!");
                }
                break;
            case "load_island":
                if(CampainMaster.Instance != null)
                {
                    CampainMaster.Instance.LoadIsland(Mission.Place.Desert);
                }
                break;
            case "turn":
                if(CampainMaster.Instance != null)
                {
                    CampainMaster.Instance.SkipTurn();
                }
                Print("turn!");
                break;
            case "load_home":
                if (CampainMaster.Instance != null)
                {
                    CampainMaster.Instance.LoadIsland(Mission.Place.Home);
                }
                break;
            case "rise":
                // SubBlock(1000) is applied to every saved tile, and then the campaign view is
                // refreshed if one is open.
                foreach (CampainTileData campainTileData in SaveManager.Instance.GetSave().Tiles)
                {
                    campainTileData.SubBlock(1000);
                }
                if (CampainMaster.Instance != null)
                {
                    CampainMaster.Instance.Refresh(false);
                }

                Print("All buildings is rised");

                break;
            case "add_tile":
                // The tile is raised in the save first; its flags are set only when a campaign is
                // open, with a refresh both before and after setting them.
                CampainTileData campainTile = SaveManager.Instance.RiseRandomTile();
                if(CampainMaster.Instance != null)
                {
                    CampainMaster.Instance.Refresh(false);
                    campainTile.Present = true;
                    campainTile.Returning = true;
                    campainTile.NewBuilding = true;
                    CampainMaster.Instance.Refresh(false);
                }

                Print("You got new tile");

                break;
            case "unlock":
                Unlock();
                Print("Everuthing is unlocked!");
                break;
            case "heal":
                Heal();
                Print("Units is in full health!");
                break;
            case "add_skill_points":
                AddSkillPoints();
                Print("100 skill points to all units!");
                break;
            case "player_ai":
                if(GameMaster.getInstance() != null)
                {
                    GameMaster.getInstance().PlayerAI();
                    Print("AI play as you!");
                }
                break;
            case "add_player_faction":
            // apf is a short alias; both names run AddToFaction with its default progress of 100.
            case "apf":
                AddToFaction();
                Print("ok!");
                break;
            case "apf2":
                AddToFaction(99);
                Print("ok!");
                break;
            case "add_enemy_faction":
            case "aef":
                LoseToFaction();
                Print("ok!");
                break;
            case "aef2":
                // aef2 reuses AddToFaction with progress 1, so it never marks the place lost.
                AddToFaction(1);
                Print("ok!");
                break;
            case "ef":
                // Each call flips the next undecided place, so this gives up to seven places to
                // the enemy.
                LoseToFaction();
                LoseToFaction();
                LoseToFaction();
                LoseToFaction();
                LoseToFaction();
                LoseToFaction();
                LoseToFaction();
                Print("ok!");
                break;
            case "load_campain":
                SceneManager.LoadScene("Campain");
                break;
            case "help":
                Print(
                    "gold - add 500 gold" +
                    "\n" +
                    "win_battle - win current battle (not work in campain)" +
                    "\n" +
                    "lost_battle - same as above but you lose" +
                    "\n" +
                    "unlock - unlock everything in campain" +
                    "\n" +
                    "heal - heal all units" +
                    "\n" +
                    "add_skill_points - add 100 skill points to all units" +
                    "\n" +
                    "load_campain - force load campain scene" +
                    "\n" +
                    "rise - unlock all buildngs blocked for this turn" +
                    "\n" +
                    "add_tile - append new tile to your kingdom" +
                    "\n" +
                    "player_ai - run current turn as AI" +
                    "\n" +
                    "add_player_faction - add new island to your faction" +
                    "\n" +
                    "add_enemy_faction - add new island to enemy faction" +
                    "\n" +
                    "apf2 - set random undecided faction to 99%" +
                    "\n" +
                    "aef2 - set random undecided faction to 1%"
                );
                break;
            default:
                Print(command + " is not a command!");
                break;
        }
    }

    /// <summary>
    /// Raises skillPoints on each saved unit's UnitPrefab by 100, the value AbilityList compares
    /// with a skill's cost.
    /// </summary>
    private void AddSkillPoints()
    {
        foreach (Unit unit in SaveManager.Instance.GetSave().units)
        {
            unit.UnitPrefab.skillPoints += 100;
        }
    }

    private void Heal()
    {
        // Saved units get their health restored to the prefab maximum; in a battle the live player
        // units also get their own Health refilled.
        foreach (Unit unit in SaveManager.Instance.GetSave().units)
        {
            unit.UnitState.health = unit.UnitPrefab.health;
        }
        if (GameMaster.getInstance() != null)
        {
            foreach (UnitControl unit in UnitManager.getInstance().FindUnits("player", true))
            {
                unit.Health = unit.MaxHealth;
            }
        }
    }

    private void AddToFaction(int progres = 100)
    {
        // Only the first place in list order that is neither won nor lost is changed; the break
        // stops after it.
        foreach (PlaceProgress placeProgress in SaveManager.Instance.GetSave().placeProgress)
        {
            if (!placeProgress.Win && !placeProgress.Lose)
            {
                placeProgress.progress = progres;
                // With progressFinish 100, the default of 100 wins the place for the player, while
                // 99 leaves it undecided.
                if (placeProgress.progress >= placeProgress.progressFinish)
                {
                    placeProgress.Win = true;
                    placeProgress.faction = Faction.Type.Player;
                }
                break;
            }
        }
    }
    private void LoseToFaction()
    {
        foreach (PlaceProgress placeProgress in SaveManager.Instance.GetSave().placeProgress)
        {
            // The player's capital is skipped, so this never gives it to the enemy.
            if (!placeProgress.Win && !placeProgress.Lose && !placeProgress.PlayerCapital)
            {
                placeProgress.progress = 0;
                placeProgress.Lose = true;
                placeProgress.faction = Faction.Type.Enemy;
                break;
            }
        }
    }

    private void Unlock()
    {
        // Grants every permission listed in the Database singleton to the current save.
        foreach (Permission permission in Database.Instance.Permissions)
        {
            SaveManager.Instance.AddPermission(permission);
        }

    }

    public void Print(string output)
    {
        // Each line becomes its own row, so the multi-line help text gives one row per command.
        foreach (string str in output.Split('\n'))
        {
            Instantiate(CommandText, Content.transform).GetComponent<Text>().text = str;
        }
        // Coroutines cannot start on an inactive object, so scrolling is skipped while the console
        // is hidden.
        if (gameObject.activeSelf)
        {
            StartCoroutine(ScrollToBottom());
        }
    }

    IEnumerator ScrollToBottom()
    {
        // Waiting for the end of the frame lets the new rows enter the layout before the scroll;
        // position (0, 0) is the bottom.
        yield return new WaitForEndOfFrame();
        this.scrollView.gameObject.SetActive(true);
        scrollView.normalizedPosition = new Vector2(0, 0);
        Canvas.ForceUpdateCanvases();
    }
}
