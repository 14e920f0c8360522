/*
 * Tests every ability type by building one fixed battle through the statically imported
 * BattleTests helpers and then driving it the way a player would. Setup places the four units and
 * selects the caster, then fills the shared fields that Cast and Target read, so it must run first
 * in each test. Cast clicks the caster's ability button and then a map tile, or for a self-cast
 * only advances a frame. The tests check the results through unit stats, tile state and the Canvas
 * text that Game.Do returns.
 */
using System.Reflection;
using Xunit;
using static BattleTests;

/// <summary>Archer caster at (4,4) with one ability, soldier ally at (5,4), enemy (defense 50) at (4,5), another at (0,9).</summary>
public class AbilityTests
{
    /// <summary>
    /// Setup assigns these for each test. xUnit creates a new class instance for every test case,
    /// so no unit carries over between cases.
    /// </summary>
    UnitControl caster, ally, enemy, far;

    /// <summary>
    /// The strings in ids become the archer's abilities. The two player units are read from row 0
    /// at x 4 and 5 and moved by Put to their test tiles. The enemies are taken in Units("enemy")
    /// order, so the first one lands beside the caster at (4,5) and the second in the far corner.
    /// </summary>
    Game Setup(params string[] ids)
    {
        var g = Start(new[] { Make(Unit.Type.Archer, 0, ids), Make(Unit.Type.Soldier) },
            new[] { Make(Unit.Type.Soldier, 50), Make(Unit.Type.Soldier, 50) }, "4_0", "5_0");
        caster = Put(At(4, 0), 4, 4);
        ally = Put(At(5, 0), 5, 4);
        var enemies = Units("enemy");
        enemy = Put(enemies[0], 4, 5);
        far = Put(enemies[1], 0, 9);
        // Cast clicks a button under Canvas/Abilities, so the caster has to be the selected unit.
        UnitManager.getInstance().Select(caster);
        return g;
    }

    /// <summary>
    /// A negative x marks a self-cast, which clicks no tile and waits one frame instead. The
    /// trailing "frames 1" lets the effect resolve before the asserts run. For example, Cast(g, 4,
    /// 5) clicks Map/Tile_4_5, the enemy, and index picks among several abilities.
    /// </summary>
    string Cast(Game g, int x, int y, int index = 0) => g.Do("click Canvas/Abilities/" + caster.abilities[index].GetID(),
        x < 0 ? "frames 1" : "click Map/Tile_" + x + "_" + y, "frames 1");

    /// <summary>
    /// This uses the x from the test data: -1 selects the caster, 4 the enemy at (4,5), and any
    /// other value the ally at (5,4).
    /// </summary>
    UnitControl Target(int x) => x < 0 ? caster : x == 4 ? enemy : ally;

    /// <summary>
    /// Each row gives a target tile, with (-1,-1) for self-casts, and the caster's points after one
    /// cast. For example, SprintAbility leaves 8 points while WaitAbility and DefenseAbility leave
    /// 0.
    /// </summary>
    [Theory]
    [InlineData("BandageAbility", -1, -1, 3)]
    [InlineData("BandageSoilderAbility", -1, -1, 3)]
    [InlineData("WaitAbility", -1, -1, 0)]
    [InlineData("SprintAbility", -1, -1, 8)]
    [InlineData("AISprintAbility", -1, -1, 8)]
    [InlineData("MassHitAbility", -1, -1, 3)]
    [InlineData("TileBlockAbility", -1, -1, 3)]
    [InlineData("DefenseAbility", -1, -1, 0)]
    [InlineData("UnitLikeStoneAbility", -1, -1, 2)]
    [InlineData("ChordTensionAbility", -1, -1, 0)]
    [InlineData("DoubleShotAbility", -1, -1, 3)]
    [InlineData("DoubleHitAbility", -1, -1, 3)]
    [InlineData("FireballAbility", 4, 7, 3)]
    [InlineData("BigFireballAbility", 4, 8, 3)]
    [InlineData("MassHitLineAbility", 4, 6, 3)]
    [InlineData("TileBlockTargetAbility", 4, 8, 3)]
    [InlineData("TeleportAbility", 2, 4, 3)]
    [InlineData("ConvertUnitAbility", 4, 5, 3)]
    [InlineData("LesserHealAbility", 5, 4, 3)]
    [InlineData("HealAbility", 5, 4, 3)]
    [InlineData("BigHealAbility", 5, 4, 3)]
    [InlineData("SuggestionAbility", 5, 4, 3)]
    [InlineData("BuffAttackAbility", 5, 4, 3)]
    [InlineData("BuffPointsAbility", 5, 4, 3)]
    [InlineData("BuffDefenseAbility", 5, 4, 3)]
    [InlineData("ProtectUnitAbility", 5, 4, 3)]
    [InlineData("DebuffAttackAbility", 4, 5, 3)]
    [InlineData("DebuffPointsAbility", 4, 5, 3)]
    [InlineData("DebuffDefenseAbility", 4, 5, 3)]
    [InlineData("SoilderHardHitAbility", 4, 5, 3)]
    [InlineData("InstantKillAbility", 4, 5, 3)]
    public void EveryAbilityCastsOnceWithItsCostAndCooldown(string id, int x, int y, int pointsAfter)
    {
        using var g = Setup(id);
        Ability ability = caster.abilities[0];
        string name = ability.GetID();
        Cast(g, x, y);
        // A successful cast must also end targeting mode. Otherwise the next map click would still
        // be read as an ability target.
        Assert.False(UnitManager.getInstance().IsTargetingAbility());
        Assert.Equal(1, caster.GetAbilityUses(ability));
        Assert.Equal(pointsAfter, caster.Points);
        // The values are compared as strings because GetString returns the configured baseCooldown
        // as text. The cooldown has not ticked yet right after the cast.
        Assert.Equal(ability.GetString(caster, "baseCooldown"), ability.GetCooldown(caster).ToString());
        string shown = g.Do("show Canvas/Abilities");
        Assert.Contains(name + ": [button disabled]", shown);
        Assert.Contains(name + "/Cooldown: \"" + ability.GetCooldown(caster) + "\"", shown);
        // The same cast repeated while the ability is on cooldown must be refused, so the use
        // count stays at 1.
        Cast(g, x, y);
        Assert.Equal(1, caster.GetAbilityUses(ability));
    }

    /// <summary>
    /// Ally and far must stay at 20 health, which proves the area did not reach them. A casterAfter
    /// below 20, as for the Fireball aimed at (4,6), shows the blast also covered the caster at
    /// (4,4).
    /// </summary>
    [Theory]
    [InlineData("FireballAbility", 4, 6, 17.5f, 15f)]
    [InlineData("MassHitAbility", -1, -1, 14f, 20f)]
    [InlineData("MassHitLineAbility", 4, 7, 12.5f, 20f)]
    [InlineData("SoilderHardHitAbility", 4, 5, 10f, 20f)]
    public void DamageAbilitiesHitWhatTheirAreaCovers(string id, int x, int y, float enemyAfter, float casterAfter)
    {
        using var g = Setup(id);
        Cast(g, x, y);
        // Health is a float, so it is compared to 2 decimal places.
        Assert.Equal(enemyAfter, enemy.Health, 2);
        Assert.Equal(casterAfter, caster.Health, 2);
        Assert.Equal(20f, ally.Health, 2);
        Assert.Equal(20f, far.Health, 2);
    }

    [Theory]
    [InlineData("BandageAbility", -1, 8f, 5f)]
    [InlineData("BandageSoilderAbility", -1, 15f, 5f)]
    [InlineData("LesserHealAbility", 5, 5f, 9f)]
    [InlineData("BigHealAbility", 5, 5f, 20f)]
    public void HealsRestoreHealthUpToTheMaximum(string id, int x, float casterAfter, float allyAfter)
    {
        using var g = Setup(id);
        // Both units start at 5. Bandage raises the caster to 8 and LesserHeal raises the ally to
        // 9, while BigHeal stops at the ally's maximum of 20.
        caster.Health = ally.Health = 5;
        // y is always 4 here. x = 5 aims at the ally's tile, and for x = -1 Cast ignores y.
        Cast(g, x, 4);
        Assert.Equal(casterAfter, caster.Health, 2);
        Assert.Equal(allyAfter, ally.Health, 2);
    }

    /// <summary>
    /// Any name not listed, such as "hits" in the data, falls through to AttackPerHit.
    /// </summary>
    static int Stat(UnitControl u, string stat) => stat switch
    {
        "attack" => u.AttackHit, "defense" => u.Defense, "points" => u.Points, "range" => u.RangeAttack, _ => u.AttackPerHit
    };

    [Theory]
    [InlineData("BuffAttackAbility", 5, "attack", 13)]
    [InlineData("BuffDefenseAbility", 5, "defense", 30)]
    [InlineData("BuffPointsAbility", 5, "points", 7)]
    [InlineData("ProtectUnitAbility", 5, "defense", 20)]
    [InlineData("DebuffAttackAbility", 4, "attack", 7)]
    [InlineData("DebuffDefenseAbility", 4, "defense", 20)]
    [InlineData("DebuffPointsAbility", 4, "points", 1)]
    [InlineData("WaitAbility", -1, "defense", 5)]
    [InlineData("UnitLikeStoneAbility", -1, "defense", 20)]
    [InlineData("DefenseAbility", -1, "defense", 40)]
    [InlineData("ChordTensionAbility", -1, "range", 6)]
    [InlineData("DoubleShotAbility", -1, "hits", 2)]
    [InlineData("DoubleHitAbility", -1, "hits", 2)]
    public void BuffsAndDebuffsChangeTheStat(string id, int x, string stat, int expected)
    {
        using var g = Setup(id);
        // y is picked to match Target: 5 for the enemy at (4,5), and 4 for the ally at (5,4) or
        // for a self-cast, where it is ignored.
        Cast(g, x, x == 4 ? 5 : 4);
        Assert.Equal(expected, Stat(Target(x), stat));
    }

    [Theory]
    [InlineData("TileBlockAbility", -1, -1, 4, 4, 3, "4_3")]
    [InlineData("TileBlockTargetAbility", 4, 7, 4, 7, 2, "3_6")]
    public void TileBlocksBlockFreeTilesInTheirRadius(string id, int x, int y, int cx, int cy, float radius, string move)
    {
        using var g = Setup(id);
        Cast(g, x, y);
        foreach (TileControl t in GameMaster.getInstance().GetTiles())
            Assert.Equal(t.unit == null && t.Range(Tile(cx, cy)) <= radius ? 3 : 0, t.BlockedTime);
        // The move target lies inside the blocked area, so the caster must still be at (4,4) after
        // the click.
        g.Do("click Map/Tile_" + move, "wait 10");
        Assert.Same(caster, At(4, 4));
    }

    [Fact]
    public void SuggestionAiScoresItsCasterLikeAnAdjacentAlly()
    {
        using var g = Setup("SuggestionAbility");
        var suggestion = (SuggestionAbility)caster.abilities[0];
        suggestion.buffType = BaseBuffEffect.Type.Attack;
        // Reflection is needed because CalcAI is non-public. The overload is picked by its two
        // UnitControl parameters.
        var calcAI = typeof(Ability).GetMethod("CalcAI", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(UnitControl), typeof(UnitControl) });
        // With buffType forced to Attack and the caster as both caster and target, the score must
        // equal AttackHit times the suggestion's amount.
        Assert.Equal(caster.AttackHit * suggestion.amount, ((AbilityTarget)calcAI.Invoke(suggestion, new object[] { caster, caster })).score);
    }

    [Fact]
    public void ProtectedAllysEffectTooltipShowsItsDefense()
    {
        using var g = Setup("ProtectUnitAbility");
        Cast(g, 5, 4);
        UnitManager.getInstance().Select(ally);
        // Selecting the ally rebuilds the Effects panel, and the two frames let it render before
        // the hover reads the tooltip.
        Assert.Contains("Ally gets +20 defense for 2 turns.", g.Do("frames 2", "hover Canvas/Effects/ProtectUnitAbility", "show Canvas/Tooltip"));
    }

    [Fact]
    public void TeleportGoesOnlyToAFreeTileInRange()
    {
        using var g = Setup("TeleportAbility");
        // Both refused clicks, one on the ally's tile and one on a tile farther off, must leave
        // targeting on and the caster where it was.
        g.Do("click Canvas/Abilities/TeleportAbility", "click Map/Tile_5_4", "click Map/Tile_4_0");
        Assert.True(UnitManager.getInstance().IsTargetingAbility());
        Assert.Same(caster, At(4, 4));
        g.Do("click Map/Tile_2_4");
        Assert.Same(caster, At(2, 4));
        Assert.Null(At(4, 4));
        Assert.Equal(3, caster.Points);
    }

    [Fact]
    public void ConvertedEnemyPlaysForThePlayerUntilItsTurnEnds()
    {
        using var g = Setup("ConvertUnitAbility");
        Cast(g, 4, 5);
        Assert.Equal("player", enemy.party);
        Assert.Contains(enemy, Units("player"));
        UnitManager.getInstance().Select(enemy);
        // The converted enemy must accept a move order while it belongs to the player.
        g.Do("click Map/Tile_3_5", "wait 10");
        Assert.Same(enemy, At(3, 5));
        g.Do("click Canvas/NextTurn");
        Assert.Equal("enemy", enemy.party);
    }

    [Fact]
    public void InstantKillKillsOneEnemyOncePerBattle()
    {
        using var g = Setup("InstantKillAbility");
        // far's attack is zeroed so the four enemy turns below cannot change the outcome.
        far.AttackHit = 0;
        // Clicking the ally while targeting must not harm it.
        g.Do("click Canvas/Abilities/InstantKillAbility", "click Map/Tile_5_4");
        Assert.Equal(20f, ally.Health);
        g.Do("click Map/Tile_4_5", "wait 2");
        // This uses == rather than Assert.Null because Unity's overloaded equality reports a
        // destroyed component as null while the C# reference itself stays non-null.
        Assert.True(enemy == null);
        Assert.Null(At(4, 5));
        for (int i = 0; i < 4; i++) g.Do("click Canvas/NextTurn", "wait 40");
        // Even after four full turn cycles the cooldown reads -2 and the button stays disabled, so
        // the kill cannot be cast again in this battle.
        Assert.Equal(-2, caster.abilities[0].GetCooldown(caster));
        Assert.Contains("InstantKillAbility: [button disabled]", g.Do("show Canvas/Abilities"));
    }

    [Fact]
    public void FinalRushOnlyBelowThresholdGivesPointsAndAttacks()
    {
        using var g = Setup("FinalRushAbility");
        Cast(g, -1, -1);
        // At full health the cast is refused and counts no use.
        Assert.Equal(0, caster.GetAbilityUses(caster.abilities[0]));
        caster.Health = 5;
        // One frame passes after lowering health, before the second cast.
        g.Do("frames 1");
        Cast(g, -1, -1);
        Assert.Equal(5, caster.Points);
        Assert.Equal(6, caster.MaxPoints);
        Assert.Equal(5, caster.MaxAttacks);
        caster.Health = 20;
        // MaxPoints drops back to 4 as soon as health is restored, without any frame passing.
        Assert.Equal(4, caster.MaxPoints);
    }

    [Fact]
    public void TimedEffectsEndOnTheirTurnOrAttack()
    {
        // The ability indices are 0 ChordTension, 1 Wait and 2 DoubleHit.
        using var g = Setup("ChordTensionAbility", "WaitAbility", "DoubleHitAbility");
        // The enemies' attacks are zeroed so the enemy turns cannot touch the caster's health or
        // stats.
        enemy.AttackHit = far.AttackHit = 0;
        g.Do("click Map/Tile_4_3", "wait 10");
        // Cast right after the move, ChordTension leaves RangeAttack at 3. The same cast at the
        // start of a fresh turn, further down, gives 6.
        Cast(g, -1, -1);
        Assert.Equal(3, caster.RangeAttack);
        Cast(g, -1, -1, 2);
        g.Do("click Map/Tile_" + enemy.tile.x + "_" + enemy.tile.y, "wait 20");
        // The enemy ends at 10, which shows both hits of DoubleHit landing.
        Assert.Equal(10f, enemy.Health, 2);
        Cast(g, -1, -1, 1);
        g.Do("click Canvas/NextTurn");
        Assert.Equal(5, caster.Defense);
        // AttackPerHit is already back to 1 here because the attack above used up DoubleHit. The
        // Wait defense of 5 still holds through the enemy's turn.
        Assert.Equal(1, caster.AttackPerHit);
        g.Do("wait 40");
        // The Wait effect is gone once the turn has come back to the caster.
        Assert.Equal(0, caster.Defense);
        Cast(g, -1, -1);
        Assert.Equal(6, caster.RangeAttack);
        g.Do("click Canvas/NextTurn", "wait 40");
        // The ChordTension range outlasts a whole turn change and ends only with the next attack.
        Assert.Equal(6, caster.RangeAttack);
        g.Do("click Map/Tile_" + enemy.tile.x + "_" + enemy.tile.y, "wait 20");
        Assert.Equal(3, caster.RangeAttack);
    }
}
