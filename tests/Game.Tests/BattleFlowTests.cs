/*
 * Plays whole battles through Game command strings and checks both the rendered Canvas text and
 * the state kept in GameMaster and the static Game.Save. Deploy and Campaign are reusable command
 * lists: one places four units on row 0, the other starts a campaign up to the attack window with
 * the chosen units. Units and Tile read the live scene directly. WaitPlayerTurn polls until the
 * player's End turn button is back. Tests that need a second scenario open another Game within the
 * same method, and both are disposed when the method ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Battle jobs 31-36: end turn and the enemy turn, items, peaceful solution, win and loss, exit menu, panels.</summary>
public class BattleFlowTests
{
    /// <summary>
    /// The four deploy clicks go left to right along row 0. Later tests rely on this order to find
    /// a unit's panel as UnitPanel(Clone)#x+1.
    /// </summary>
    static readonly string[] Deploy = { "click Map/Tile_0_0", "click Map/Tile_1_0", "click Map/Tile_2_0", "click Map/Tile_3_0", "wait 2" };

    // A new campaign with its first mission claimed and the units chosen in the attack window.
    static string[] Campaign(params string[] units) => new[] {
        "click Canvas/Menu/NewGame", "type Canvas/NewGame/Name Hero", "click Canvas/NewGame/Start", "load Campain", "frames 3",
        "click Notification/OKButton", "click GUI/MissionsButton", "frames 2", "click Windows/MissionsWindow/MissionPanel/Mission/ClaimButton", "frames 2" }
        .Concat(units.Select(u => "click UnitList/Units/" + u)).ToArray();

    /// <summary>
    /// MapLoader keys its tiles by "x,y".
    /// </summary>
    static TileControl Tile(int x, int y) => GameMaster.getInstance().GetComponent<MapLoader>().mapDict[x + "," + y];

    /// <summary>
    /// The path includes the unit's current tile, so it must be built after the unit's last move.
    /// </summary>
    static string Mesh(UnitControl u) => "Map/Tile_" + u.tile.x + "_" + u.tile.y + "/Unit/" + u.name + "/Mesh";

    /// <summary>
    /// Dead units can still carry the Unit tag, so the Health &gt; 0 filter keeps only living ones.
    /// </summary>
    static UnitControl[] Units(string party) => GameObject.FindGameObjectsWithTag("Unit").Select(go => go.GetComponent<UnitControl>())
        .Where(u => u.party == party && u.Health > 0).ToArray();

    // Runs the enemy turn until the End turn button is back (at most two minutes of game time).
    static void WaitPlayerTurn(Game g)
    {
        // The loop stops as soon as NextTurn shows in the Canvas text. If the button never comes
        // back, it returns quietly after the 40th poll and the caller's asserts fail instead.
        for (int i = 0; i < 40 && !g.Do("show Canvas").Contains("NextTurn"); i++) g.Do("wait 3");
    }

    [Fact]
    public void EndTurnRunsTheEnemyAndReturnsWithPointsAndEffectsTicked()
    {
        using var g = new Game("Combat");
        // The item is added before the scene's first frames, so it is already in the inventory
        // when the battle opens.
        Game.Save.AddItem("scroll_attack_1", 1);
        g.Do("frames 3", "key Space", "click Map/Tile_0_0", "click Map/Tile_1_0", "key Space");
        Assert.True(UnitManager.getInstance().DeployingUnits()); // Space while deploying changes nothing
        g.Do("click Map/Tile_2_0", "click Map/Tile_3_0", "wait 2");
        Assert.All(Units("player"), u => Assert.Equal(u.MaxPoints, u.Points));
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_attack_1");
        UnitControl selected = UnitManager.getInstance().getSelectedUnit();
        var before = Units("enemy").Select(u => u.tile).ToArray();
        // The attack scroll's bonus effect starts with a cooldown of 2.
        Assert.Contains("Canvas/Effects/BaseBonusEffect/Cooldown: \"2\"", g.Do("frames 1", "show Canvas/Effects"));

        // Space ends the player's turn, so the End turn button must vanish and the turn must pass
        // to the enemy.
        string enemyTurn = g.Do("key Space", "wait 1", "show Canvas");
        Assert.DoesNotContain("NextTurn", enemyTurn);
        Assert.Equal(GameMaster.ENEMY, GameMaster.getInstance().playerTurn);
        g.Do("key Space"); // not the player's turn: ignored
        WaitPlayerTurn(g);

        Assert.Equal(GameMaster.PLAYER, GameMaster.getInstance().playerTurn);
        // At least one enemy tile differs from the snapshot, so the AI moved someone.
        Assert.NotEqual(before, Units("enemy").Select(u => u.tile).ToArray());
        Assert.All(Units("player"), u => Assert.Equal(u.MaxPoints, u.Points));
        Assert.All(Units("enemy"), u => Assert.True(u.AIProcessed));
        // Player units did not move, so the tile x still matches the deploy column, and the panel
        // index is x + 1.
        g.Do("click Canvas/HUD/UnitList/Units/UnitPanel(Clone)#" + (selected.tile.x + 1) + "/Select"); // panels in deploy order
        // The scroll's effect ticked from 2 down to 1 during the turn change.
        Assert.Contains("Canvas/Effects/BaseBonusEffect/Cooldown: \"1\"", g.Do("frames 1", "show Canvas/Effects"));
    }

    [Fact]
    public void ItemsHealAddEffectsAndCastEachForAnItemAndAPoint()
    {
        using var g = new Game("Combat");
        foreach (string id in new[] { "potion_small", "scroll_defense", "scroll_fireball" }) Game.Save.AddItem(id, 2);
        g.Do("frames 3");
        g.Do(Deploy);
        UnitControl u = UnitManager.getInstance().getSelectedUnit();
        u.Health = 3;
        int defense = u.Defense;

        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/potion_small");
        // The small potion takes the unit from 3 to 8 health.
        Assert.Equal(8, u.Health);
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_defense");
        Assert.Equal(defense + 20, u.Defense);
        // Each item used so far has cost one point, so two items leave MaxPoints - 2.
        Assert.Equal(u.MaxPoints - 2, u.Points);
        // The inventory closes after each use, which is why every step reopens it through
        // Canvas/Actions/Items.
        Assert.DoesNotContain("Inventory", g.Do("show Canvas"));

        // A targeted skill item waits for its target; Escape cancels without cost.
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_fireball");
        Assert.True(UnitManager.getInstance().IsTargetingAbility());
        g.Do("key Escape");
        Assert.False(UnitManager.getInstance().IsTargetingAbility());
        // The cancelled fireball scroll was not consumed.
        Assert.Equal(2, Game.Save.items.Find(i => i.id == "scroll_fireball").amount);
        Assert.Equal(u.MaxPoints - 2, u.Points);

        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_fireball", "click Map/Tile_5_5", "wait 2");
        // Each of the three items was used once from a stock of 2.
        Assert.Equal("potion_small:1 scroll_defense:1 scroll_fireball:1", string.Join(" ", Game.Save.items.Select(i => i.id + ":" + i.amount)));
        // The fireball scroll took the third point.
        Assert.Equal(u.MaxPoints - 3, u.Points);

        u.Points = 0; // no points left: the item is refused
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/potion_small");
        Assert.Equal(1, Game.Save.items.Find(i => i.id == "potion_small").amount);
    }

    [Fact]
    public void ItemBonusesOfDifferentAndOfTheSameStatAreAllKept()
    {
        using var g = new Game("Combat");
        foreach (string id in new[] { "scroll_defense", "potion_points", "scroll_attack_1" }) Game.Save.AddItem(id, 2);
        g.Do("frames 3");
        g.Do(Deploy);
        UnitControl u = UnitManager.getInstance().getSelectedUnit();
        int attack = u.AttackHit, defense = u.Defense, points = u.MaxPoints;

        // Using scroll_attack_1 twice must stack, so attack rises by 2 in total. Defense rises by
        // 20 from scroll_defense and MaxPoints by 1 from potion_points.
        foreach (string id in new[] { "scroll_defense", "potion_points", "scroll_attack_1", "scroll_attack_1" })
            g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/" + id);
        Assert.Equal((attack + 2, defense + 20, points + 1), (u.AttackHit, u.Defense, u.MaxPoints));
    }

    [Fact]
    public void PeacefulGoldWinsOnlyWhenAffordable()
    {
        using var g = new Game("MainMenu");
        g.Do(Campaign("unit_2", "unit_3"));
        g.Do("click Windows/AttackWindow/AttackButton", "wait 3");
        int cost = GameMaster.getInstance().peacefulSolution.goldAmount;
        // The starting gold cannot pay the price, so the Peaceful panel must be missing both
        // before and after deploy.
        Assert.True(cost > Game.Save.Gold);
        Assert.DoesNotContain("Peaceful", g.Do("show Canvas"));
        g.Do("click Map/Tile_0_0", "click Map/Tile_1_0", "wait 2");
        Assert.Contains("Canvas/Actions/Items", g.Do("show Canvas"));
        Assert.DoesNotContain("Peaceful", g.Do("show Canvas"));

        // With the gold (and a map) the next battle offers both; paying wins at once.
        using var g2 = new Game("MainMenu");
        g2.Do(Campaign("unit_2", "unit_3"));
        Game.Save.Gold = 2000;
        Game.Save.AddItem("map", 1);
        // Every mission's reward is replaced, so whichever mission was claimed pays one
        // potion_big.
        Game.Save.missions.ForEach(m => m.reword = new Reword(Reword.RewordType.ITEM, "potion") { item = new ItemJar("potion_big", 1) });
        g2.Do("click Windows/AttackWindow/AttackButton", "wait 3");
        // Holding a map item adds the Map choice to the panel next to Gold.
        Assert.Contains("Canvas/Peaceful/Map: [button]", g2.Do("show Canvas/Peaceful"));
        cost = GameMaster.getInstance().peacefulSolution.goldAmount;
        string won = g2.Do("click Canvas/Peaceful/Gold", "wait 1", "show Canvas");
        Assert.Contains("Canvas/Win/Text: \"Victory!\"", won);
        Assert.Equal(2000 - cost + 10, Game.Save.Gold); // the price, then the turn's income
        // Paying with gold did not use up the map, and the reward item was added to the inventory.
        Assert.Equal("map:1 potion_big:1", string.Join(" ", Game.Save.items.Select(i => i.id + ":" + i.amount)));
    }

    [Theory]
    [InlineData(Reword.RewordType.GOLD)]
    [InlineData(Reword.RewordType.ITEM)]
    [InlineData(Reword.RewordType.KINGDOM)]
    public void WinAppliesTheRewardSkillPointsStatisticsReputationAndReturns(Reword.RewordType type)
    {
        using var g = new Game("MainMenu");
        g.Do(Campaign("unit_1", "unit_2"));
        // Every mission gets the same reward, so the claimed one surely pays it. The reward is 90
        // gold, one potion_big, or a kingdom on Snow, depending on type.
        Game.Save.missions.ForEach(m => m.reword = new Reword(type, "r") { amount = 90, item = new ItemJar("potion_big", 1), place = Mission.Place.Snow });
        int missions = Game.Save.missions.Count;
        // Each island's progress is captured before the battle so the reputation gain can be found
        // afterwards.
        var rep = Game.Save.placeProgress.ToDictionary(p => p.place, p => p.Progress);
        g.Do("click Windows/AttackWindow/AttackButton", "wait 3", "click Map/Tile_0_0", "click Map/Tile_1_0", "wait 1");
        // The console command win_battle ends the battle as a victory without any fighting.
        string end = g.Do("click Canvas/ConsoleButton", "type Canvas/Console/Input win_battle", "wait 1", "show Canvas/Win");
        Assert.Contains("Canvas/Win/Text: \"Victory!\"", end);
        Save s = Game.Save;
        Assert.Equal(missions - 1, s.missions.Count);
        // Tracing the amounts: GOLD gives 100 + 90 + 10 = 200, ITEM gives 100 + 10 = 110, and
        // KINGDOM gives 120.
        Assert.Equal(type == Reword.RewordType.GOLD ? 200 : type == Reword.RewordType.KINGDOM ? 120 : 110, s.Gold); // 100 + reward + income (more with a kingdom)
        Assert.Equal(type == Reword.RewordType.ITEM, s.items.Exists(i => i.id == "potion_big"));
        Assert.Equal(type == Reword.RewordType.KINGDOM, s.GetPlaceProgress(Mission.Place.Snow).Win);
        Assert.Equal(2, s.units.Count(u => u.UnitPrefab.skillPoints == 1)); // the two that fought
        // The Important unit is one of the two counted above, so it fought and earned its skill
        // point.
        Assert.Equal(1, s.units.Find(u => u.Important).UnitPrefab.skillPoints);
        Assert.Equal((1, 1, 0), (s.statistics.Battles, s.statistics.WinBattles, s.statistics.LostBattles));
        Assert.True(s.lastBattleWon);
        Assert.Contains(s.placeProgress, p => !p.PlayerCapital && p.Progress > rep[p.place]); // the mission's island
        // Continue leaves the battle, and the gold label there must match the saved gold.
        Assert.Contains("GUI/Gold: \"" + s.Gold + "\"", g.Do("click Canvas/Win/Continue", "wait 2", "show GUI/Gold"));
    }

    [Fact]
    public void SurrenderLosesTheBattleAndItsUnitsOrTheGameWithTheKing()
    {
        using var g = new Game("MainMenu");
        g.Do(Campaign("unit_2", "unit_3"));
        int missions = Game.Save.missions.Count;
        var rep = Game.Save.placeProgress.ToDictionary(p => p.place, p => p.Progress);
        g.Do("click Windows/AttackWindow/AttackButton", "wait 3", "click Map/Tile_0_0", "click Map/Tile_1_0", "wait 1");
        // Escape opens the exit menu with Surrender, and a second Escape closes it again.
        Assert.Contains("Canvas/ExitMenu/Surrender: [button]", g.Do("key Escape", "show Canvas/ExitMenu"));
        Assert.DoesNotContain("ExitMenu", g.Do("key Escape", "show Canvas"));
        // The Menu action opens the same exit menu, and surrendering must also close it.
        string end = g.Do("click Canvas/Actions/Menu", "click Canvas/ExitMenu/Surrender", "wait 2", "show Canvas");
        Assert.Contains("Canvas/Lose/Text: \"Defeat!\"", end);
        Assert.DoesNotContain("ExitMenu", end);
        Save s = Game.Save;
        Assert.Equal((1, 0, 1), (s.statistics.Battles, s.statistics.WinBattles, s.statistics.LostBattles));
        Assert.False(s.lastBattleWon);
        Assert.Equal(missions - 1, s.missions.Count);
        // At least one island lost more than 3 progress.
        Assert.Contains(s.placeProgress, p => p.Progress < rep[p.place] - 3); // the mission's island, more than the others
        g.Do("click Canvas/Lose/Continue", "wait 2");
        // After the loss only the King remains, so the units that fought are gone from the save.
        Assert.Equal("King", Assert.Single(Game.Save.units).UnitPrefab.name);
        Assert.Contains("GUI/Gold", g.Do("show GUI"));

        using var g2 = new Game("MainMenu");
        g2.Do(Campaign("unit_1"));
        // With unit_1 as the only fighter, surrender ends the whole game instead of just the
        // battle.
        g2.Do("click Windows/AttackWindow/AttackButton", "wait 3", "click Map/Tile_0_0", "wait 1", "key Escape", "click Canvas/ExitMenu/Surrender", "wait 1");
        Assert.Contains("Canvas/Title: \"Gameover\"", g2.Do("show Canvas"));
    }

    [Fact]
    public void ReloadRestartsTheSameBattleAndItsEndReturnsToItsScene()
    {
        using var g = new Game("Combat");
        g.Do("frames 3");
        g.Do(Deploy);
        // Each entry is party, name and health/max. The list is sorted so the order in which units
        // are looked up does not matter.
        string States() => string.Join(",", Units("player").Concat(Units("enemy")).Select(u => u.party + u.name + u.Health + "/" + u.MaxHealth).OrderBy(n => n));
        string start = States();
        // On each side one unit is hurt by 5 and another is hit for 1000 so that it dies.
        foreach (string party in new[] { "player", "enemy" }) { Units(party)[0].Hit(5); Units(party)[1].Hit(1000); }
        g.Do("wait 2", "click Canvas/Actions/Menu", "click Canvas/ExitMenu/Reload", "wait 1");
        // Reload returns to deployment with 4 units to place. The 4 enemies are back, and no
        // player unit is on the map yet.
        Assert.Contains("Canvas/Deploy/Left: \"4\"", g.Do("show Canvas/Deploy"));
        Assert.Equal(4, Units("enemy").Length);
        Assert.Empty(Units("player"));
        g.Do(Deploy);
        Assert.Equal(start, States()); // the hurt and the killed of both sides back as they began
        g.Do("click Canvas/ConsoleButton", "type Canvas/Console/Input lost_battle", "wait 2", "click Canvas/Lose/Continue", "wait 1");
        string tree = g.Do("tree", "show Canvas/Title");
        Assert.DoesNotContain("Map", tree);
        // A battle opened straight from the Combat scene returns to its QuickBattle title screen,
        // where no Map object exists.
        Assert.Contains("Canvas/Title: \"QuickBattle\"", tree);

        // A campaign battle reloads as itself: its deploy, its enemies, its mission; its end returns to Campain.
        using var g2 = new Game("MainMenu");
        g2.Do(Campaign("unit_2"));
        g2.Do("click Windows/AttackWindow/AttackButton", "wait 3", "click Map/Tile_0_0", "wait 1");
        start = States();
        int missions = Game.Save.missions.Count;
        Units("player")[0].Hit(5);
        g2.Do("key Escape", "click Canvas/ExitMenu/Reload", "wait 1");
        // The campaign battle deployed only unit_2, so after reload one unit is left to place.
        Assert.Contains("Canvas/Deploy/Left: \"1\"", g2.Do("show Canvas/Deploy"));
        g2.Do("click Map/Tile_0_0", "wait 1");
        Assert.Equal(start, States());
        Units("player")[0].Hit(5);
        float hurt = Units("player")[0].Health;
        g2.Do("click Canvas/ConsoleButton", "type Canvas/Console/Input win_battle", "wait 1", "click Canvas/Win/Continue", "wait 2");
        // The win after the reload still removes the claimed mission.
        Assert.Equal(missions - 1, Game.Save.missions.Count);
        Assert.Contains(Game.Save.units, u => u.UnitState.health == hurt); // the save's unit keeps the reloaded fight's result
        Assert.Contains("GUI/Gold", g2.Do("show GUI"));
    }

    [Fact]
    public void EnemyAiCastsAFireballOnClusteredUnits()
    {
        using var g = new Game("MainMenu");
        // The prefabs build the battle directly, without a campaign.
        var up = new UnitPrefabs(null);
        var players = Enumerable.Range(0, 4).Select(i => up.MakeUnit(Unit.Type.Soldier, 100)).ToList();
        // The battle is queued before Combat loads. Four soldiers stand against one Mage enemy.
        BattleRunner.AddBattle(new Battle(new Party(players), new Party(new System.Collections.Generic.List<Unit> { up.MakeEnemy(Unit.Type.Mage, Unit.EnemyType.None) })));
        g.Do("load Combat", "frames 3");
        g.Do(Deploy);
        UnitControl mage = Units("enemy")[0];
        mage.Teleport(Tile(2, 6)); // far from a hit, within the fireball's range
        // Space ends the turn and starts the mage's AI.
        g.Do("key Space");
        WaitPlayerTurn(g);
        // A cooldown above zero shows the Fireball was cast during the enemy turn.
        Assert.True(mage.abilities.Find(a => a.GetID() == "FireballAbility").GetCooldown(mage) > 0);
        // At least three hurt players after one enemy with one turn shows a single blast hitting
        // the four deployed units bunched on row 0.
        Assert.True(Units("player").Count(u => u.Health < u.MaxHealth) >= 3); // one blast, several hurt
    }

    [Fact]
    public void PanelsShowTheHoveredUnitTheSelectedUnitsEffectsAndAbilitiesAndOnePerUnit()
    {
        using var g = new Game("Combat");
        g.Do("frames 3");
        g.Do(Deploy);
        // One line ending in /Select per unit panel must give exactly 4 panels for the 4 deployed
        // units.
        Assert.Equal(4, g.Do("tree Canvas/HUD/UnitList/Units").Split('\n').Count(l => l.EndsWith("/Select")));
        UnitControl enemy = Units("enemy")[0];
        string hover = g.Do("hover " + Mesh(enemy), "frames 1", "show Canvas/HoverInfo");
        Assert.Contains("Canvas/HoverInfo/Panel/Name: \"" + enemy.name + "\"", hover);
        Assert.Contains("Canvas/HoverInfo/Panel/Attack: \"" + enemy.AttackHit + "\"", hover);
        Assert.Contains("Canvas/HoverInfo/Panel/Defense: \"" + enemy.Defense + "%\"", hover);
        // Leaving the mesh must clear the hover panel.
        Assert.DoesNotContain("Panel", g.Do("leave " + Mesh(enemy), "frames 1", "show Canvas/HoverInfo"));

        // The test picks the rightmost deployed unit that has abilities. If none of them has any,
        // Last throws.
        int x = Enumerable.Range(0, 4).Last(i => Tile(i, 0).unit.abilities.Count > 0); // panels in deploy order
        UnitControl third = Tile(x, 0).unit;
        g.Do("click Canvas/HUD/UnitList/Units/UnitPanel(Clone)#" + (x + 1) + "/Select", "frames 1");
        Assert.Same(third, UnitManager.getInstance().getSelectedUnit());
        Assert.Contains("Canvas/Selected/Panel/Name: \"" + third.name + "\"", g.Do("show Canvas/Selected"));
        string abilities = g.Do("show Canvas/Abilities");
        Assert.All(third.abilities, a => Assert.Contains("Canvas/Abilities/" + a.GetID(), abilities));
        // Hovering an ability button must bring up its tooltip.
        Assert.Contains("tooltip", g.Do("hover Canvas/Abilities/" + third.abilities[0].GetID(), "frames 1", "show Canvas"));
    }
}
