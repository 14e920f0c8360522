/*
 * Exercises the main menu, the save list, the options, the exit menu and the in-game console by
 * driving scenes through Shell commands. It then checks the Save, saves.json in the test's own
 * folder, the mixer values and Screen. NewGame always reloads MainMenu first, so it can be called
 * repeatedly, and each call adds a save whose id follows last_save_id. Console commands are typed
 * with the Input prefix, and Lines turns printed output into trimmed, non-empty lines so that
 * counts ignore blank lines. The Combat tests start the Game in that scene and place four units
 * with Deploy before using the console.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Ends with a space so a command can be appended directly. Input.Trim() types nothing, which
    /// gives an empty command.
    /// </summary>
    const string Input = "type Canvas/Console/Input ";

    /// <summary>
    /// saves.json is read from Dir because the Game points UNITY_PERSISTENT_DATA_PATH there.
    /// </summary>
    static string SavesJson(Game g) => File.ReadAllText(Path.Combine(g.Dir, "saves.json"));

    static void NewGame(Game g, string name) =>
        g.Do("load MainMenu", "click Canvas/Menu/NewGame", "type Canvas/NewGame/Name " + name, "click Canvas/NewGame/Start");

    /// <summary>
    /// Blank and whitespace-only lines are dropped, so a line count counts printed entries only.
    /// </summary>
    static string[] Lines(string shown) => shown.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();

    [Fact]
    public void NewGameAddsTheEntryAndAFreshSave()
    {
        using var g = new Game();
        // The MainMenu clip is already set on the music source when the scene loads.
        Assert.Equal("MainMenu", MusicMaster.Instance.musicSource.clip.name);
        NewGame(g, "Arthur");
        Assert.Contains("\"Intro\"", g.Do("show Canvas/Title"));
        // The first new game gets id 2 and save name game-2. The JSON text is matched exactly,
        // field order included.
        Assert.Contains("{\"name\":\"Arthur\",\"saveName\":\"game-2\",\"id\":2}", SavesJson(g));
        Save save = Game.Save;
        Assert.Equal("game-2", save.saveData.saveName);
        // A fresh save holds 3 units, exactly one of them Important (the King). It has one
        // progress entry per Mission.Place value, with Home as the player capital.
        Assert.Equal(3, save.units.Count);
        Unit king = Assert.Single(save.units, u => u.Important);
        Assert.Equal("King", king.UnitPrefab.name);
        Assert.Equal(Enum.GetValues(typeof(Mission.Place)).Length, save.placeProgress.Count);
        Assert.True(save.GetPlaceProgress(Mission.Place.Home).PlayerCapital);
        Assert.NotEmpty(save.permissions);

        // An empty name falls back to "Game #" plus the new id, here 3, and last_save_id moves to
        // 3.
        NewGame(g, "");
        Assert.Equal("Game #3", Game.Save.saveData.name);
        Assert.Contains("\"name\":\"Game #3\",\"saveName\":\"game-3\",\"id\":3}],\"last_save_id\":3", SavesJson(g));
    }

    [Fact]
    public void LoadListsNewestFirstAndRestoresTheSavedState()
    {
        using var g = new Game();
        NewGame(g, "First");
        NewGame(g, "Second");
        // The second game (game-3) has one turn skipped and is saved through the exit menu, so its
        // file differs from a fresh one.
        g.Do("load Campain", "wait 1", "click GUI/SkipTurnButton", "wait 1", "click GUI/MenuButton", "click Exit/SaveExitButton", "wait 1");
        string saved = File.ReadAllText(Path.Combine(g.Dir, "game-3.json"));

        string list = g.Do("click Canvas/Menu/LoadGame", "show Canvas/Saves/List");
        // The list is newest first: the later game's name must come before the earlier one's in
        // the printed list.
        Assert.True(list.IndexOf("\"Second\"") < list.IndexOf("\"First\""), list);
        g.Do("click Canvas/Saves/List/game-3/Load", "wait 1");
        Assert.Equal("Second", Game.Save.saveData.name);
        Assert.Equal(1, Game.Save.Turns);
        // Loading must reproduce the file exactly: serialising the loaded Save with JsonUtility
        // gives the same JSON as game-3.json on disk.
        Assert.Equal(saved, JsonUtility.ToJson(Game.Save));
        Assert.Contains("GUI/Gold: \"" + Game.Save.Gold + "\"", g.Do("show GUI/Gold"));

        // A listed game never saved starts fresh.
        g.Do("load MainMenu", "click Canvas/Menu/LoadGame", "click Canvas/Saves/List/game-2/Load", "wait 1");
        Assert.Equal(0, Game.Save.Turns);
        // The name of a never-saved game still comes from its entry in the list.
        Assert.Equal("First", Game.Save.saveData.name);
    }

    [Fact]
    public void DeleteAsksAndOnlyTheConfirmationRemoves()
    {
        using var g = new Game();
        NewGame(g, "A");
        NewGame(g, "B");
        // Delete only opens SureDelete. No closes it and leaves both the list row and saves.json
        // untouched.
        g.Do("load MainMenu", "click Canvas/Menu/LoadGame", "click Canvas/Saves/List/game-2/Delete");
        Assert.Contains("Delete this save?", g.Do("show Canvas/SureDelete"));
        g.Do("click Canvas/SureDelete/No");
        Assert.Contains("no active object", g.Do("show Canvas/SureDelete"));
        Assert.Contains("game-2", g.Do("tree Canvas/Saves/List"));
        Assert.Contains("game-2", SavesJson(g));

        g.Do("click Canvas/Saves/List/game-2/Delete", "click Canvas/SureDelete/Yes");
        string tree = g.Do("tree Canvas/Saves/List");
        Assert.DoesNotContain("game-2", tree);
        Assert.Contains("game-3", tree);
        // After Yes only B is left in saves.json, and last_save_id is unchanged by the delete.
        Assert.Equal("{\"saves\":[{\"name\":\"B\",\"saveName\":\"game-3\",\"id\":3}],\"last_save_id\":3}", SavesJson(g));
        // Reloading the menu lists game-3 again, read back from the file.
        Assert.Contains("game-3", g.Do("load MainMenu", "click Canvas/Menu/LoadGame", "tree Canvas/Saves/List"));
    }

    [Fact]
    public void OptionsSetTheMixerAndScreenAndAreKept()
    {
        using var g = new Game();
        // The finally block resets Screen to 1920x1080 fullscreen, since this test changes Screen
        // and later tests share it.
        try
        {
            // Slider values are given as 0–100, and Resolution 0 picks the first listed mode.
            // Fullscreen and Tutorial are each clicked once, and both read as unchecked
            // afterwards.
            g.Do("click Canvas/Menu/Options", "set Canvas/Options/Master 50", "set Canvas/Options/Music 5", "set Canvas/Options/Sounds 6",
                "set Canvas/Options/Resolution 0", "click Canvas/Options/Fullscreen", "click Canvas/Options/Tutorial");
            var mixer = Kit.Mixer.values;
            // The mixer receives converted levels, not slider values: 50 gives -10, 5 gives -80
            // and 6 gives -18.8. The precision argument 3 compares them rounded to three decimals.
            Assert.Equal(-10f, mixer["Master"], 3);
            Assert.Equal(-80f, mixer["Music"], 3);
            Assert.Equal(-18.8f, mixer["Sounds"], 3);
            Assert.Equal(1280, Screen.width);
            Assert.False(Screen.fullScreen);

            // Clearing the recorded mixer values and reloading MainMenu shows that the stored
            // Master level is applied again on load, without Options being opened.
            mixer.Clear();
            Assert.Contains("no active object", g.Do("load MainMenu", "frames 1", "show Canvas/Options"));
            Assert.Equal(-10f, mixer["Master"], 3);
            string shown = g.Do("click Canvas/Menu/Options", "show Canvas/Options");
            // The reopened Options shows every control as it was kept.
            Assert.Contains("Master: slider 50/100", shown);
            Assert.Contains("Music/Value: \"5\"", shown);
            Assert.Contains("Sounds: slider 6/100", shown);
            Assert.Contains("Resolution: dropdown 0 \"1280 x 720", shown);
            Assert.Contains("Fullscreen: [ ]", shown);
            Assert.Contains("Tutorial: [ ]", shown);
            // Every listed mode can be chosen, the last one too.
            int last = Shell.Find("Canvas/Options/Resolution").GetComponent<Dropdown>().options.Count - 1;
            Assert.DoesNotContain("error", g.Do("set Canvas/Options/Resolution " + last));
            Assert.Equal(1920, Screen.width);
        }
        finally
        {
            Screen.SetResolution(1920, 1080, true);
        }
    }

    [Fact]
    public void ExitMenuSavesOrDiscards()
    {
        using var g = new Game();
        NewGame(g, "Exit");
        // SaveButton saves without leaving the game: a "Game saved" message appears on OnTop with
        // the click sound, and after wait 4 it is gone.
        g.Do("load Campain", "wait 1", "click GUI/SkipTurnButton", "wait 1", "click GUI/MenuButton", "click Exit/SaveButton");
        Assert.Contains("Game saved", g.Do("show OnTop"));
        Assert.Contains("click", MusicMaster.Instance.soundSource.oneShots.Select(c => c.name));
        Assert.Equal(1, Game.Save.Turns);
        g.Do("wait 4");
        Assert.DoesNotContain("Game saved", g.Do("show OnTop"));

        // A second turn is skipped and then dropped by ExitNoSaveButton, so reloading game-2 still
        // shows 1 turn.
        g.Do("click GUI/SkipTurnButton", "wait 1", "click GUI/MenuButton", "click Exit/ExitNoSaveButton");
        Assert.Contains("Main menu", g.Do("show Canvas/Title"));
        g.Do("click Canvas/Menu/LoadGame", "click Canvas/Saves/List/game-2/Load", "wait 1");
        Assert.Equal(1, Game.Save.Turns);
    }

    [Fact]
    public void ConsoleRunsEveryHelpCommandInTheCampaign()
    {
        using var g = new Game();
        NewGame(g, "Cheat");
        g.Do("load Campain", "wait 1", "click Canvas/ConsoleButton");
        string help = g.Do(Input + "help", "show Canvas/Console/Scroll");
        // Each help line holds a command in quotes. The first word inside the first pair of quotes
        // is taken, so a line like x "cmd arg" gives cmd. load_campain is left out of the run.
        string[] commands = Lines(help).Select(l => l.Split('"')[1].Split(' ')[0]).Where(c => c != "load_campain").ToArray();
        // Thirteen commands remain, and four more that are not in the help list are run after
        // them.
        Assert.Equal(13, commands.Length);
        int gold = Game.Save.Gold;
        int points = Game.Save.units[0].UnitPrefab.skillPoints;
        // Health is set to 1 so that a heal shows as a return to the prefab's full health.
        Game.Save.units[0].UnitState.health = 1;
        foreach (string c in commands.Concat(new[] { "turn", "aef", "ef", "apf" }))
        {
            string printed = g.Do(Input + c);
            Assert.DoesNotContain("error", printed);
        }
        string shown = g.Do("show Canvas/Console/Scroll");
        Assert.DoesNotContain("not a command", shown);
        Assert.Contains("Everuthing is unlocked!", shown);
        // Over the whole run, gold rises by 500 plus 20, the first unit gains 100 skill points and
        // every Database permission is granted.
        Assert.Equal(gold + 500 + 20, Game.Save.Gold);
        Assert.Equal(points + 100, Game.Save.units[0].UnitPrefab.skillPoints);
        Assert.Equal(Game.Save.units[0].UnitPrefab.health, Game.Save.units[0].UnitState.health);
        Assert.Equal(Database.Instance.Permissions.Count, Game.Save.permissions.Count);
        // After the final faction cheats, the six places read in placeProgress order as two Player
        // and four Enemy.
        Assert.Equal("Player Player Enemy Enemy Enemy Enemy", string.Join(" ", Game.Save.placeProgress.Select(p => p.faction)));

        int lines = Lines(g.Do("show Canvas/Console/Scroll")).Length;
        // An unknown command prints one line, and the empty command adds none, so the count grows
        // by exactly one.
        Assert.Contains("nope is not a command!", g.Do(Input + "nope", Input.Trim(), "show Canvas/Console/Scroll"));
        Assert.Equal(lines + 1, Lines(g.Do("show Canvas/Console/Scroll")).Length);

        g.Do(Input + "load_island", "wait 1");
        // With the random state seeded to 1 by Game, load_island lands on Desert, and load_home
        // then returns to Home.
        Assert.Equal(Mission.Place.Desert, Game.Save.place);
        g.Do("click Canvas/ConsoleButton", Input + "load_home", "wait 1");
        Assert.Equal(Mission.Place.Home, Game.Save.place);
    }

    [Theory]
    [InlineData("win_battle", "Victory!", "battle_win")]
    [InlineData("lost_battle", "Defeat!", "battle_lost")]
    public void ConsoleEndsTheBattleWithItsSound(string command, string screen, string sound)
    {
        using var g = new Game("Combat");
        Assert.Equal("Combat", MusicMaster.Instance.musicSource.clip.name);
        // Combat music is playing and looping as soon as the scene loads.
        Assert.True(MusicMaster.Instance.musicSource.isPlaying && MusicMaster.Instance.musicSource.loop);
        Deploy(g);
        Vector3[] before = Units("player").Select(u => u.transform.position).ToArray();
        g.Do(Input + "player_ai", "wait 20");
        // Positions are recorded before player_ai runs and must differ after wait 20, showing that
        // the AI moved the player's units.
        Assert.NotEqual(before, Units("player").Select(u => u.transform.position).ToArray());
        g.Do(Input + "heal");
        // heal brings every player unit back to MaxHealth.
        Assert.All(Units("player"), u => Assert.Equal(u.MaxHealth, u.Health));
        string shown = g.Do(Input + command, "wait 3", "show Canvas");
        Assert.Contains(screen, shown);
        // The battle's end sound is looked up among the one-shot clips the sound source played.
        Assert.Contains(sound, MusicMaster.Instance.soundSource.oneShots.Select(c => c.name));
    }

    static void Deploy(Game g) =>
        g.Do("frames 3", "click Map/Tile_0_0", "click Map/Tile_1_0", "click Map/Tile_2_0", "click Map/Tile_3_0", "wait 2", "click Canvas/ConsoleButton");

    /// <summary>
    /// The result is copied to an array, so the before and after position reads cover a fixed set
    /// of units.
    /// </summary>
    static UnitControl[] Units(string party) => UnitManager.getInstance().FindUnits(party, true).ToArray();

    [Fact]
    public void AchievementIsRecorded()
    {
        using var g = new Game("Combat");
        Deploy(g);
        g.Do(Input + "lost_battle", "wait 3");
        // A lost battle stores LOST_BATTLE in PlayerPrefs as 1. The 0 default would show if the
        // key were missing.
        Assert.Equal(1, PlayerPrefs.GetInt("achievement_LOST_BATTLE", 0));
    }
}
