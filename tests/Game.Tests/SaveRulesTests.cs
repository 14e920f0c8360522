/*
 * Calls SaveManager directly instead of clicking, on a save that Start creates through the main
 * menu under the name Alice. Start can also load Campain so the island tiles exist for the reward,
 * turn and event checks. AddMission puts a ten-gold mission of a chosen type, place and TTL into
 * the Save, with an empty enemy list. The tests cover faction decisions and conquest missions,
 * each reward type, what a turn changes, raid events, reloading and the Save's tutorial switch.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules of the campaign core (SaveManager and the Save it keeps), on a game started from the main menu.</summary>
public class SaveRulesTests
{
    /// <summary>
    /// Read on every use, so after ResetInstance it reaches the new instance.
    /// </summary>
    static SaveManager M => SaveManager.Instance;

    // New game through the menu; with campain, the island is laid out as on the first visit.
    static Game Start(bool campain = false)
    {
        var g = new Game("MainMenu");
        g.Do("click Canvas/Menu/NewGame", "type Canvas/NewGame/Name Alice", "click Canvas/NewGame/Start");
        // Loading Campain lays out the tiles that the reward, turn and event tests look up.
        if (campain) g.Do("load Campain");
        return g;
    }

    static PlaceProgress P(Mission.Place place) => M.GetPlaceProgress(place);

    static Mission AddMission(Mission.Type type, Mission.Place place, int ttl)
    {
        // The id comes from the Save's GetNextID, and the reward is 10 gold.
        var m = new Mission("m", "d", new Reword(Reword.RewordType.GOLD, "g") { amount = 10 }) { type = type, place = place, TTL = ttl, ID = Game.Save.GetNextID(), enemies = new List<Unit>() };
        Game.Save.missions.Add(m);
        return m;
    }

    [Fact]
    public void DecidedIslandsOpenFactionsCloseTheirMissionsAndFinallyGetConquests()
    {
        using var g = Start();
        // Snow at 5 plus a lost story battle decides it, which opens the factions. Plains at 95
        // plus a won one makes it the Player's and closes its missions.
        P(Mission.Place.Snow).Progress = 5;
        M.LoseBattleStory(Mission.Place.Snow);
        Assert.True(M.CanAccessFaction());
        P(Mission.Place.Plains).Progress = 95;
        M.WinBattleStory(Mission.Place.Plains);
        Assert.Equal(Faction.Type.Player, P(Mission.Place.Plains).faction);
        Assert.False(M.CanGoOnMissions(Mission.Place.Plains));
        // While some islands are still undecided, GetMissions adds no conquest mission.
        M.GetMissions();
        Assert.DoesNotContain(Game.Save.missions, x => x.type == Mission.Type.Conquest);

        P(Mission.Place.Water).faction = Faction.Type.Enemy;
        P(Mission.Place.Desert).faction = P(Mission.Place.Vulcanic).faction = Faction.Type.Player;
        // An enemy island stays open for missions, unlike the Player's Plains.
        Assert.True(M.CanGoOnMissions(Mission.Place.Snow));
        // Each enemy island gets one conquest mission.
        M.GetMissions();
        // A second GetMissions call adds no duplicates: with Snow and Water enemy, the conquest
        // count stays 2.
        M.GetMissions();
        Assert.Equal(2, Game.Save.missions.FindAll(x => x.type == Mission.Type.Conquest).Count);
    }

    [Theory]
    [InlineData(Reword.RewordType.SKILL)]
    [InlineData(Reword.RewordType.BUILDING)]
    [InlineData(Reword.RewordType.UNIT)]
    [InlineData(Reword.RewordType.TILE)]
    [InlineData(Reword.RewordType.KINGDOM_TILE)]
    public void EachRewardTypeIsGiven(Reword.RewordType type)
    {
        using var g = Start(true);
        Save s = Game.Save;
        var r = new Reword(type, "r") { place = Mission.Place.Home };
        // Counts are taken before the reward so each case can compare against them. wild is the
        // first present tile that is not owned.
        int units = s.units.Count, present = M.GetPresentCount();
        CampainTileData wild = s.Tiles.Find(x => x.Present && !x.Owned);
        switch (type)
        {
            case Reword.RewordType.SKILL: r.permission = new Permission("FireballAbility") { type = Permission.Type.SKILL }; break;
            case Reword.RewordType.BUILDING: r.permission = new Permission("Smithy") { type = Permission.Type.BUILDING }; break;
            case Reword.RewordType.UNIT: r.unit = new UnitPrefabs(s).MakeUnit(Unit.Type.Mage, 130); break;
            // TILE carries 3 as the tileID the returning plot must get.
            case Reword.RewordType.TILE: r.AdditionalIntId = 3; break;
            case Reword.RewordType.KINGDOM_TILE: r.X = wild.x; r.Y = wild.y; break;
        }
        // Each case fills only the field its reward type reads, and the unit count rises only for
        // UNIT.
        M.AssignReword(r);
        Assert.Equal(type == Reword.RewordType.UNIT ? units + 1 : units, s.units.Count);
        switch (type)
        {
            case Reword.RewordType.SKILL:
            case Reword.RewordType.BUILDING: Assert.Contains(r.permission, s.permissions); break;
            // The new unit is appended at index units and has been given a non-zero ID.
            case Reword.RewordType.UNIT: Assert.NotEqual(0, s.units[units].ID); break;
            case Reword.RewordType.TILE:
                Assert.Equal(present + 1, M.GetPresentCount());
                // The TILE reward marks one tile Returning and owned, with an Empty building, and
                // the present count goes up by one.
                CampainTileData t = s.Tiles.Find(x => x.Returning);
                Assert.True(t.Owned);
                Assert.Equal(Building.Type.Empty, t.building.type);
                Assert.Equal(3, t.tileID);
                // With none fallen a wild tile becomes the plot; with no wild one either, nothing built is lost.
                s.Tiles.ForEach(x => x.Present = true);
                List<CampainTileData> wilds = s.Tiles.FindAll(x => x.building.type == Building.Type.Nothing);
                // Every wild tile except the first gets an Inn, so the next TILE reward has
                // exactly one wild tile left to turn into the plot.
                wilds.GetRange(1, wilds.Count - 1).ForEach(x => x.SetBuilding(new Building { type = Building.Type.Inn }));
                M.AssignReword(r);
                Assert.Equal(Building.Type.Empty, wilds[0].building.type);
                string built = string.Join(",", s.Tiles.ConvertAll(x => x.building.type));
                // With no wild tile left, a third reward changes no building: the joined building
                // types must match before and after.
                M.AssignReword(r);
                Assert.Equal(built, string.Join(",", s.Tiles.ConvertAll(x => x.building.type)));
                break;
            // KINGDOM_TILE takes ownership of the tile at the reward's X and Y.
            case Reword.RewordType.KINGDOM_TILE: Assert.True(wild.Owned); break;
        }
    }

    [Fact]
    public void TurnDropsExpiredMissionsKeepsConquestsAndTicksIslands()
    {
        using var g = Start(true);
        Save s = Game.Save;
        // A regular mission with TTL 1 is gone after this turn, while a conquest with TTL 0 is
        // kept.
        Mission expiring = AddMission(Mission.Type.Regural, Mission.Place.Plains, 1);
        Mission conquest = AddMission(Mission.Type.Conquest, Mission.Place.Water, 0);
        P(Mission.Place.Desert).faction = Faction.Type.Player;
        M.Turn();
        Assert.DoesNotContain(expiring, s.missions);
        Assert.Contains(conquest, s.missions);
        // TimeInFaction grows only for decided islands: Desert, set to Player, reaches 1, and
        // undecided Plains stays at 0.
        Assert.Equal(1, P(Mission.Place.Desert).TimeInFaction);
        Assert.Equal(0, P(Mission.Place.Plains).TimeInFaction);
        // After the turn, each island's Units is between 2 and 8 and its Gold between 50 and 502,
        // inclusive.
        Assert.All(s.placeProgress, x => { Assert.InRange(x.Units, 2, 8); Assert.InRange(x.Gold, 50, 502); });
    }

    [Fact]
    public void RaidComesOnlyAtHomeOnAnOwnedTileAndOnlyItsWonMissionEndsIt()
    {
        using var g = Start(true);
        Save s = Game.Save;
        s.TurnToNextEvent = 0;
        M.LoadIsland(Mission.Place.Snow);
        // With the countdown at 0 an event is due, but only while the loaded island is Home.
        Assert.False(M.NeedMakeEvent());
        M.LoadIsland(Mission.Place.Home);
        Assert.True(M.NeedMakeEvent());
        // With the Castle the only owned tile, the raid targets it.
        s.Tiles.ForEach(x => x.Owned &= x.building.type == Building.Type.Castle);
        // The argument 2 becomes the counter-mission's TTL.
        M.GenerateEvent(2);
        Assert.Equal(Building.Type.Castle, s.Tiles.Find(x => x.ID == M.GetEvent().targetId).building.type);
        Mission counter = s.missions.Find(x => x.type == Mission.Type.Event);
        Assert.Equal(2, counter.TTL);

        // Losing the counter-mission keeps the event; winning a boss mission leaves it too.
        M.LoseEvent();
        Assert.True(M.HasEvent());
        M.WinMission(AddMission(Mission.Type.Boss, Mission.Place.Home, 5));
        M.WinEvent();
        Assert.True(M.HasEvent());
        // Winning the event's own counter-mission lets WinEvent clear it and leave a WinEvent
        // notification.
        M.WinMission(counter);
        M.WinEvent();
        Assert.False(M.HasEvent());
        Assert.Equal(Notification.Type.WinEvent, M.GetLastNotification().type);
    }

    [Fact]
    public void LoadGivesTheIconsBackAndNoEmptyEventOrDeal()
    {
        using var g = Start(true);
        SaveData data = Game.Save.saveData;
        // Saving, resetting the singleton and loading the same SaveData makes the state come back
        // from the file rather than from memory.
        M.SaveGame();
        SaveManager.ResetInstance();
        M.LoadGame(data);
        // Sprites are not in the file: the buildings get their Database icons back.
        Assert.All(Game.Save.Tiles, t => Assert.NotNull(t.building.icon));
        // An event or deal missing before the save must load as null, not as an empty object.
        Assert.Null(Game.Save.Event);
        Assert.Null(Game.Save.deal);
    }

    [Fact]
    public void TheSavesTutorialSwitchSilencesIt()
    {
        using var g = Start();
        Save s = Game.Save;
        // The option is held by the tutorial job's test.
        int notes = s.notifications.Count;
        // The switch lives on the Save itself. With it off, InfoChain leaves the notification
        // count unchanged.
        s.TutorialEnabled = false;
        Tutorial.InfoChain("hint", "text", false, TutorialStep.Servant.Basic);
        Assert.Equal(notes, s.notifications.Count);
    }
}
