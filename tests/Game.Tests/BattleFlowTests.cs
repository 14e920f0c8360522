using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Battle jobs 31-36: end turn and the enemy turn, items, peaceful solution, win and loss, exit menu, panels.</summary>
public class BattleFlowTests
{
    static readonly string[] Deploy = { "click Map/Tile_0_0", "click Map/Tile_1_0", "click Map/Tile_2_0", "click Map/Tile_3_0", "wait 2" };

    // A new campaign with its first mission claimed and the units chosen in the attack window.
    static string[] Campaign(params string[] units) => new[] {
        "click Canvas/Menu/NewGame", "type Canvas/NewGame/Name Hero", "click Canvas/NewGame/Start", "load Campain", "frames 3",
        "click Notification/OKButton", "click GUI/MissionsButton", "frames 2", "click Windows/MissionsWindow/MissionPanel/Mission/ClaimButton", "frames 2" }
        .Concat(units.Select(u => "click UnitList/Units/" + u)).ToArray();

    static TileControl Tile(int x, int y) => GameMaster.getInstance().GetComponent<MapLoader>().mapDict[x + "," + y];

    static string Mesh(UnitControl u) => "Map/Tile_" + u.tile.x + "_" + u.tile.y + "/Unit/" + u.name + "/Mesh";

    static UnitControl[] Units(string party) => GameObject.FindGameObjectsWithTag("Unit").Select(go => go.GetComponent<UnitControl>())
        .Where(u => u.party == party && u.Health > 0).ToArray();

    // Runs the enemy turn until the End turn button is back (at most two minutes of game time).
    static void WaitPlayerTurn(Game g)
    {
        for (int i = 0; i < 40 && !g.Do("show Canvas").Contains("NextTurn"); i++) g.Do("wait 3");
    }

    [Fact]
    public void EndTurnRunsTheEnemyAndReturnsWithPointsAndEffectsTicked()
    {
        using var g = new Game("Combat");
        Game.Save.AddItem("scroll_attack_1", 1);
        g.Do("frames 3", "key Space", "click Map/Tile_0_0", "click Map/Tile_1_0", "key Space");
        Assert.True(UnitManager.getInstance().DeployingUnits()); // Space while deploying changes nothing
        g.Do("click Map/Tile_2_0", "click Map/Tile_3_0", "wait 2");
        Assert.All(Units("player"), u => Assert.Equal(u.MaxPoints, u.Points));
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_attack_1");
        UnitControl selected = UnitManager.getInstance().getSelectedUnit();
        var before = Units("enemy").Select(u => u.tile).ToArray();
        Assert.Contains("Canvas/Effects/BaseBonusEffect/Cooldown: \"2\"", g.Do("frames 1", "show Canvas/Effects"));

        string enemyTurn = g.Do("key Space", "wait 1", "show Canvas");
        Assert.DoesNotContain("NextTurn", enemyTurn);
        Assert.Equal(GameMaster.ENEMY, GameMaster.getInstance().playerTurn);
        g.Do("key Space"); // not the player's turn: ignored
        WaitPlayerTurn(g);

        Assert.Equal(GameMaster.PLAYER, GameMaster.getInstance().playerTurn);
        Assert.NotEqual(before, Units("enemy").Select(u => u.tile).ToArray());
        Assert.All(Units("player"), u => Assert.Equal(u.MaxPoints, u.Points));
        Assert.All(Units("enemy"), u => Assert.True(u.AIProcessed));
        g.Do("press Canvas/HUD/UnitList/Units/UnitPanel(Clone)#" + (Units("player").ToList().IndexOf(selected) + 1) + "/Select Click");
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
        Assert.Equal(8, u.Health);
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_defense");
        Assert.Equal(defense + 20, u.Defense);
        Assert.Equal(u.MaxPoints - 2, u.Points);
        Assert.DoesNotContain("Inventory", g.Do("show Canvas"));

        // A targeted skill item waits for its target; Escape cancels without cost.
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_fireball");
        Assert.True(UnitManager.getInstance().IsTargetingAbility());
        g.Do("key Escape");
        Assert.False(UnitManager.getInstance().IsTargetingAbility());
        Assert.Equal(2, Game.Save.items.Find(i => i.id == "scroll_fireball").amount);
        Assert.Equal(u.MaxPoints - 2, u.Points);

        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/scroll_fireball", "click Map/Tile_5_5", "wait 2");
        Assert.Equal("potion_small:1 scroll_defense:1 scroll_fireball:1", string.Join(" ", Game.Save.items.Select(i => i.id + ":" + i.amount)));
        Assert.Equal(u.MaxPoints - 3, u.Points);

        u.Points = 0; // no points left: the item is refused
        g.Do("click Canvas/Actions/Items", "click Canvas/Inventory/Items/potion_small");
        Assert.Equal(1, Game.Save.items.Find(i => i.id == "potion_small").amount);
    }

    [Fact]
    public void PeacefulGoldWinsOnlyWhenAffordable()
    {
        using var g = new Game("MainMenu");
        g.Do(Campaign("unit_2", "unit_3"));
        g.Do("click Windows/AttackWindow/AttackButton", "wait 3");
        int cost = GameMaster.getInstance().peacefulSolution.goldAmount;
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
        Game.Save.missions.ForEach(m => m.reword = new Reword(Reword.RewordType.ITEM, "potion") { item = new ItemJar("potion_big", 1) });
        g2.Do("click Windows/AttackWindow/AttackButton", "wait 3");
        Assert.Contains("Canvas/Peaceful/Map: [button]", g2.Do("show Canvas/Peaceful"));
        cost = GameMaster.getInstance().peacefulSolution.goldAmount;
        string won = g2.Do("click Canvas/Peaceful/Gold", "wait 1", "show Canvas");
        Assert.Contains("Canvas/Win/Text: \"Victory!\"", won);
        Assert.Equal(2000 - cost + 10, Game.Save.Gold); // the price, then the turn's income
        Assert.Equal("map:1 potion_big:1", string.Join(" ", Game.Save.items.Select(i => i.id + ":" + i.amount)));
    }
}
