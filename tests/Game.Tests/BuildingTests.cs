/*
 * Checks the campaign's buildings by playing a new game from the main menu and clicking the island
 * and its windows. Results are read from both the shown text and the Save reached through
 * Game.Save. Camp starts each test from the same fresh campaign with 100 gold, and Cheat drives
 * the in-game console for set-ups the screens cannot reach quickly. Most tests act and assert on
 * gold, items or units. They then change Game.Save directly to force the refused case and assert
 * that nothing moved. The last test leaves for a battle to check the edited unit's weapon type
 * there.
 */
using System.Linq;
using HeroEditor.Common.Enums;
using Xunit;

/// <summary>Campaign buildings: recruit, heal, trade, mine, guild, upgrade, trader deal, unit look.</summary>
public class BuildingTests
{
    internal static Game Camp()
    {
        var g = new Game("MainMenu");
        g.Do("click Canvas/Menu/NewGame", "type Canvas/NewGame/Name Bob", "click Canvas/NewGame/Start", "frames 3", "load Campain");
        return g;
    }

    internal static string Cheat(Game g, string command) =>
        g.Do("click Canvas/ConsoleButton", "type Canvas/Console/Input " + command, "click Canvas/ConsoleButton");

    /// <summary>
    /// Find returns the first tile with that building, or null when the island has none.
    /// </summary>
    static CampainTileData TileOf(Building.Type type) => Game.Save.Tiles.Find(t => t.building.type == type);
    /// <summary>
    /// Items are counted by amount rather than by stack, so two potions of one kind count as two.
    /// </summary>
    static int ItemCount() => Game.Save.items.Sum(i => i.amount);
    static string Gold(Game g) => g.Do("show GUI/Gold");

    [Fact]
    public void Recruit_PaysAddsUnitAndBlocksVillage_NotWithoutGold()
    {
        using var g = Camp();
        g.Do("click Island/Village", "click Windows/RecrutWindow/Content/Units/unit_1");
        // The cost is the text between the first pair of quotes in the shown line.
        int cost = int.Parse(g.Do("show Windows/RecrutWindow/Cost").Split('"')[1]);
        g.Do("click Windows/RecrutWindow/RecrutButton");
        // A new game starts with three units, so a successful recruit makes four.
        Assert.Equal(4, Game.Save.units.Count);
        Assert.Equal(100 - cost, Game.Save.Gold);
        Assert.Contains("\"" + (100 - cost) + "\"", Gold(g));
        Assert.Contains("Island/Village/Blocked", g.Do("tree Island/Village"));
        Assert.Contains("RecrutButton: [button disabled]", g.Do("click Island/Village", "show Windows/RecrutWindow"));
        // The recruit click lands on a disabled button and adds nobody before the turn is skipped.
        g.Do("click Windows/RecrutWindow/RecrutButton", "click Windows/RecrutWindow/CloseButton", "click GUI/SkipTurnButton");
        Assert.Equal(4, Game.Save.units.Count);

        // With 5 gold the recruit cannot be paid, so the button stays disabled and the click adds
        // nobody.
        Game.Save.Gold = 5;
        Assert.Contains("RecrutButton: [button disabled]", g.Do("click Island/Village", "show Windows/RecrutWindow"));
        g.Do("click Windows/RecrutWindow/RecrutButton");
        Assert.Equal(4, Game.Save.units.Count);
    }

    [Fact]
    public void Heal_ListsWounded_PaysHalfMissingTimesThree_NoPanelWhenNone()
    {
        using var g = Camp();
        Assert.Contains("Nobody is wounded.", g.Do("click Island/Infirmary", "show Windows/HealWindow"));
        g.Do("click Windows/HealWindow/CloseButton");
        Unit a = Game.Save.units[1], b = Game.Save.units[2];
        // Both units lose 10 health, so each heal costs 10 / 2 × 3 = 15 gold, the figure shown for
        // the first entry in the list.
        a.UnitState.health = a.UnitPrefab.health - 10;
        b.UnitState.health = b.UnitPrefab.health - 10;
        string shown = g.Do("click Island/Infirmary", "show Windows/HealWindow");
        Assert.Contains("unit_1", shown);
        Assert.Contains("Cost: \"15\"", shown);
        g.Do("click Windows/HealWindow/Content/HealButton");
        Assert.Equal(85, Game.Save.Gold);
        // One heal treats one unit; the other stays wounded, and unit_1 leaves the list.
        Assert.Equal(1, Game.Save.units.Count(u => u.UnitState.health < u.UnitPrefab.health));
        Assert.DoesNotContain("unit_1", g.Do("show Windows/HealWindow"));

        Game.Save.Gold = 14;
        // 14 is one short of the 15 a heal costs, so the button is disabled and gold stays
        // unchanged.
        Assert.Contains("HealButton: [button disabled]", g.Do("click Windows/HealWindow/CloseButton", "click Island/Infirmary", "show Windows/HealWindow"));
        g.Do("click Windows/HealWindow/Content/HealButton");
        Assert.Equal(14, Game.Save.Gold);
        Game.Save.Gold = 15;
        // Exactly 15 gold heals the last wounded unit and leaves none.
        g.Do("click Windows/HealWindow/Content/Units/unit_0", "click Windows/HealWindow/Content/HealButton");
        Assert.Contains("Nobody is wounded.", g.Do("show Windows/HealWindow"));
        Assert.Equal(0, Game.Save.Gold);
    }

    [Fact]
    public void Trade_BuyAndSell_MoveGoldBothWays_RefusedWhenEitherSideIsShort()
    {
        using var g = Camp();
        g.Do("click Island/Inn", "click Windows/TraderWindow/Trader/potion_small", "click Windows/TraderWindow/Trader/potion_big");
        string shown = g.Do("show Windows/TraderWindow");
        // Buying both potions moves 55 from the player's 100 to the trader, and 45 + 205 shows the
        // two sides sum to 250.
        Assert.Contains("PlayerGold: \"45\"", shown);
        Assert.Contains("TraderGold: \"205\"", shown);
        Assert.Contains("Trader/potion_small/Amount: \"3\"", shown);
        Assert.Contains("\"45\"", Gold(g));
        Assert.Equal(2, ItemCount());
        g.Do("click Windows/TraderWindow/Player/potion_big");
        int afterSell = Game.Save.Gold;
        // Selling the big potion back pays between 1 and 40 gold, and the trader loses exactly
        // what the player gains, so the total stays 250.
        Assert.InRange(afterSell, 46, 85);
        Assert.Equal(250 - afterSell, TileOf(Building.Type.Inn).GetInt("Gold"));
        Assert.Equal(1, ItemCount());

        Game.Save.Gold = 10;
        // With 10 gold the small potion cannot be bought: the Info line says so and gold stays 10.
        Assert.Contains("Info: \"No money\"", g.Do("hover Windows/TraderWindow/Trader/potion_small", "click Windows/TraderWindow/Trader/potion_small", "show Windows/TraderWindow/Trade"));
        Assert.Equal(10, Game.Save.Gold);
        // A trader with no gold does not buy, so the sale keeps the item and pays nothing.
        TileOf(Building.Type.Inn).Set("Gold", 0);
        g.Do("click Windows/TraderWindow/Player/potion_small");
        Assert.Equal(1, ItemCount());
        Assert.Equal(10, Game.Save.Gold);
    }

    [Fact]
    public void Mine_PaysBlocksGivesOneToFiveItems_HurtSometimesNeverBelowOne()
    {
        using var g = Camp();
        int hurt = 0, before = ItemCount();
        var loots = new System.Collections.Generic.HashSet<string>();
        // Fifteen rounds give room to see both a hurt and an unhurt outcome and more than one loot
        // list.
        for (int i = 0; i < 15; i++)
        {
            // Gold is reset each round so rising mine costs never leave the player short.
            Game.Save.Gold = 100;
            int cost = TileOf(Building.Type.Mine).GetInt("Cost");
            // Health before the dig, by unit ID, shows afterwards which unit the mine hurt.
            var health = Game.Save.units.ToDictionary(u => u.ID, u => u.UnitState.health);
            string result = g.Do("click Island/Mine", "click Windows/RandomItemWindow/ExploreButton", "show Windows/RandomItemWindow");
            Assert.Equal(100 - cost, Game.Save.Gold);
            // Each dig raises the next cost by 5; a dig costing 10 makes the next one cost 15.
            Assert.Equal(cost + 5, TileOf(Building.Type.Mine).GetInt("Cost"));
            Assert.Contains("ExploreButton: [button disabled]", result);
            Assert.InRange(ItemCount() - before, 1, 5);
            before = ItemCount();
            // The loot lines are joined into one key per round, and more than one distinct key
            // shows the loot varies.
            loots.Add(string.Join(",", result.Split('\n').Where(l => l.Contains("Loot/"))));
            int changed = Game.Save.units.Count(u => u.UnitState.health != health[u.ID]);
            if (result.Contains("were hurt"))
            {
                hurt++;
                // A hurt unit's health is halved but kept at 1 or more: 20 becomes 10, and 1.5
                // becomes 1.
                Assert.Contains(Game.Save.units, u => u.UnitState.health == System.Math.Max(1f, health[u.ID] / 2f));
            }
            // At most one unit changes health per dig, and nobody drops below 1.
            Assert.True(changed <= 1 && Game.Save.units.All(u => u.UnitState.health >= 1));
            g.Do("click Windows/RandomItemWindow/Result/OKButton");
            Assert.Contains("Island/Mine/Blocked", g.Do("tree Island/Mine"));
            // The mine is blocked after a dig, and the rise cheat is run before the next round's
            // visit.
            Cheat(g, "rise");
        }
        Assert.InRange(hurt, 1, 14);
        Assert.True(loots.Count > 1);
    }

    [Fact]
    public void Guild_PreparesExpeditionForGold_OnlyAfterTheWaitWithNoEvent()
    {
        using var g = Camp();
        string shown = g.Do("click Island/Guild", "show Windows/GuildWindow");
        // At the start the expedition needs five more turns, so its button is disabled.
        Assert.Contains("ExpeditionButton: [button disabled]", shown);
        Assert.Contains("wait <color=yellow>5</color> turns", shown);

        // With zero turns left to the boss mission and no current event, gold is the only limit,
        // and 40 is too little.
        Game.Save.TurnToNextBossMission = 0;
        Game.Save.TurnToNextEvent = 99;
        Game.Save.Event = null;
        Game.Save.Gold = 40;
        shown = g.Do("click Windows/GuildWindow/CloseButton", "click Island/Guild", "show Windows/GuildWindow");
        Assert.Contains("ExpeditionButton: [button disabled]", shown);
        g.Do("click Windows/GuildWindow/Expedition/ExpeditionButton");
        // The click on the disabled button creates no event.
        Assert.Null(Game.Save.Event);

        Game.Save.Gold = 100;
        g.Do("click Windows/GuildWindow/CloseButton", "click Island/Guild", "click Windows/GuildWindow/Expedition/ExpeditionButton");
        // Preparing takes 50 of the 100 gold.
        Assert.Equal(50, Game.Save.Gold);
        Assert.Equal(100, Game.Save.bossCost);
        Assert.Contains("Name: \"Expedition\"", g.Do("show GUI/Event"));
        Assert.Contains("prepering for expedition", g.Do("click Island/Guild", "show Windows/GuildWindow"));
        g.Do("click Windows/GuildWindow/CloseButton", "click GUI/SkipTurnButton", "click GUI/SkipTurnButton", "click GUI/SkipTurnButton");
        Mission boss = Game.Save.missions.Find(m => m.type == Mission.Type.Boss);
        // shown was captured at 40 gold, yet its BuildingName already names the building that the
        // boss mission's reward permits.
        Assert.Contains("BuildingName: \"" + Database.Instance.Buildings.Find(b => b.id == boss.reword.permission.id).name + "\"", shown);
        Assert.Contains("ready for expedition", g.Do("click Island/Guild", "show Windows/GuildWindow"));
    }

    [Fact]
    public void Upgrade_SkillPointsBuySkillsAndStats_OnePerTurn_NotWithoutPointsOrDiscovery()
    {
        using var g = Camp();
        string rows = g.Do("click Island/Castle", "show Windows/UpgradeWindow/Skills");
        // There are no skill points yet, so learning is disabled, and WaitAbility carries the
        // NotDiscovered mark.
        Assert.Contains("BandageAbility/AddButton: [button disabled]", rows);
        Assert.Contains("WaitAbility/NotDiscovered", rows);
        Assert.Contains("Heals self by 3.", g.Do("hover Windows/UpgradeWindow/Skills/BandageAbility", "show Canvas/Tooltip"));
        // The castle teaches soldiers only: the King and the soldier, not the archer.
        Assert.DoesNotContain("unit_2", g.Do("tree Windows/UpgradeWindow/Units"));

        // After the cheat, the King is found by the 99 points it holds once Bandage is learned.
        Cheat(g, "add_skill_points");
        g.Do("click Windows/UpgradeWindow/CloseButton", "click Island/Castle", "click Windows/UpgradeWindow/Skills/BandageAbility/AddButton");
        Unit king = Game.Save.units.Find(u => u.UnitPrefab.skillPoints == 99);
        Assert.Contains("BandageAbility", king.UnitPrefab.abilities);
        Assert.Equal(99, king.UnitPrefab.skillPoints);
        rows = g.Do("show Windows/UpgradeWindow");
        Assert.Contains("SkillPoints: \"99\"", rows);
        Assert.Contains("BandageAbility/Added/Text: \"Learned\"", rows);
        // One skill per turn: after Bandage the health upgrade stays disabled until a turn is
        // skipped.
        Assert.Contains("UpdageHealthAbility/AddButton: [button disabled]", rows);

        float health = king.UnitPrefab.health;
        g.Do("click Windows/UpgradeWindow/CloseButton", "click GUI/SkipTurnButton", "click Island/Castle",
            "click Windows/UpgradeWindow/Skills/UpdageHealthAbility/AddButton");
        // The health upgrade adds 5 to maximum health, fills current health to the new maximum and
        // spends one point, taking it from 99 to 98.
        Assert.Equal(health + 5, king.UnitPrefab.health);
        Assert.Equal(king.UnitPrefab.health, king.UnitState.health);
        Assert.Equal(98, king.UnitPrefab.skillPoints);
    }

    [Fact]
    public void Deal_OfferLivesItsTurns_LaterKeepsIt_AcceptPaysAndGivesItem()
    {
        using var g = Camp();
        // Deals appear at random, so up to 60 turns are skipped until one is offered.
        for (int i = 0; i < 60 && Game.Save.deal == null; i++) g.Do("click GUI/SkipTurnButton");
        Assert.NotNull(Game.Save.deal);
        // A new deal lives three turns, shown as (3) on its button.
        Assert.Contains("(3)", g.Do("show GUI/DealButton"));
        Game.Save.Gold = 60;
        string shown = g.Do("click GUI/DealButton", "show Deal");
        Assert.Contains("Turns: \"3\"", shown);
        // 60 gold is below the price, so accept is disabled; the click does nothing, the deal
        // stays, and its count drops to 2 after a skip.
        Assert.Contains("AcceptButton: [button disabled]", shown);
        g.Do("click Deal/AcceptButton", "click Deal/CloseButton", "click GUI/SkipTurnButton");
        Assert.Contains("(2)", g.Do("show GUI/DealButton"));

        Game.Save.Gold = 100;
        int items = ItemCount();
        g.Do("click GUI/DealButton", "click Deal/AcceptButton");
        // The deal costs 70: 100 − 70 = 30.
        Assert.Equal(30, Game.Save.Gold);
        Assert.True(ItemCount() > items);
        Assert.Null(Game.Save.deal);
        Assert.Contains("no active object", g.Do("show GUI/DealButton"));

        for (int i = 0; i < 60 && Game.Save.deal == null; i++) g.Do("click GUI/SkipTurnButton");
        g.Do("click GUI/SkipTurnButton", "click GUI/SkipTurnButton", "click GUI/SkipTurnButton");
        // The next deal has three turns skipped after it, so it has either run out or been
        // replaced by a fresh one with TTL 3.
        Assert.True(Game.Save.deal == null || Game.Save.deal.TTL == 3);
    }

    [Fact]
    public void UnitLook_DoubleClickOpensEditorAtTheLook_ArmourWeaponHelmetRandomKeptInSave_MageStillCasts()
    {
        using var g = Camp();
        Cheat(g, "unlock");
        Cheat(g, "gold");
        // The unlock and gold cheats let the Mage guild be built on the plot and a mage recruited
        // from it.
        g.Do("click Island/Plot", "click \"Windows/BuildWindow/Buildings/Mage guild/BuildButton\"", "click Island/Plot", "click Windows/RecrutWindow/RecrutButton", "click Windows/RecrutWindow/CloseButton");
        Unit unit = Game.Save.units.Find(u => u.type == Unit.Type.Mage);
        string path = "UnitList/Units/unit_" + unit.ID;
        UnitLook look = unit.UnitPrefab.unitLook;
        // A single click on the unit's portrait opens nothing; two clicks in a row open the
        // editor.
        Assert.Contains("no active object", g.Do("click " + path, "show UnitWindows/UnitWindow"));
        string shown = g.Do("click " + path, "click " + path, "show UnitWindows/UnitWindow");
        Assert.Contains("UnitName: \"" + unit.UnitPrefab.name + "\"", shown);
        // Each slider shows the current look value over a maximum of 69.
        Assert.Contains("ArmorSet: slider " + look.Torso + "/69", shown);
        Assert.Contains("Weapon: slider " + look.Weapon2H + "/69", shown);
        Assert.Contains("Helmet: slider " + look.Helmet + "/69", shown);
        g.Do("set UnitWindows/UnitWindow/Weapon 7", "set UnitWindows/UnitWindow/ArmorSet 5", "set UnitWindows/UnitWindow/Helmet 9");
        // The weapon slider sets both the one- and two-handed weapon, and the armour slider sets
        // both torso and leg.
        Assert.Equal(new[] { 5, 5, 7, 7, 9 }, new[] { look.Torso, look.Leg, look.Weapon1H, look.Weapon2H, look.Helmet });
        g.Do("click UnitWindows/UnitWindow/RandomButton");
        // Random draws a new look; torso, leg and helmet are compared as one string, so a change
        // in any of them passes.
        Assert.NotEqual("5,5,9", look.Torso + "," + look.Leg + "," + look.Helmet);
        // The edited look is the very object the saved unit holds, so the edits live in the save.
        Assert.Same(look, Game.Save.units.Find(u => u.ID == unit.ID).UnitPrefab.unitLook);

        // In battle the edited mage still casts: its weapon type follows its type, not its look.
        g.Do("click UnitWindows/UnitWindow/CloseButton", "click GUI/MissionsButton", "frames 2", "click Windows/MissionsWindow/MissionPanel/Mission/ClaimButton", "frames 2",
            "click " + path, "click Windows/AttackWindow/AttackButton", "wait 3", "click Map/Tile_0_0", "wait 1");
        // The mage deployed at (0,0) is checked through its character's weapon type.
        Assert.Equal(WeaponType.Firearms2H, BattleTests.At(0, 0).character.WeaponType);
    }
}
