/*
 * Builds new units for recruiting and for battles. MakeDefault gives each unit its own prefab
 * named after its type, a random look and a state at full health. MakeUnit and MakeEnemy start
 * from that unit through Grow, which adds random stat increases until the unit's cost reaches a
 * budget and then refills health to the grown maximum. Enemy budgets also rise with the save's
 * turn count when a save is given.
 */
using UnityEngine;

/// <summary>
/// Makes units: recruits grown to a cost budget, enemy variants, and plain baseline units. Each
/// unit gets its own prefab, a full-health state and a random look.
/// </summary>
public class UnitPrefabs
{
    private static readonly string[] names = { "Aldric", "Bran", "Cedric", "Doran", "Edwin", "Finn", "Gareth", "Hugo", "Ivo", "Jorin", "Kael", "Leof", "Milo", "Nils", "Osric", "Piet" };
    /// <summary>
    /// Recruits draw one ability from the list for their type; any type other than archer or mage
    /// uses this soldier list.
    /// </summary>
    private static readonly string[] soldierAbilities = { "SoilderHardHitAbility", "BandageSoilderAbility", "DefenseAbility" };
    private static readonly string[] archerAbilities = { "DoubleShotAbility", "SprintAbility" };
    private static readonly string[] mageAbilities = { "FireballAbility", "LesserHealAbility" };

    /// <summary>
    /// May be null, and then MakeEnemy adds no per-turn growth to the budget.
    /// </summary>
    private Save save;
    public bool ForEnemies;

    public UnitPrefabs(Save save)
    {
        this.save = save;
    }

    /// <summary>
    /// Baseline stats (cost 21) named after the type.
    /// </summary>
    public Unit MakeDefault(Unit.Type type)
    {
        Unit unit = new Unit(type, new UnitPrefab { name = type.ToString(), unitLook = MakeLook(type) });
        unit.Reset();
        unit.BoostToMinimum();
        unit.UnitState = new UnitState { health = unit.UnitPrefab.health };
        return unit;
    }

    /// <summary>
    /// A named recruit whose stats grow at random until its cost reaches level. Mages always get a
    /// spell, others get an ability half of the time.
    /// </summary>
    public Unit MakeUnit(Unit.Type type, int level)
    {
        string ability = null;
        // Random.Range with ints excludes the upper bound, so this yields 0 or 1, an even chance.
        if (type == Unit.Type.Mage || Random.Range(0, 2) == 0)
        {
            ability = Pick(type == Unit.Type.Mage ? mageAbilities : type == Unit.Type.Archer ? archerAbilities : soldierAbilities);
        }
        Unit unit = Grow(type, level, ability);
        unit.UnitPrefab.name = Pick(names);
        return unit;
    }

    /// <summary>
    /// Weak variants have a budget of 40, strong ones 100, others 60 and a boss 150, plus two per
    /// campaign turn. Special variants carry their ability.
    /// </summary>
    public Unit MakeEnemy(Unit.Type type, Unit.EnemyType enemyType)
    {
        string variant = enemyType.ToString();
        // The prefix of the variant's name picks the budget, and the switch below may replace it
        // with 80.
        int budget = type == Unit.Type.Boss ? 150 : variant.StartsWith("Week_") ? 40 : variant.StartsWith("Strong_") ? 100 : 60;
        string ability = type == Unit.Type.Mage ? "FireballAbility" : null;
        switch (enemyType)
        {
            case Unit.EnemyType.Pusher:
                ability = "SoilderHardHitAbility";
                budget = 80;
                break;
            case Unit.EnemyType.Quick_Soldier:
                ability = "AISprintAbility";
                break;
            case Unit.EnemyType.Double_Shotter:
                ability = "DoubleShotAbility";
                budget = 80;
                break;
            case Unit.EnemyType.Fire_Mage:
                ability = "BigFireballAbility";
                budget = 80;
                break;
            case Unit.EnemyType.Buff_Mage:
                ability = "BuffAttackAbility";
                break;
            case Unit.EnemyType.Curse_Mage:
                ability = "DebuffAttackAbility";
                break;
        }
        if (save != null)
        {
            // For example, a Pusher at 5 turns ends with a budget of 80 + 5 * 2 = 90.
            budget += save.Turns * 2;
        }
        Unit unit = Grow(type, budget, ability);
        // Underscores become spaces, so Fire_Mage is named Fire Mage.
        unit.UnitPrefab.name = type == Unit.Type.Boss ? "Boss" : enemyType == Unit.EnemyType.None ? type.ToString() : variant.Replace('_', ' ');
        return unit;
    }

    private Unit Grow(Unit.Type type, int level, string ability)
    {
        Unit unit = MakeDefault(type);
        UnitPrefab prefab = unit.UnitPrefab;
        if (ability != null)
        {
            // Replaces the prefab's ability list with just this one.
            prefab.abilities = new string[] { ability };
        }
        while (unit.GetCost() < level)
        {
            // Rolls 0 to 5. A 0 adds a point while points are under 4, and a 1 adds 5 defense
            // while defense is under 40. A capped 0 or 1 falls through to hits, like a 2, and 3 to
            // 5 add health, so health grows on half the rolls.
            int roll = Random.Range(0, 6);
            if (roll == 0 && prefab.points < 4)
            {
                prefab.points++;
            }
            else if (roll == 1 && prefab.defense < 40)
            {
                prefab.defense += 5;
            }
            else if (roll <= 2)
            {
                prefab.hits++;
            }
            else
            {
                prefab.health++;
            }
        }
        // MakeDefault set health before growth, so it is raised here to the grown maximum.
        unit.UnitState.health = prefab.health;
        return unit;
    }

    private static UnitLook MakeLook(Unit.Type type)
    {
        UnitLook look = new UnitLook();
        look.SetArmorSet(Random.Range(0, 10));
        look.Hair = Random.Range(0, 10);
        // Range -1 to 9, where -1 leaves the helmet off, on average once in eleven rolls; the
        // shield works the same way.
        look.Helmet = Random.Range(-1, 10);
        switch (type)
        {
            case Unit.Type.Archer:
                // One shared index keeps the bow's parts from the same set.
                look.Riser = look.Limb = look.Arrow = Random.Range(0, 10);
                break;
            case Unit.Type.Mage:
                look.Weapon2H = Random.Range(0, 10);
                break;
            default:
                look.Weapon1H = Random.Range(0, 10);
                look.Shield = Random.Range(-1, 10);
                break;
        }
        return look;
    }

    private static string Pick(string[] from)
    {
        return from[Random.Range(0, from.Length)];
    }
}
