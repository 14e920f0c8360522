/// <summary>
/// Turns string keys into Effect and Ability objects with fixed constructor arguments. GetEffect
/// and GetAbility throw an Exception naming any unknown key, while GetBounsEffect returns null.
/// Many abilities pass through Name, which calls SetID and returns the same object, so its id is
/// set to the given string. In one case the id differs from the key: TestAbility builds
/// HealAbility(10) with id "HealAbility". The seven "Updage" keys go to GetNeverendingAbility,
/// which looks up a Skill in Database by that id and wraps it in a NeverengingAbility.
/// </summary>
public class Factory {

  /// <summary>
  /// Only the ConvertUnitEffect case reads it, through owner.party, so that case needs a non-null
  /// owner.
  /// </summary>
  protected UnitControl owner;

  public Factory(UnitControl owner) {
    this.owner = owner;
  }

  public Effect GetEffect(string effectName) {

    switch (effectName) {
      case "ConvertUnitEffect":
        // Takes the owner's party as it is when the effect is created.
        return new ConvertUnitEffect(owner.party, 3);
      case "NoMoveAttackEffect":
        return new NoMoveAttackEffect();
      case "TestBonusEffect":
        return new TestBonusEffect(); 
      case "TestEffect":
        return new TestEffect();
      case "ChordTensionEffect": 
        return new ChordTensionEffect();
      case "DoubleShotEffect": 
        return new DoubleShotEffect();
        case "FinalRushEffect": 
        return new FinalRushEffect(1, 30);
      case "DoubleHitEffect": 
        return new DoubleHitEffect();
      case "UnitLikeStoneEffect": 
        return new UnitLikeStoneEffect(-1, 20);
      default:
        throw new System.Exception(effectName + " not found!");
    }
  }

  /// <summary>
  /// If no skill matched, skill is null; skill?.id then passes a null id, and the ability still
  /// holds the null skill.
  /// </summary>
  internal Ability GetNeverendingAbility(Skill skill)
  {
    Ability ability = new NeverengingAbility(skill);
    ability = Name(ability, skill?.id);
    return ability;
  }

  /// <summary>
  /// Finds the first Database skill whose id equals the given string and passes it on.
  /// </summary>
  public Ability GetNeverendingAbility(string id)
  {
    return GetNeverendingAbility(Database.Instance.Skills.Find(x => x.id == id));
  }

  /// <summary>
  /// Matching is exact and lowercase; "Attack" falls through and returns null. If left out, amount
  /// defaults to 1 and cooldown to 2.
  /// </summary>
  public Effect GetBounsEffect(string type, int amount = 1, int cooldown = 2)
  {
    switch (type)
    {
      case "attack":
        return new BaseBonusEffect(BaseBonusEffect.Type.Attack, amount ,cooldown);
      case "health":
        return new BaseBonusEffect(BaseBonusEffect.Type.Health, amount ,cooldown);
      case "defense":
        return new BaseBonusEffect(BaseBonusEffect.Type.Defense, amount ,cooldown);
      case "points":
        return new BaseBonusEffect(BaseBonusEffect.Type.Points, amount, cooldown);
      case "range":
        return new BaseBonusEffect(BaseBonusEffect.Type.Range, amount, cooldown);
    }
    return null;
  }

  /// <summary>
  /// Keys wrapped in Name get their id set to the literal string shown. The Debuff and Buff Defense
  /// entries pass 30 where their Attack and Points entries pass 3.
  /// </summary>
  public Ability GetAbility(string abilityName) {
    switch (abilityName) {
      case "BandageAbility":
        return Name(new BandageAbility(3), "BandageAbility");
      case "WaitAbility":
        return Name(new WaitAbility(5), "WaitAbility");
      case "SprintAbility":
        return Name(new SprintAbility(5), "SprintAbility");
      case "FireballAbility":
        return new FireballAbility(2, 5);
      case "BigFireballAbility":
        return Name(new FireballAbility(3, 8), "BigFireballAbility");
      case "MassHitAbility":
        return new MassHitAbility(12);
      case "MassHitLineAbility":
        return new MassHitLineAbility(15, 10);
      case "TileBlockAbility":
        return new TileBlockAbility(3, 3, false);
      case "TeleportAbility":
        return new TeleportAbility(3);
      case "LesserHealAbility":
        return Name(new HealAbility(4), "LesserHealAbility");
      case "HealAbility":
        return Name(new HealAbility(10), "HealAbility");
      case "BigHealAbility":
        return Name(new HealAbility(20), "BigHealAbility");
      case "SuggestionAbility":
        return new SuggestionAbility(4, 3, 5);
      case "DebuffAttackAbility":
        return Name(new DeBuffAbility(BaseDebuffEffect.Type.Attack, 8, 3, 2), "DebuffAttackAbility");
      case "DebuffPointsAbility":
        return Name(new DeBuffAbility(BaseDebuffEffect.Type.Points, 8, 3, 2), "DebuffPointsAbility");
      case "DebuffDefenseAbility":
        return Name(new DeBuffAbility(BaseDebuffEffect.Type.Defense, 8, 30, 2), "DebuffDefenseAbility");
      case "BuffAttackAbility":
        return Name(new BuffAbility(BaseBuffEffect.Type.Attack, 8, 3, 2), "BuffAttackAbility");
      case "BuffPointsAbility":
        return Name(new BuffAbility(BaseBuffEffect.Type.Points, 8, 3, 2), "BuffPointsAbility");
      case "BuffDefenseAbility":
        return Name(new BuffAbility(BaseBuffEffect.Type.Defense, 8, 30, 2), "BuffDefenseAbility");
      case "DefenseAbility":
        return Name(new UnitLikeStoneAbility(-100, 40), "DefenseAbility");
      case "ProtectUnitAbility":
        return new ProtectUnitAbility(20);
      case "SoilderHardHitAbility":
        return Name(new HardHitAbility(), "SoilderHardHitAbility");
      case "UnitLikeStoneAbility":
        return new UnitLikeStoneAbility(-1, 20);
      case "BandageSoilderAbility":
        return Name(new BandageAbility(10), "BandageSoilderAbility");
      case "TileBlockTargetAbility":
        return Name(new TileBlockTargetAbility(2, 3, false), "TileBlockTargetAbility");
      case "ChordTensionAbility": 
        return new ChordTensionAbility();
      case "DoubleShotAbility": 
        return new DoubleShotAbility();
      case "DoubleHitAbility":
        return new DoubleHitAbility();
      case "FinalRushAbility":
        return new FinalRushAbility(2, 30, 20);
      case "TestAbility":
        return Name(new HealAbility(10), "HealAbility");
      case "ConvertUnitAbility":
        return new ConvertUnitAbility(0, 1);
      case "InstantKillAbility":
        return new InstantKillAbility();
      case "AISprintAbility":
        return new AISprintAbility(5);
      // Each key below is used unchanged as the Database skill id.
      case "UpdageAttackAbility":
        return GetNeverendingAbility(abilityName);
      case "UpdageAttacksAbility":
        return GetNeverendingAbility(abilityName);
      case "UpdageRangeAbility":
        return GetNeverendingAbility(abilityName);
      case "UpdageMageRangeAbility":
        return GetNeverendingAbility(abilityName);
      case "UpdagePointsAbility":
        return GetNeverendingAbility(abilityName);
      case "UpdageDeffenseAbility":
        return GetNeverendingAbility(abilityName);
      case "UpdageHealthAbility":
        return GetNeverendingAbility(abilityName);
      default:
        throw new System.Exception(abilityName + " not found!");
    }
  }
  /// <summary>
  /// Changes the given ability in place and returns it, so a case can set the id within its return
  /// statement.
  /// </summary>
  private Ability Name(Ability Ability, string name) {
    Ability.SetID(name);
    return Ability; 
  }

  /// <summary>
  /// Same steps as Name.
  /// </summary>
  private Ability SetName(Ability ability, string name) 
  {
    ability.SetID(name);
    return ability;
  }
}
