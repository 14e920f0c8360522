using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules of the campaign core (SaveManager and the Save it keeps), on a game started from the main menu.</summary>
public class SaveRulesTests
{
    static SaveManager M => SaveManager.Instance;

    // New game through the menu; with campain, the island is laid out as on the first visit.
    static Game Start(bool campain = false)
    {
        var g = new Game("MainMenu");
        g.Do("click Canvas/Menu/NewGame", "type Canvas/NewGame/Name Alice", "click Canvas/NewGame/Start");
        if (campain) g.Do("load Campain");
        return g;
    }

    static PlaceProgress P(Mission.Place place) => M.GetPlaceProgress(place);

    static Mission AddMission(Mission.Type type, Mission.Place place, int ttl)
    {
        var m = new Mission("m", "d", new Reword(Reword.RewordType.GOLD, "g") { amount = 10 }) { type = type, place = place, TTL = ttl, ID = Game.Save.GetNextID(), enemies = new List<Unit>() };
        Game.Save.missions.Add(m);
        return m;
    }

    [Fact]
    public void ReputationJoinsAtFinishTurnsEnemyAtZeroAndDecidesTheCampaign()
    {
        using var g = Start();
        Assert.Equal(50, P(Mission.Place.Plains).Progress);
        Assert.False(M.CanAccessFaction());
        Assert.True(M.CanGoOnMissions(Mission.Place.Plains));

        P(Mission.Place.Plains).Progress = 95;
        M.WinBattleStory(Mission.Place.Plains);
        PlaceProgress plains = P(Mission.Place.Plains);
        Assert.True(plains.Win);
        Assert.Equal(Faction.Type.Player, plains.faction);
        Assert.True(M.CanAccessFaction());
        Assert.False(M.CanGoOnMissions(Mission.Place.Plains));
        Assert.True(M.CanGoOnMissions(Mission.Place.Home));
        // A decided island no longer moves.
        M.LoseBattleStory(Mission.Place.Plains);
        Assert.Equal(100, plains.Progress);

        P(Mission.Place.Snow).Progress = 5;
        M.LoseBattleStory(Mission.Place.Snow);
        Assert.True(P(Mission.Place.Snow).Lose);
        Assert.Equal(Faction.Type.Enemy, P(Mission.Place.Snow).faction);
        Assert.False(M.CanGoOnMissions(Mission.Place.Snow));

        // A won mission: +5 at its island, -3 at every other undecided one, the mission gone.
        Mission m = AddMission(Mission.Type.Regural, Mission.Place.Water, 5);
        M.WinMission(m);
        Assert.Equal(55, P(Mission.Place.Water).Progress);
        Assert.Equal(1, P(Mission.Place.Water).MissionsDone);
        Assert.Equal(47, P(Mission.Place.Desert).Progress);
        Assert.DoesNotContain(m, Game.Save.missions);
        m = AddMission(Mission.Type.Regural, Mission.Place.Water, 5);
        M.LoseMission(m);
        Assert.Equal(50, P(Mission.Place.Water).Progress);
        Assert.Equal(44, P(Mission.Place.Desert).Progress);
        M.DeacreaseRep(null);
        Assert.Equal(47, P(Mission.Place.Water).Progress);
        Assert.Equal(100, P(Mission.Place.Home).Progress);

        Assert.False(M.IsFactionDesided());
        P(Mission.Place.Water).faction = Faction.Type.Enemy;
        P(Mission.Place.Desert).faction = Faction.Type.Player;
        Assert.False(M.IsFactionDesided());
        P(Mission.Place.Vulcanic).faction = Faction.Type.Player;
        Assert.True(M.IsFactionDesided());
        Assert.True(M.CanGoOnMissions(Mission.Place.Snow));
        // Each enemy island gets one conquest mission.
        M.GetMissions();
        M.GetMissions();
        Assert.Equal(2, Game.Save.missions.FindAll(x => x.type == Mission.Type.Conquest).Count);

        Assert.False(M.CheckWin());
        P(Mission.Place.Snow).faction = Faction.Type.Player;
        P(Mission.Place.Water).faction = Faction.Type.Player;
        Assert.True(M.CheckWin());
        Assert.Contains("Gameover", g.Do("frames 1", "show Canvas/Title"));
    }

    [Theory]
    [InlineData(Reword.RewordType.GOLD)]
    [InlineData(Reword.RewordType.ITEM)]
    [InlineData(Reword.RewordType.SKILL)]
    [InlineData(Reword.RewordType.BUILDING)]
    [InlineData(Reword.RewordType.UNIT)]
    [InlineData(Reword.RewordType.TILE)]
    [InlineData(Reword.RewordType.KINGDOM)]
    [InlineData(Reword.RewordType.KINGDOM_TILE)]
    public void EachRewardTypeIsGiven(Reword.RewordType type)
    {
        using var g = Start(true);
        Save s = Game.Save;
        var r = new Reword(type, "r") { amount = 40, place = Mission.Place.Home };
        int gold = s.Gold, units = s.units.Count, present = M.GetPresentCount();
        CampainTileData wild = s.Tiles.Find(x => x.Present && !x.Owned);
        switch (type)
        {
            case Reword.RewordType.ITEM: r.item = new ItemJar("potion_small", 2); s.AddItem("potion_small"); break;
            case Reword.RewordType.SKILL: r.permission = new Permission("FireballAbility") { type = Permission.Type.SKILL }; break;
            case Reword.RewordType.BUILDING: r.permission = new Permission("Smithy") { type = Permission.Type.BUILDING }; break;
            case Reword.RewordType.UNIT: r.unit = new UnitPrefabs(s).MakeUnit(Unit.Type.Mage, 130); break;
            case Reword.RewordType.TILE: r.AdditionalIntId = 3; break;
            case Reword.RewordType.KINGDOM: r.place = Mission.Place.Desert; break;
            case Reword.RewordType.KINGDOM_TILE: r.X = wild.x; r.Y = wild.y; break;
        }
        M.AssignReword(r);
        Assert.Equal(type == Reword.RewordType.GOLD ? gold + 40 : gold, s.Gold);
        Assert.Equal(type == Reword.RewordType.UNIT ? units + 1 : units, s.units.Count);
        switch (type)
        {
            case Reword.RewordType.ITEM: Assert.Equal(3, s.items.Find(x => x.id == "potion_small").amount); break;
            case Reword.RewordType.SKILL:
            case Reword.RewordType.BUILDING: Assert.Contains(r.permission, s.permissions); break;
            case Reword.RewordType.UNIT: Assert.NotEqual(0, s.units[units].ID); break;
            case Reword.RewordType.TILE:
                Assert.Equal(present + 1, M.GetPresentCount());
                CampainTileData t = s.Tiles.Find(x => x.Returning);
                Assert.True(t.Owned);
                Assert.Equal(Building.Type.Empty, t.building.type);
                Assert.Equal(3, t.tileID);
                // With none fallen a wild tile becomes the plot; with no wild one either, nothing built is lost.
                s.Tiles.ForEach(x => x.Present = true);
                List<CampainTileData> wilds = s.Tiles.FindAll(x => x.building.type == Building.Type.Nothing);
                wilds.GetRange(1, wilds.Count - 1).ForEach(x => x.SetBuilding(new Building { type = Building.Type.Inn }));
                M.AssignReword(r);
                Assert.Equal(Building.Type.Empty, wilds[0].building.type);
                string built = string.Join(",", s.Tiles.ConvertAll(x => x.building.type));
                M.AssignReword(r);
                Assert.Equal(built, string.Join(",", s.Tiles.ConvertAll(x => x.building.type)));
                break;
            case Reword.RewordType.KINGDOM:
                Assert.Equal(Faction.Type.Player, P(Mission.Place.Desert).faction);
                Assert.True(P(Mission.Place.Desert).Win);
                Assert.True(M.CanAccessFaction());
                break;
            case Reword.RewordType.KINGDOM_TILE: Assert.True(wild.Owned); break;
        }
    }

    [Fact]
    public void TurnTicksCountdownsTtlsBlocksAndIncome()
    {
        using var g = Start(true);
        Save s = Game.Save;
        s.missions.Clear();
        Mission expiring = AddMission(Mission.Type.Regural, Mission.Place.Plains, 1);
        Mission lasting = AddMission(Mission.Type.Regural, Mission.Place.Snow, 3);
        Mission conquest = AddMission(Mission.Type.Conquest, Mission.Place.Water, 0);
        s.Event = new CampainEvent(CampainEvent.Type.TileDestroy, "raid", 2);
        Deal deal = s.deal = new Deal { TTL = 1 };
        CampainTileData tile = s.Tiles[0];
        tile.block = 2;
        P(Mission.Place.Desert).faction = Faction.Type.Player;
        int turns = s.Turns, next = s.TurnToNextEvent, gold = s.Gold;

        M.Turn();
        Assert.Equal(turns + 1, s.Turns);
        Assert.Equal(next - 1, s.TurnToNextEvent);
        Assert.Equal(1, s.Event.countdown);
        Assert.NotSame(deal, s.deal);
        Assert.DoesNotContain(expiring, s.missions);
        Assert.Equal(2, lasting.TTL);
        Assert.Contains(conquest, s.missions);
        Assert.Equal(1, tile.block);
        // 10 gold, and 10 more for each island that joined the player.
        Assert.Equal(gold + 20, s.Gold);
        Assert.Contains(s.notifications, x => x.type == Notification.Type.GoldSmall);
        Assert.Equal(1, P(Mission.Place.Desert).TimeInFaction);
        Assert.Equal(0, P(Mission.Place.Plains).TimeInFaction);
        Assert.All(s.placeProgress, x => { Assert.InRange(x.Units, 2, 8); Assert.InRange(x.Gold, 50, 502); });

        M.Turn();
        Assert.Equal(0, s.Event.countdown);
        Assert.Equal(0, tile.block);
        M.Turn();
        Assert.Equal(0, tile.block);
    }

    [Fact]
    public void EventsComeWhenDueAndEndByMissionOrBoss()
    {
        using var g = Start(true);
        Save s = Game.Save;
        s.TurnToNextEvent = 1;
        Assert.False(M.NeedMakeEvent());
        M.Turn();
        Assert.True(M.NeedMakeEvent());
        M.LoadIsland(Mission.Place.Snow);
        Assert.False(M.NeedMakeEvent());
        M.LoadIsland(Mission.Place.Home);

        M.GenerateEvent(4);
        Assert.True(M.HasEvent());
        CampainEvent e = M.GetEvent();
        Assert.Equal(4, e.countdown);
        CampainTileData target = s.Tiles.Find(x => x.ID == e.targetId);
        Assert.True(target.Present && target.Owned);
        Assert.Equal(Notification.Type.NewEvent, M.GetLastNotification().type);
        Mission counter = s.missions.Find(x => x.type == Mission.Type.Event);
        Assert.Equal(4, counter.TTL);
        Assert.False(M.NeedMakeEvent());

        // Losing the counter-mission keeps the event; winning a boss mission leaves it too.
        M.LoseEvent();
        Assert.True(M.HasEvent());
        M.WinMission(AddMission(Mission.Type.Boss, Mission.Place.Home, 5));
        M.WinEvent();
        Assert.True(M.HasEvent());
        M.WinMission(counter);
        M.WinEvent();
        Assert.False(M.HasEvent());
        Assert.Equal(Notification.Type.WinEvent, M.GetLastNotification().type);
        Assert.False(M.NeedMakeEvent());

        Assert.Equal(50, M.GetBossCost());
        M.AdBossEvent();
        M.IncBossBost();
        Assert.Equal(100, M.GetBossCost());
        Assert.Equal(CampainEvent.Type.AddBossFight, M.GetEvent().type);
        s.TurnToNextBossMission = 0;
        Assert.False(M.CanBuyBossMission());
        M.RemoveEvent();
        Assert.True(M.CanBuyBossMission());
    }

    [Fact]
    public void MoneyPermissionsAndTheSavesTutorialSwitch()
    {
        using var g = Start();
        Save s = Game.Save;
        Assert.True(M.HasMoney(s.Gold));
        Assert.False(M.HasMoney(s.Gold + 1));
        M.SubMoney(s.Gold + 30);
        Assert.Equal(0, s.Gold);

        // Plans are equal by id and type, whatever object holds them.
        Assert.False(s.CanRecrut(Unit.Type.Mage));
        M.AddPermission(new Permission("Temple") { type = Permission.Type.SKILL });
        Assert.False(s.CanRecrut(Unit.Type.Mage));
        M.AddPermission(new Permission("Temple") { type = Permission.Type.BUILDING, sort = 3 });
        M.AddPermission(new Permission("Temple") { type = Permission.Type.BUILDING });
        Assert.True(s.CanRecrut(Unit.Type.Mage));
        Assert.True(M.CanBuild("Temple"));
        Assert.Equal(2, s.permissions.FindAll(x => x.id == "Temple").Count);

        // The save's own tutorial switch silences it too (the option is held by the tutorial job's test).
        int notes = s.notifications.Count;
        s.TutorialEnabled = false;
        Tutorial.InfoChain("hint", "text", false, TutorialStep.Servant.Basic);
        Assert.Equal(notes, s.notifications.Count);
    }

    [Fact]
    public void SaveWrittenAndReadBackGivesTheSameState()
    {
        using var g = Start(true);
        Save s = Game.Save;
        M.Turn();
        M.AddMoney(77);
        M.GenerateEvent(3);
        s.deal = new Deal { TTL = 2, amount = 70, reword = new Reword(Reword.RewordType.GOLD, "g") { amount = 5 } };
        s.Tiles[1].block = 2;
        s.Tiles[1].Set("Gold", 120);
        M.SetFlag("first_peaceful");
        Tutorial.NoticeEvent("start");
        P(Mission.Place.Snow).Progress = 80;
        M.GetMissions();
        M.SaveGame();
        string before = JsonUtility.ToJson(s);
        int notes = s.notifications.Count;
        SaveData data = s.saveData;

        SaveManager.ResetInstance();
        Assert.False(M.GameIsLoaded());
        M.LoadGame(data);
        Assert.NotSame(s, Game.Save);
        Assert.Equal(before, JsonUtility.ToJson(Game.Save));
        Assert.True(M.HasFlag("first_peaceful"));
        Assert.Equal(3, M.GetEvent().countdown);
        Assert.Equal(120, Game.Save.Tiles[1].GetInt("Gold"));
        // Sprites are not in the file: the buildings get their Database icons back.
        Assert.All(Game.Save.Tiles, t => Assert.NotNull(t.building.icon));
        Assert.Equal(notes, Game.Save.notifications.Count);
        Tutorial.NoticeEvent("start");
        Assert.Equal(notes, Game.Save.notifications.Count);

        // Without an event or deal they come back absent, not as empty objects.
        M.RemoveEvent();
        M.ResetDeal();
        M.SaveGame();
        SaveManager.ResetInstance();
        M.LoadGame(data);
        Assert.Null(Game.Save.Event);
        Assert.Null(Game.Save.deal);
    }
}
