/*
 * Drives the campaign screen from a new game and checks it both on screen, through show, tree and
 * hover output, and in the Save. Start names the player and dismisses the welcome notification, so
 * each test begins with 100 gold, three units and no open window. Tests then set Save fields
 * directly to reach a state and click through it: turns to the next event, deal life, tile blocks,
 * unit limit or place progress. Marked and Tile read the island by tile name. The last test checks
 * the text parser apart from any campaign.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The campaign screen (Campain) as the player drives it: island, turns, events, notifications, missions, attack and build.</summary>
public class CampaignTests
{
    static Game Start()
    {
        var g = new Game("MainMenu");
        g.Do("click Canvas/Menu/NewGame", "type Canvas/NewGame/Name Alice", "click Canvas/NewGame/Start", "load Campain", "click Notification/OKButton");
        return g;
    }

    // Tile names under Island that show the given mark (Body = present).
    static string[] Marked(Game g, string mark) => g.Do("tree Island").Split('\n').Select(l => l.Trim())
        .Where(l => l.EndsWith("/" + mark)).Select(l => l.Split('/')[1]).ToArray();

    /// <summary>
    /// Reads the tile data of the named island object; tests write to it to set blocks or to aim
    /// events.
    /// </summary>
    static CampainTileData Tile(string name) => Shell.Find("Island/" + name).GetComponent<CampainTile>().tileData;

    [Fact]
    public void FirstVisitLaysOutTheIslandOnce()
    {
        using var g = Start();
        string[] present = Marked(g, "Body"), notOwned = Marked(g, "NotOwned");
        // Ten tiles are present and three of them are wild and not owned, so the player owns 7.
        Assert.Equal(10, present.Length);
        Assert.Equal(3, notOwned.Length);
        Assert.All(notOwned, t => Assert.StartsWith("Wild", t));
        Assert.Equal(10, SaveManager.Instance.GetPresentCount());
        Assert.Equal(7, SaveManager.Instance.GetOwnedCount());
        Assert.Equal("Campain", MusicMaster.Instance.musicSource.clip.name);
        string screen = g.Do("show GUI/Gold", "show UnitList", "hover Island/Castle", "show OnTop");
        Assert.Contains("GUI/Gold: \"100\"", screen);
        Assert.Contains("\"King\"", screen);
        // Splitting on "/Health:" gives one more piece than there are matches, so this counts
        // three units in the list.
        Assert.Equal(3, screen.Split("/Health:").Length - 1);
        Assert.Contains("BuildingName/Text: \"Castle\"", screen);
        Assert.Contains("no active object", g.Do("show Canvas/Options"));

        // Clicks: a fallen tile does nothing, a tile not owned offers its conquest, and while a
        // window is open another tile's click goes to that window.
        string fallen = new[] { "Wild1", "Wild2", "Wild3", "Wild4", "Wild5", "Wild6" }.Except(present).First();
        // Only the bare Windows root is in the tree, so clicking a fallen tile opened nothing.
        Assert.Equal("Windows", g.Do("click Island/" + fallen, "tree Windows").Trim());
        // The Castle click goes to the open conquest window, so no upgrade window opens.
        screen = g.Do("click Island/" + notOwned[0], "click Island/Castle", "tree Windows");
        Assert.Contains("Windows/ConquestWindow", screen);
        Assert.DoesNotContain("UpgradeWindow", screen);

        // A second visit keeps the layout.
        g.Do("load Campain");
        // The same tiles come back in the same order after reloading Campain.
        Assert.Equal(present, Marked(g, "Body"));
        Assert.Equal(notOwned, Marked(g, "NotOwned"));
    }

    [Fact]
    public void SkipTurnTicksAndShowsTheTurn()
    {
        using var g = Start();
        Save s = Game.Save;
        // The missions window is opened first, with its tutorial dismissed, so there are missions
        // whose TTLs can be recorded.
        g.Do("click GUI/MissionsButton", "click Notification/OKButton", "click Windows/MissionsWindow/CloseButton");
        var ttl = s.missions.ToDictionary(m => m, m => m.TTL);
        // A Mine raid with a three-turn countdown, a three-turn deal and a castle blocked for two
        // turns let one skip show each counter drop by one.
        s.Event = new CampainEvent(CampainEvent.Type.TileDestroy, "Raid", 3) { targetType = CampainEvent.TargetType.Tile, targetId = Tile("Mine").ID };
        s.deal = new Deal { TTL = 3 };
        Tile("Castle").block = 2;

        string screen = g.Do("click GUI/SkipTurnButton", "show GUI", "show OnTop", "show Notification", "tree Island/Castle");
        Assert.Equal(1, s.Turns);
        Assert.All(ttl, m => Assert.Equal(m.Value - 1, m.Key.TTL));
        Assert.Contains("GUI/Event/Turns: \"2 turn remaining\"", screen);
        Assert.Contains("GUI/Event/Countdown: slider 2/3", screen);
        Assert.Contains("Trader <color=red>(2)</color>", screen);
        Assert.Contains("Island/Castle/Blocked", screen);
        // Income adds 10: 100 → 110.
        Assert.Contains("GUI/Gold: \"110\"", screen);
        Assert.Contains("Amount: \"+10 gold\"", screen);
        Assert.Contains("Skipping turn", screen);
        // Every other island loses 3; home stays the player's.
        Assert.All(s.placeProgress.Where(p => !p.PlayerCapital), p => Assert.Equal(47, p.Progress));
        Assert.Equal(100, SaveManager.Instance.GetPlaceProgress(Mission.Place.Home).Progress);

        // The block of 2 has run out after the second skip.
        Assert.DoesNotContain("Island/Castle/Blocked", g.Do("click Notification/OKButton", "click GUI/SkipTurnButton", "tree Island/Castle"));
    }

    [Fact]
    public void EventComesCountsDownAndDestroysItsTile()
    {
        using var g = Start();
        // With one turn to the next event, the first skip starts it.
        Game.Save.TurnToNextEvent = 1;
        string screen = g.Do("click GUI/SkipTurnButton", "show GUI/Event", "show Notification");
        CampainEvent e = SaveManager.Instance.GetEvent();
        Assert.Contains("\"Bandit raid\"", screen);
        Assert.Contains("Turns: \"" + e.countdown + " turn remaining\"", screen);
        // The event's target is the one tagged tile whose data ID matches targetId; clicking it
        // marks the tile as in danger.
        CampainTile target = GameObject.FindGameObjectsWithTag("Tile").Select(t => t.GetComponent<CampainTile>()).Single(t => t.tileData.ID == e.targetId);
        g.Do("click Island/" + target.name);
        Assert.Contains("TileInDanger", g.Do("tree OnTop"));

        // Skipping until one turn is left brings up the event's warning; the next skip destroys
        // the target tile.
        for (int i = e.countdown; i > 1; i--) g.Do("click GUI/SkipTurnButton");
        Assert.Contains("Warning", g.Do("tree GUI/Event"));
        screen = g.Do("click GUI/SkipTurnButton", "tree GUI", "tree Island/" + target.name);
        Assert.DoesNotContain("GUI/Event", screen);
        Assert.DoesNotContain("/Body", screen);
        Assert.False(target.tileData.Present);
        // One of the ten present tiles is gone.
        Assert.Equal(9, SaveManager.Instance.GetPresentCount());
    }

    [Fact]
    public void ExpeditionEventAddsTheBossMission()
    {
        using var g = Start();
        Game.Save.TurnToNextBossMission = 0;
        Game.Save.TurnToNextEvent = 50;
        // The skip brings two notifications, and both are dismissed before the Expedition button
        // opens the guild window.
        g.Do("click GUI/SkipTurnButton", "click Notification/OKButton", "click Notification/OKButton", "click GUI/ExpeditionButton");
        string screen = g.Do("click Windows/GuildWindow/Expedition/ExpeditionButton", "show GUI");
        // 100 start + 10 income − 50 for the expedition = 60.
        Assert.Contains("GUI/Gold: \"60\"", screen);
        Assert.Contains("GUI/Event/Name: \"Expedition\"", screen);
        // The expedition counts from 0 of 3; after three skips it ends, adds the boss mission and
        // leaves no event.
        Assert.Contains("Countdown: slider 0/3", screen);
        screen = g.Do("click GUI/SkipTurnButton", "click GUI/SkipTurnButton", "click GUI/SkipTurnButton", "show Notification");
        Assert.Contains("\"New expedition\"", screen);
        Assert.Contains(Game.Save.missions, m => m.type == Mission.Type.Boss);
        Assert.False(SaveManager.Instance.HasEvent());
    }

    [Fact]
    public void NotificationsShowTheNewestAndOkShowsTheNext()
    {
        using var g = new Game("MainMenu");
        // No name is typed here, and the welcome notification is left open.
        g.Do("click Canvas/Menu/NewGame", "click Canvas/NewGame/Start", "load Campain");
        Assert.Contains("Welcome", g.Do("show Notification"));
        // Opening a window adds its tutorial on top at once.
        Assert.Contains("Pick a mission", g.Do("click GUI/MissionsButton", "show Notification"));
        Assert.Contains("Welcome", g.Do("click Notification/OKButton", "show Notification"));
        Assert.Contains("no active object", g.Do("click Notification/OKButton", "show Notification"));
        Assert.Empty(Game.Save.notifications);
        // Income only pops up as small gold and is gone at once.
        Game.Save.deal = new Deal { TTL = 5 };
        string screen = g.Do("click Windows/MissionsWindow/CloseButton", "click GUI/SkipTurnButton", "click Notification/OKButton", "show");
        Assert.Contains("Income", screen);
        Assert.DoesNotContain(Game.Save.notifications, n => n.type == Notification.Type.GoldSmall);
        // Three seconds later the income pop-up is gone.
        Assert.DoesNotContain("Income", g.Do("wait 3", "show OnTop"));
    }

    [Fact]
    public void MissionsWindowSelectsAndClaims()
    {
        using var g = Start();
        string screen = g.Do("click GUI/MissionsButton", "click Notification/OKButton", "show Windows/MissionsWindow");
        foreach (Mission.Place p in new[] { Mission.Place.Plains, Mission.Place.Snow, Mission.Place.Water })
            Assert.Contains("MissionsWindow/" + p + "/Reputation/Text: \"50 / 100\"", screen);
        Assert.DoesNotContain("Home/Reputation", screen);
        // a is the first mission away from Home and b the last one in another place, so the two
        // selections come from different panels.
        Mission a = Game.Save.missions.First(m => m.place != Mission.Place.Home), b = Game.Save.missions.Last(m => m.place != a.place);
        foreach (Mission m in new[] { a, b })
        {
            string path = "Windows/MissionsWindow/" + m.place + "/Missions/mission_" + m.ID;
            screen = g.Do("click " + path, "show " + path, "show Windows/MissionsWindow/MissionPanel");
            Assert.Contains(path + "/Selected", screen);
            Assert.Contains("Mission/Title: \"" + m.title + "\"", screen);
            Assert.Contains("Mission/Turns: \"" + m.TTL + "\"", screen);
        }
        // Claim takes the last selected mission, b, and replaces the missions window with the
        // attack window, whose button is disabled until units are picked.
        screen = g.Do("click Windows/MissionsWindow/MissionPanel/Mission/ClaimButton", "show Windows");
        Assert.Contains("AttackWindow/Title: \"" + b.title + "\"", screen);
        Assert.DoesNotContain("MissionsWindow", screen);
        Assert.Contains("AttackButton: [button disabled]", screen);

        // Low reputation lowers a gold reward but never below nothing.
        Game.Save.placeProgress.ForEach(p => p.Progress = 1);
        Game.Save.missions.Clear();
        g.Do("click Windows/AttackWindow/CloseButton", "click GUI/MissionsButton");
        Assert.Contains(Game.Save.missions, m => m.reword.type == Reword.RewordType.GOLD);
        Assert.All(Game.Save.missions.FindAll(m => m.reword.type == Reword.RewordType.GOLD), m => Assert.True(m.reword.amount >= 0));
    }

    [Fact]
    public void AttackTakesUpToTheLimitAndTheBattleEndReturnsItsResult()
    {
        using var g = Start();
        g.Do("click GUI/MissionsButton", "click Notification/OKButton");
        Mission m = Game.Save.missions.First(x => x.place == Mission.Place.Plains);
        Game.Save.UnitLimit = 2;
        g.Do("click Windows/MissionsWindow/Plains/Missions/mission_" + m.ID, "click Windows/MissionsWindow/MissionPanel/Mission/ClaimButton");
        // With a limit of 2, the third click on unit_3 is not taken.
        string screen = g.Do("click UnitList/Units/unit_1", "click UnitList/Units/unit_2", "click UnitList/Units/unit_3", "show Windows/AttackWindow", "tree UnitList");
        Assert.Contains("UnitsCount: \"2 / 2\"", screen);
        Assert.Contains("unit_1/Selected", screen);
        Assert.DoesNotContain("unit_3/Selected", screen);
        // A click on a chosen portrait takes the unit out again.
        screen = g.Do("click Windows/AttackWindow/Team/unit_2", "wait 1", "click UnitList/Units/unit_3", "show Windows/AttackWindow");
        Assert.Contains("UnitsCount: \"2 / 2\"", screen);
        Assert.Contains("Team/unit_3", screen);
        Assert.DoesNotContain("Team/unit_2", screen);

        screen = g.Do("click Windows/AttackWindow/AttackButton", "frames 3", "show Canvas/Deploy");
        Assert.Contains("Deploy/Left: \"2\"", screen);
        // The units sent are marked LastInBattle and have one use each; the rest have none.
        Assert.Equal(new[] { 1, 3 }, Game.Save.units.Where(u => u.LastInBattle).Select(u => u.ID).OrderBy(x => x));
        Assert.All(Game.Save.units, u => Assert.Equal(u.LastInBattle ? 1 : 0, u.Uses));

        // The console's win_battle ends the battle as won, and Continue returns to the campaign.
        g.Do("click Canvas/ConsoleButton", "type Canvas/Console/Input win_battle", "wait 3", "click Canvas/Win/Continue", "frames 2");
        Assert.Contains("GUI/Gold", g.Do("show GUI"));
        Assert.DoesNotContain(Game.Save.missions, x => x.ID == m.ID);
        // The won mission leaves the list. Plains reputation ends at 65, while Snow shows the same
        // 3-point loss as a skipped turn, 50 → 47.
        Assert.Equal(65, SaveManager.Instance.GetPlaceProgress(Mission.Place.Plains).Progress);
        Assert.Equal(47, SaveManager.Instance.GetPlaceProgress(Mission.Place.Snow).Progress);
        Assert.Equal(1, Game.Save.statistics.Battles);
    }

    [Fact]
    public void BuildOnAnEmptyTileTakesPermittedAffordablePlans()
    {
        using var g = Start();
        string screen = g.Do("click Island/Plot", "click Notification/OKButton", "show Windows/BuildWindow");
        Assert.Contains("Buildings/Castle/BuildButton: [button disabled]", screen);       // 150 gold: too dear
        // Training field has no plan yet, so it is marked and its button disabled.
        Assert.Contains("Buildings/Training field/Blocked/Text: \"No plan\"", screen);
        Assert.Contains("Buildings/Training field/BuildButton: [button disabled]", screen);
        Assert.Contains("Buildings/Village/BuildButton: [button]", screen);

        // Clicking the disabled castle button changes nothing, and gold stays 100.
        screen = g.Do("click Windows/BuildWindow/Buildings/Castle/BuildButton", "show GUI/Gold");
        Assert.Contains("\"100\"", screen);
        // The village costs 80 (100 → 20). Building it closes the window, names the tile Village
        // and makes its click open recruiting.
        screen = g.Do("click Windows/BuildWindow/Buildings/Village/BuildButton", "show GUI/Gold", "tree Windows", "hover Island/Plot", "show OnTop");
        Assert.Contains("\"20\"", screen);
        Assert.DoesNotContain("BuildWindow", screen);
        Assert.Contains("BuildingName/Text: \"Village\"", screen);
        Assert.Equal(Building.Type.Villiage, Tile("Plot").building.type);
        Assert.Contains("Windows/RecrutWindow", g.Do("click Island/Plot", "tree Windows"));
    }

    class Source : ParserInterface
    {
        /// <summary>
        /// Source answers its own key with its value, "b" with an empty string and any other key
        /// with null.
        /// </summary>
        readonly string key, value;
        public Source(string key, string value) { this.key = key; this.value = value; }
        public string GetString(string k) => k == key ? value : k == "b" ? "" : null;
    }

    /// <summary>
    /// #red= opens a colour span that the next # closes, so "#red=Beware. #or" becomes a red
    /// "Beware. " followed by a plain "or", and "#2" carries no colour mark and stays as written.
    /// </summary>
    [Theory]
    [InlineData("#red=Beware. #or #yellow=Camp#.", "<color=red>Beware. </color>or <color=yellow>Camp</color>.")]
    [InlineData("Game #2", "Game #2")]
    // b is empty in data, so AdditionalData gives it; nobody knows c.
    [InlineData("Heals {a} and {b}, not {c}", "Heals 5 and 7, not {c}")]
    [InlineData("", null)]
    public void ParseColoursSpansAndFillsPlaceholders(string text, string expected)
    {
        // With data answering only a, the {a} placeholder becomes 5; an empty text gives null.
        using var g = new Game();
        MonoParser parser = new GameObject("Parser").AddComponent<MonoParser>();
        parser.data = new Source("a", "5");
        parser.AdditionalData = new Source("b", "7");
        Assert.Equal(expected, parser.Parse(text));
    }
}
