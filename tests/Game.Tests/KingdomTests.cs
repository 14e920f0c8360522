/*
 * Drives a fresh campaign through the Shell's text commands (click, show, tree, wait, frames) and
 * checks both what the UI prints and the Save behind it. Each test starts from BuildingTests.Camp
 * and disposes its Game through using. Fight is the shared conquest path: it claims the mission in
 * an open conquest window, picks unit_1, attacks, forces the win with a cheat and goes back to the
 * campaign. Place reads one island's progress entry from the Save, and Scene reads the title text,
 * which is how the tests tell Combat or Gameover apart.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Campaign conquest, kingdoms and factions, tutorial, game over and campaign won.</summary>
public class KingdomTests
{
    /// <summary>
    /// Reuses BuildingTests.Cheat so cheat commands in both test classes go through the same path.
    /// </summary>
    static string Cheat(Game g, string command) => BuildingTests.Cheat(g, command);
    /// <summary>
    /// List.Find returns null when the Save has no entry for that island, so a caller using the
    /// result would throw NullReferenceException rather than fail an assertion.
    /// </summary>
    static PlaceProgress Place(Mission.Place place) => Game.Save.placeProgress.Find(p => p.place == place);
    /// <summary>
    /// The current scene is told by the Canvas/Title text, for example "Combat" after an attack or
    /// "Gameover" at the end.
    /// </summary>
    static string Scene(Game g) => g.Do("show Canvas/Title");

    // Claims the open conquest window's mission with the first unit and wins the battle.
    static void Fight(Game g)
    {
        g.Do("click Windows/ConquestWindow/Mission/ClaimButton");
        // Before any unit is picked, the AttackButton must print as disabled, so a claimed mission
        // cannot be attacked with nobody selected.
        Assert.Contains("AttackButton: [button disabled]", g.Do("show Windows/AttackWindow"));
        // The wait lets the switch to the Combat scene finish before its title is read.
        g.Do("click UnitList/Units/unit_1", "click Windows/AttackWindow/AttackButton", "wait 3");
        Assert.Contains("Combat", Scene(g));
        Cheat(g, "win_battle");
        // After the forced win, the Win screen's Continue leads back to the campaign; the waits
        // give each scene change time to run.
        g.Do("wait 3", "click Canvas/Win/Continue", "wait 3");
    }

    [Fact]
    public void ConquestOfAWildTile_MissionClaimedFoughtWon_TileOwned()
    {
        using var g = BuildingTests.Camp();
        // The \w+ group captures the name of the first tile printed with NotOwned under it, so
        // only names of word characters can be picked.
        string tile = Regex.Match(g.Do("tree Island"), @"Island/(\w+)/NotOwned").Groups[1].Value;
        CampainTile t = Shell.Find("Island/" + tile).GetComponent<CampainTile>();
        // Coordinates and the owned count are taken before the fight, so afterwards the Save is
        // checked by position rather than through the scene object.
        int x = t.x, y = t.y, owned = Game.Save.Tiles.Count(d => d.Owned);
        Assert.Contains("Title: \"Conquest of", g.Do("click Island/" + tile, "show Windows/ConquestWindow"));
        Fight(g);
        Assert.DoesNotContain("Island/" + tile + "/NotOwned", g.Do("tree Island"));
        Assert.True(Game.Save.Tiles.Find(d => d.x == x && d.y == y).Owned);
        // Exactly one more tile is owned, so the conquest neither grants nor removes any other
        // tile.
        Assert.Equal(owned + 1, Game.Save.Tiles.Count(d => d.Owned));
    }

    [Fact]
    public void Reputation_ZeroTurnsEnemy_HundredJoins_DecidedIslandsNoLongerChange()
    {
        using var g = BuildingTests.Camp();
        // No island is decided at the start, and the factions button is not active.
        Assert.Contains("no active object", g.Do("show GUI/FactionsButton"));
        // Snow's raw progress is set low so that one turn's change takes it to where it turns
        // Enemy.
        Place(Mission.Place.Snow).progress = 3;
        g.Do("click GUI/SkipTurnButton");
        Assert.Equal(Faction.Type.Enemy, Place(Mission.Place.Snow).faction);
        // Water stays undecided and keeps moving each turn: 47 here and 44 after the next skip,
        // while the decided Plains and Snow stay put.
        Assert.Equal(47, Place(Mission.Place.Water).Progress);
        Cheat(g, "apf");
        // The cheat decides Plains for the Player. After the following turn it reads 100, and Snow
        // is still Enemy.
        Assert.Equal(Faction.Type.Player, Place(Mission.Place.Plains).faction);
        g.Do("click GUI/SkipTurnButton");
        Assert.Equal(100, Place(Mission.Place.Plains).Progress);
        Assert.Equal(Faction.Type.Enemy, Place(Mission.Place.Snow).faction);
        Assert.Equal(44, Place(Mission.Place.Water).Progress);

        string shown = g.Do("click GUI/FactionsButton", "show Windows/FactionWindow");
        Assert.Contains("PlayerFaction/Kingdoms: \"" + Place(Mission.Place.Plains).Name + "\"", shown);
        Assert.Contains("EnemyFaction/Kingdoms: \"" + Place(Mission.Place.Snow).Name + "\"", shown);
        // The window lists each side's kingdoms by the place's Name and reports 3 undecided. The
        // FinalBattleButton stays hidden while any kingdom is undecided.
        Assert.Contains("undecided kingdoms: <color=yellow>3</color>", shown);
        Assert.Contains("no active object", g.Do("show Windows/FactionWindow/FinalBattleButton"));
    }

    [Fact]
    public void EnemyIsland_DialogLoadsIt_GuildConqueredAndItsGoldClaimed()
    {
        using var g = BuildingTests.Camp();
        // After this cheat Plains is Enemy, so its ConquestButton in the missions window asks for
        // confirmation before invading.
        Cheat(g, "ef");
        Assert.Equal(Faction.Type.Enemy, Place(Mission.Place.Plains).faction);
        // The frames step gives the missions window frames to run before its Plains entry is
        // clicked.
        g.Do("click GUI/MissionsButton", "frames 2", "click Windows/MissionsWindow/Plains/ConquestButton");
        Assert.Contains("Invade this kingdom?", g.Do("show ConquerDialog"));
        g.Do("click ConquerDialog/CancelButton");
        // Cancel leaves the player on Home. Only Accept, followed by a few frames, loads Plains.
        Assert.Equal(Mission.Place.Home, Game.Save.place);
        g.Do("click Windows/MissionsWindow/Plains/ConquestButton", "click ConquerDialog/AcceptButton", "frames 3");
        Assert.Equal(Mission.Place.Plains, Game.Save.place);
        string tree = g.Do("tree Island");
        // On the enemy island the Guild is the tile to conquer and the Castle is not printed as
        // NotOwned. The missions button is hidden while the player is there.
        Assert.Contains("Island/Guild/NotOwned", tree);
        Assert.DoesNotContain("Island/Castle/NotOwned", tree);
        Assert.Contains("no active object", g.Do("show GUI/MissionsButton"));

        g.Do("click Island/Guild");
        Fight(g);
        PlaceProgress plains = Place(Mission.Place.Plains);
        // Once the Guild is won, clicking it again opens EnemyGuildWindow with the island's name
        // and gold.
        string shown = g.Do("click Island/Guild", "show Windows/EnemyGuildWindow");
        Assert.Contains("Name: \"" + plains.Name + "\"", shown);
        Assert.Contains("Gold: \"" + plains.Gold + "\"", shown);
        // The expected total is computed before the claim: for example, 200 in the Save plus 150
        // on Plains must give 250 once ClaimButton is clicked.
        int gold = Game.Save.Gold + plains.Gold;
        g.Do("click Windows/EnemyGuildWindow/ClaimButton", "frames 3");
        Assert.Equal(gold, Game.Save.Gold);
        // Claiming sends the player back Home and hands Plains to the Player, so the missions
        // window no longer shows a Missions entry under Plains.
        Assert.Equal(Mission.Place.Home, Game.Save.place);
        Assert.Equal(Faction.Type.Player, plains.faction);
        Assert.Contains("PlayerFaction/Kingdoms: \"" + plains.Name + "\"", g.Do("click GUI/FactionsButton", "show Windows/FactionWindow"));
        Assert.DoesNotContain("Plains/Missions", g.Do("click Windows/FactionWindow/CloseButton", "click GUI/MissionsButton", "frames 2", "show Windows/MissionsWindow/Plains"));
    }

    [Fact]
    public void Tutorial_EachMessageOnce_RememberedAcrossReload_NoneWhileOff()
    {
        using var g = BuildingTests.Camp();
        // A new campaign opens with the welcome note. The Inn's trader hint appears on the first
        // visit only, and its step id is stored exactly once.
        Assert.Contains("Welcome, my lord!", g.Do("show Notification"));
        g.Do("click Notification/OKButton", "click Island/Inn");
        Assert.Contains("Click your items to sell them", g.Do("show Notification"));
        g.Do("click Notification/OKButton", "click Windows/TraderWindow/CloseButton", "click Island/Inn");
        Assert.Contains("no active object", g.Do("show Notification"));
        Assert.Single(Game.Save.tutorialSteps, s => s.id == "show_window_TraderWindow");

        // The Options Tutorial toggle is clicked to switch hints off. With it off, opening the
        // Village shows nothing and records no RecrutWindow step.
        g.Do("click Windows/TraderWindow/CloseButton", "click GUI/MenuButton", "click Exit/OptionsButton", "click Canvas/Options/Tutorial", "click Canvas/Options/Close", "click Exit/BackButton", "click Island/Village");
        Assert.Contains("no active object", g.Do("show Notification"));
        Assert.DoesNotContain(Game.Save.tutorialSteps, s => s.id == "show_window_RecrutWindow");

        // Tutorial is clicked again before Save and Exit, and the save list is printed to find a
        // Load button.
        string list = g.Do("click Windows/RecrutWindow/CloseButton", "click GUI/MenuButton", "click Exit/OptionsButton", "click Canvas/Options/Tutorial", "click Exit/SaveExitButton", "frames 2",
            "click Canvas/Menu/LoadGame", "tree Canvas/Saves/List");
        // The regex takes the first Load path in the printed tree, whatever the save's entry is
        // named.
        g.Do("click " + Regex.Match(list, @"Canvas/Saves/List/[^/\n]+/Load").Value, "frames 3");
        Assert.Equal(Mission.Place.Home, Game.Save.place);
        Assert.Contains("no active object", g.Do("show Notification"));
        // After reloading, the Inn stays silent because its step was saved. The Village hint,
        // never shown before, now appears.
        Assert.Contains("no active object", g.Do("click Island/Inn", "show Notification"));
        Assert.Contains("Recruit new units here.", g.Do("click Windows/TraderWindow/CloseButton", "click Island/Village", "show Notification"));

        // Entering a battle from a claimed mission shows the deploy tiles hint as a tooltip, and
        // it is not kept among the Save's notifications.
        g.Do("click Notification/OKButton", "click Windows/RecrutWindow/CloseButton", "click GUI/MissionsButton", "frames 2", "click Notification/OKButton",
            "click Windows/MissionsWindow/MissionPanel/Mission/ClaimButton", "frames 2", "click UnitList/Units/unit_1", "click Windows/AttackWindow/AttackButton", "wait 3");
        Assert.Contains("deploy tiles", g.Do("show Canvas/Tooltip"));
        Assert.DoesNotContain(Game.Save.notifications, n => n.text.Contains("deploy tiles"));
    }

    [Fact]
    public void GameOver_OnlyWhenNoImportantUnitIsLeft()
    {
        using var g = BuildingTests.Camp();
        // A unit that is not Important is dropped at the next turn once its health is 0, and the
        // campaign goes on, as the Gold label still prints.
        Unit other = Game.Save.units.Find(u => !u.Important);
        other.UnitState.health = 0;
        g.Do("click GUI/SkipTurnButton");
        Assert.DoesNotContain(other, Game.Save.units);
        Assert.Contains("GUI/Gold:", g.Do("show GUI/Gold"));
        // Once the Important unit is at 0 too, the next turn leads to the Gameover scene.
        Game.Save.units.Find(u => u.Important).UnitState.health = 0;
        g.Do("click GUI/SkipTurnButton", "frames 2");
        Assert.Contains("Gameover", Scene(g));
    }

    [Fact]
    public void CampaignWon_OnlyWhenEveryIslandIsThePlayers()
    {
        using var g = BuildingTests.Camp();
        // Four uses of the cheat leave exactly one island that is not the Player's, and the
        // campaign continues. The fifth makes every island the Player's, and two frames later
        // Gameover is loaded.
        for (int i = 0; i < 4; i++) Cheat(g, "apf");
        Assert.Single(Game.Save.placeProgress, p => p.faction != Faction.Type.Player);
        Assert.Contains("GUI/Gold:", g.Do("show GUI/Gold"));
        Cheat(g, "apf");
        g.Do("frames 2");
        Assert.Contains("Gameover", Scene(g));
    }
}
