/*
 * Runs one unit on the tactical grid: it keeps base stats that active effects can raise or lower,
 * tracks action points, attacks per turn, effects and ability cooldowns, and plays moves and
 * attacks as coroutines. Player clicks go through Click to the shared UnitManager. AI turns run
 * RunAI, then AI, then FindBestAIMove: several heuristics add scored BestAIMove candidates, the
 * list is sorted, and the top one is carried out through Attack, Move or the UnitManager ability
 * calls. Movment and AttackUnit lock the UnitManager while they animate, then unlock it and report
 * the finished task. Damage goes Hit, CheckHealth, Die, DeadCoroutine and finally StateDead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HeroEditor.Common;
using Assets.HeroEditor.Common.CharacterScripts;
using UnityEngine.UI;
using TMPro;
using HeroEditor.Common.Enums;
using System;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

/// <summary>
/// One component per unit on the board. The constructor, SetUnit and Start must all run before
/// Update can use the unit, its tile and the sound tables.
/// </summary>
public class UnitControl : HitBehavior
{
    /// <summary>
    /// Movement speed in world units per second, used as the MoveTowards step in Movment. At 1, a
    /// tile one unit away takes about one second.
    /// </summary>
    public float inverseMoveTime = 1f;
    /// <summary>
    /// Projectile speed in world units per second for arrows and magic bolts in AttackUnit. At 6, a
    /// target three units away is reached in about half a second.
    /// </summary>
    public float inverseShotTime = 6f;

    /// <summary>
    /// These keys are passed to GetBonus so each effect can say which stat it changes. ATTACK is
    /// also the RunEffects type that fires OnAttack hooks.
    /// </summary>
    public const string DEFENSE = "defense";
    public const string ATTACKS = "attacks";
    public const string ATTACKS_PER_HIT = "attacks_per_hit";
    public const string POINTS = "points";
    public const string ATTACK = "attack";
    public const string RANGE = "range";
    public const string HEALTH = "health";


    /// <summary>
    /// Taken from the UnitManager singleton in the constructor. Selection, locking, pathing
    /// propagation and enemy lookups all go through it.
    /// </summary>
    private UnitManager unitManager;
    /// <summary>
    /// Set by SetUnit. Update skips its animator section while this is null, and getUnit writes the
    /// current health into its UnitState.
    /// </summary>
    private Unit unit;
    public int x, y;
    public TileControl tile;
    /// <summary>
    /// The tile held before the last finished Movment. FleeAI skips it so a fleeing unit does not
    /// step straight back.
    /// </summary>
    public TileControl LastTile;
    public GameObject Mesh;
    public GameObject EffectsParent;

    /// <summary>
    /// Together with attaking, this stops Move and Attack from starting while an animation is
    /// already running. Both flags also drive Animator booleans in Update.
    /// </summary>
    private bool moving;
    private bool attaking;
    /// <summary>
    /// Set when the AI coroutine ends or the unit dies, so the turn driver can tell this unit's AI
    /// step is done.
    /// </summary>
    public bool AIProcessed;
    /// <summary>
    /// Raw base stats. The matching public properties add effect bonuses and clamp the result, so
    /// reading these fields directly skips all effects.
    /// </summary>
    private int defense;
    private float health;
    private int points;
    private int attacks;
    /// <summary>
    /// party decides who counts as an enemy and which colour the unit gets. primaryParty decides
    /// player-facing behaviour: the points display, achievements, camera shake and tutorial events.
    /// </summary>
    public string party;
    public string primaryParty;
    public Character character;
    public GameObject characterPlacer;
    public GameObject hitInfoPrefab;
    public GameObject iconInfoPrefab;
    public GameObject healthInfo;
    public GameObject pointsInfo;
    public GameObject warningInfo;
    public GameObject InfoObject;
    public GameObject ArrowPrefab;
    public GameObject MagicPrefab;
    public GameObject FireArrowPrefab;

    /// <summary>
    /// Defaults for the base stats. Inspector or setter values replace them.
    /// </summary>
    private int maxPoints = 3;
    private int maxAttacks = 3;
    private int rangeAttack = 2;
    private int attackHit = 10;
    private float maxHealth = 100;
    public Camera mainCamera;

    public List<Effect> effects;
    public List<Ability> abilities;

    /// <summary>
    /// Turns left before each ability can be cast again. DecAbilityCooldown counts every entry down
    /// and drops it once it would reach zero.
    /// </summary>
    public Dictionary<Ability, int> abilityCooldown;
    /// <summary>
    /// Number of casts per ability. NoticeCastedAbility raises it and CanCast compares it with
    /// GetMaxUses.
    /// </summary>
    public Dictionary<Ability, int> abilityUses;

    public Factory factory;
    private AudioSource audioSource;

    public Camera UnitCamera;
    public RenderTexture Render;
    public Animator arrowAnimator;
    public SpriteRenderer icon;
    public TextMeshPro healthText;
    public TextMeshPro pointsText;
    public TextMeshPro damage;
    public GameObject BloodPool;
    public AutoSorting autoSorting;
    public GameObject shout;
    public TextMeshPro shoutText;
    /// <summary>
    /// Effect visuals keyed by effect name. Update creates them lazily and destroys them once no
    /// effect of that name or base name is left in the list.
    /// </summary>
    public Dictionary<string, GameObject> effectsGameObjects;
    public SoundEffects[] soundEffects;
    public SoundEffect[] soundEffectList;
    /// <summary>
    /// Built in Start from the serialized arrays. When a name appears twice, the first entry wins.
    /// </summary>
    private Dictionary<string, AudioClip[]> soundEffectsDict;
    private Dictionary<string, AudioClip> soundEffectListDict;
    public GameObject UIInfo;

    /// <summary>
    /// Set by Die and StateDead. Together with Health, it decides IsAlive.
    /// </summary>
    private bool Dead;

    internal bool noDieSound;
    /// <summary>
    /// Set on the unit picked as an AI target while that action runs, and cleared afterwards.
    /// </summary>
    public bool AITargeted;
    /// <summary>
    /// The move FindBestAIMove chose. It is null when no candidate was found, and the AI loop then
    /// stops.
    /// </summary>
    private BestAIMove bestAIMove;
    /// <summary>
    /// Counts shouts in progress. ShowShout only starts a new one when it is zero, so speech
    /// bubbles never overlap.
    /// </summary>
    private int ShoutLock;

    /// <summary>
    /// A single named clip, serialized so it can be set in the Inspector, for PlayEffect.
    /// </summary>
    [System.Serializable]
    public struct SoundEffect
    {
        public AudioClip AudioClip;
        public string name;

    }

    /// <summary>
    /// A named group of clips. PlayRandomSound picks one of them at random.
    /// </summary>
    [System.Serializable]
    public struct SoundEffects
    {
        public AudioClip[] AudioClip;
        public string name;

    }
    /// <summary>
    /// One scored AI candidate. After sorting in FindBestAIMove the highest strength wins, and the
    /// type decides which fields the AI loop reads.
    /// </summary>
    public class BestAIMove
    {

        public enum Type
        {
            Attack,
            Move,
            Ability,
            Flee
        }
        public BestAIMove.Type type;
        public TileControl targetTile;
        public UnitControl targetUnit;
        public AbilityTarget ability;
        public float strength;
        public float overrideStrength;

    }
    /// <summary>
    /// Pairs a unit with an integer distance.
    /// </summary>
    public struct BestTarget
    {

        public UnitControl target;
        public int distance;

        public BestTarget(UnitControl target, int distance)
        {
            this.target = target;
            this.distance = distance;
        }
    }
    /// <summary>
    /// Candidates gathered during one FindBestAIMove call. The list is replaced with a new one at
    /// the start of each call.
    /// </summary>
    private List<BestAIMove> bestAIMoves = new List<BestAIMove>();

    /// <summary>
    /// Creates the effect and ability collections at construction, so AssignEffect, AssignAbility
    /// and AddEffect work before Start has run.
    /// </summary>
    public UnitControl()
    {
        unitManager = UnitManager.getInstance();
        effects = new List<Effect>();
        abilities = new List<Ability>();
        abilityCooldown = new Dictionary<Ability, int>();
        abilityUses = new Dictionary<Ability, int>();
        factory = new Factory(this);
    }

    /// <summary>
    /// Checks both rounded health and the Dead flag. Die sets Dead before the object is destroyed
    /// about 0.6 seconds later, so a dying unit already counts as not alive.
    /// </summary>
    internal bool IsAlive()
    {
        return Health > 0 && !Dead;
    }

    /// <summary>
    /// Order matters here: RestorePoints fills the points for the first turn, the sound tables are
    /// built before any sound call, and getUnit requires SetUnit to have run first.
    /// </summary>
    private void Start()
    {
        HideShout();
        UnitCamera.targetTexture = Render;
        RestorePoints();
        mainCamera = Camera.main;
        effectsGameObjects = new Dictionary<string, GameObject>();
        Database.DeployIcon di;
        audioSource = GetComponent<AudioSource>();
        soundEffectsDict = new Dictionary<string, AudioClip[]>();
        for (int i = 0; i < soundEffects.Length; i++)
        {
            if (!soundEffectsDict.ContainsKey(soundEffects[i].name))
            {
                soundEffectsDict.Add(soundEffects[i].name, soundEffects[i].AudioClip);
            }
        }

        soundEffectListDict = new Dictionary<string, AudioClip>();
        for (int i = 0; i < soundEffectList.Length; i++)
        {
            if (!soundEffectListDict.ContainsKey(soundEffectList[i].name))
            {
                soundEffectListDict.Add(soundEffectList[i].name, soundEffectList[i].AudioClip);
            }
        }

        // Finds the deploy icon for this unit type and falls back to the database default when
        // there is none.
        di = Database.Instance.deployIcons.Find((x) => x.unitType == getUnit().type);
        if(di != null)
        {
            icon.sprite = di.icon;
        } else
        {
            icon.sprite = Database.Instance.deployIconDefault;
        }
    }

    internal bool IsPlaying()
    {
        return audioSource.isPlaying;
    }

    public void PlaySound(AudioClip audioClip)
    {
        audioSource.PlayOneShot(audioClip);
    }
    /// <summary>
    /// An unknown key does nothing here, unlike PlayEffect. The integer Random.Range leaves out its
    /// upper bound, so the index stays inside the clip array.
    /// </summary>
    public void PlayRandomSound(string key)
    {
        if (soundEffectsDict.ContainsKey(key))
        {
            int nm = Random.Range(0, soundEffectsDict[key].Length);
            PlaySound(soundEffectsDict[key][nm]);
        }
    }
    /// <summary>
    /// Throws on an unknown key, so a misspelled effect name shows up at once instead of playing
    /// nothing.
    /// </summary>
    public void PlayEffect(string key)
    {
        if (soundEffectListDict.ContainsKey(key))
        {
            PlaySound(soundEffectListDict[key]);
        } else
        {
            throw new Exception(key + " is not a valid sound effect!");
        }
    }
    /// <summary>
    /// Checks run in order: enough points for the cost, uses below the maximum (or -1 for
    /// unlimited), not on cooldown, and finally the ability's own CanCast. For example, a cost of 2
    /// with 1 point left returns false without asking the ability.
    /// </summary>
    internal bool CanCast(Ability ability)
    {
        if (Points >= ability.GetCost())
        {
            if (GetAbilityUses(ability) < ability.GetMaxUses() || ability.GetMaxUses() == -1)
            {
                if (!IsAbilityOnCooldown(ability))
                {
                    return ability.CanCast(this);
                }
            }
        }
        return false;
    }

    private bool IsAbilityOnCooldown(Ability ability)
    {
        return abilityCooldown.ContainsKey(ability) && abilityCooldown[ability] > 0;
    }

    /// <summary>
    /// The same use-limit test as CanCast, without the point and cooldown checks. A GetMaxUses of
    /// -1 means unlimited.
    /// </summary>
    internal bool CanUseFurther(Ability ability)
    {
        return GetAbilityUses(ability) < ability.GetMaxUses() || ability.GetMaxUses() == -1;
    }

    public int GetAbilityUses(Ability ability)
    {
        if (abilityUses.ContainsKey(ability))
        {
            return abilityUses[ability];
        }
        return 0;
        
    }

    /// <summary>
    /// Counts one more use. If the ability has a cooldown, the counter is reset to BaseCooldown
    /// instead of added to, so recasting never stacks the wait.
    /// </summary>
    internal void NoticeCastedAbility(Ability ability)
    {
        if (!abilityUses.ContainsKey(ability))
        {
            abilityUses.Add(ability, 0);
        }

        var value = abilityUses[ability];
        abilityUses[ability] = value + 1;

        if (ability.BaseCooldown() > 0)
        {
            if (!abilityCooldown.ContainsKey(ability))
            {
                abilityCooldown.Add(ability, 0);
            }

            // With BaseCooldown 3, the entry holds 3. Calls to DecAbilityCooldown turn it into 2,
            // then 1, then remove it, so the ability stays blocked until the third call.
            abilityCooldown[ability] = ability.BaseCooldown();
        }
    }

    public void AssignLook(UnitLook look)
    {
        character.GetComponent<UnitLookAssigner>().AssignLook(look, null);
    }

    public void AssignEffect(Effect effect)
    {
        effects.Add(effect);
    }

    public void AssignAbility(Ability ability)
    {
        abilities.Add(ability);
    }

    /// <summary>
    /// Matches on either the effect's name or its base name. It only checks that the effect is in
    /// the list, not Active().
    /// </summary>
    internal bool hasActiveEffect(string effectType)
    {
        foreach (var effect in effects)
        {
            if (effect.GetName() == effectType)
            {
                return true;
            }
            if (effect.GetBaseName() == effectType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the effect object only. Its visual is destroyed in the next Update, once
    /// hasActiveEffect no longer finds the name.
    /// </summary>
    internal void RemoveEffect(WaitEffect effect)
    {
        effects.Remove(effect);
    }
    /// <summary>
    /// When an effect with the same name exists and both are StackableEffect, the old one absorbs
    /// the new through Stack and the new one is neither added nor initialised. Otherwise the old
    /// effect is replaced. A new effect then gets a reset cooldown, the next ID from the static
    /// counter, and its Init and OnSet hooks.
    /// </summary>
    internal void AddEffect(Effect newEffect)
    {
        if (hasActiveEffect(newEffect.GetName()))
        {
            foreach (var effect in effects)
            {
                if (effect.GetName() == newEffect.GetName())
                {
                    if (effect is StackableEffect && newEffect is StackableEffect)
                    {
                        StackableEffect stackableEffect = effect as StackableEffect;
                        StackableEffect stackNewEffect = newEffect as StackableEffect;
                        stackableEffect.Stack(this, stackNewEffect);
                        return;
                    } else
                    {
                        effects.Remove(effect);
                        // The break is needed: changing the list inside foreach would throw
                        // InvalidOperationException on the next step.
                        break;
                    }
                }
            }
        }

        effects.Add(newEffect);
        newEffect.ResetCooldown();
        newEffect.ID = ++Effect.NextID;
        newEffect.Init(this);
        newEffect.OnSet(this);
    }

    public bool IsMoving()
    {
        return moving;
    }

    /// <summary>
    /// Rebuilds the unit's overlay every frame. It scales the health and points bars, shows a
    /// damage preview, sets the warning and blood markers, drives animator flags, syncs effect
    /// visuals and shows or hides the info panel.
    /// </summary>
    private void Update()
    {
        // The bars scale on X by the ratio, so a unit at 30 of 100 health shows a bar at 0.3
        // width.
        healthInfo.transform.localScale = new Vector3(Health / MaxHealth, 1f, 1f);
        pointsInfo.transform.localScale = new Vector3((float)Points / MaxPoints, 1f, 1f);
        healthText.text = Math.Round(Health, 1).ToString();
        pointsText.text = Points.ToString();
        // Enemy units show their maximum points instead of the points they have left.
        if (primaryParty == "enemy")
        {
            pointsText.text = MaxPoints.ToString();
        }
        // The blood pool appears below 20% health and the warning marker below 40%. A unit at 15%
        // shows both.
        if (Health / MaxHealth < 0.2f)
        {
            BloodPool.SetActive(true);
        }
        else
        {
            BloodPool.SetActive(false);
        }
        if (unitManager.isSelectingUnit() && primaryParty != "player")
        {
            // Previews the selected unit's hit against this unit's Defense. AttackHit 10 against
            // Defense 25 shows "7.5 dmg".
            damage.text = CalcHit(unitManager.getSelectedUnit().AttackHit).ToString() + " dmg";
        }
        else
        {
            damage.text = "";
        }
        if (Health / MaxHealth < 0.4f)
        {
            warningInfo.SetActive(true);
        }
        else
        {
            warningInfo.SetActive(false);
        }

        if (unit == null)
            return;

        // Enemies look ready while they have points or are attacking. Player units look ready only
        // while selected.
        if (party == "enemy")
        {
            character.Animator.SetBool("Ready", Points > 0 || attaking);
        }
        else
        {
            character.Animator.SetBool("Ready", unitManager.isSelectingUnit() && unitManager.getSelectedUnit() == this);
        }
        character.Animator.SetBool("Idle", !(unitManager.isSelectingUnit() && unitManager.getSelectedUnit() == this));

        character.Animator.SetBool("Run", moving);
        // Crouch shows a unit that has used up its points. Die sets Points to 1, so a dying unit
        // does not crouch.
        character.Animator.SetBool("Crouch", Points == 0 && !moving && !attaking);

        if (Points == 0)
        {
            FadeOutUnit();
        }
        else
        {
            FadeInUnit();
        }

        foreach (var effect in effects)
        {
            // A visual is created once per effect name, and only when the effect names a prefab.
            // Later frames only switch it on or off.
            if (!effectsGameObjects.ContainsKey(effect.GetName()) && effect.getEffect() != "")
            {
                GameObject effectObject = MakeEffect(effect.getEffect());
                if(effectObject != null)
                {
                    effectsGameObjects.Add(effect.GetName(), effectObject);
                }
            }
            if (effectsGameObjects.ContainsKey(effect.GetName()) && effectsGameObjects[effect.GetName()] != null)
            {
                // A visual is shown only while the effect is Active and its ActiveEffect check
                // passes for this unit.
                if (effect.Active() && effect.ActiveEffect(this))
                {
                    effectsGameObjects[effect.GetName()].SetActive(true);
                }
                else
                {
                    effectsGameObjects[effect.GetName()].SetActive(false);
                }
            }
        }

        // Names are collected first and removed afterwards, because removing keys while
        // enumerating the dictionary would throw.
        List<string> effectToDelete = new List<string>();
        foreach (var effectName in effectsGameObjects.Keys)
        {
            if (!hasActiveEffect(effectName))
            {
                effectToDelete.Add(effectName);
            }
        }
        foreach (var effectName in effectToDelete)
        {
            RemoveEffect(effectName);
        }

        // The info panel shows for a living unit when it is hovered or while Tab is held.
        if (IsAlive() && ((unitManager.IsHoveringUnit() && unitManager.GetHoveredUnit() == this) || GameMaster.getInstance().IsHoldingTab()))
        {
            InfoObject.SetActive(true);
        } else
        {
            InfoObject.SetActive(false);
        }
    }

    internal bool IsAttaking()
    {
        return attaking;
    }

    private void FadeInUnit()
    {
    }

    private void FadeOutUnit()
    {
    }

    /// <summary>
    /// Only the "enemy" and "player" parties get a colour. Any other party keeps its current one.
    /// </summary>
    internal void SetColorByParty()
    {
        if(party == "enemy")
        {
            SetColor(GameMaster.getInstance().UnitEnemyColor);
        }
        if(party == "player")
        {
            SetColor(GameMaster.getInstance().UnitPlayerColor);
        }
    }

    /// <summary>
    /// Tints every armour renderer and the helmet. Renderer.material gives each renderer its own
    /// material instance, so other units sharing the material are not tinted.
    /// </summary>
    internal void SetColor(Color color)
    {
        foreach (var part in character.ArmorRenderers)
        {
            part.material.color = color;
        }
        character.HelmetRenderer.material.color = color;
    }

    /// <summary>
    /// Destroys the visual and forgets its key. Callers only pass names taken from the dictionary's
    /// own keys.
    /// </summary>
    private void RemoveEffect(string effectToDelete)
    {
        Destroy(effectsGameObjects[effectToDelete]);
        effectsGameObjects.Remove(effectToDelete);
    }

    /// <summary>
    /// The tile instantiates the prefab under EffectsParent. A null result throws, so a missing
    /// effect name stops the caller.
    /// </summary>
    public GameObject MakeEffect(string effectName)
    {
        var prefab = tile.MakeEffect(effectName, EffectsParent);
        if(prefab == null)
        {
            throw new Exception(effectName + " not found");
        }

        return prefab;
    }

    /// <summary>
    /// The final step of dying, reached through DeadCoroutine after the death effect.
    /// </summary>
    internal void StateDead()
    {
        Dead = true;
        AIProcessed = true;
        Destroy(gameObject);
    }

    public void Select()
    {
        unitManager.Select(this);
    }

    /// <summary>
    /// Dead units ignore clicks. For your own unit: in ability targeting, the ability is used on
    /// it; if it is already selected, it is deselected; otherwise it is selected and the method
    /// returns without AfterActionProcessing. Clicking an enemy while a unit is selected either
    /// uses the targeted ability or starts an attack.
    /// </summary>
    public override void Click()
    {
        MusicMaster.Instance.PlaySet("click", 1f);
        if (IsAlive())
        {
            if (unitManager.CanSelect())
            {
                if (unit != null && this.party == "player")
                {
                    if (unitManager.IsTargetingAbility())
                    {
                        unitManager.UseAbility(this);
                    }
                    else if (unitManager.isSelectingUnit() && this == unitManager.getSelectedUnit())
                    {
                        unitManager.Deselect();
                    }
                    else
                    {
                        unitManager.Select(this);
                        return;
                    }
                }
                else if (unit != null && this.party == "enemy" && unitManager.isSelectingUnit())
                {
                    if (unitManager.IsTargetingAbility())
                    {
                        unitManager.UseAbility(this);
                        unitManager.AfterActionProcessing();
                    }
                    else
                    {
                        unitManager.Attack(this);
                    }
                }
            }
            unitManager.AfterActionProcessing();
        }
    }

    internal List<TileControl> FindShortestSpotToHit(UnitControl targetUnit)
    {
        return FindShortestSpotToHit(targetUnit, RangeAttack);
    }

    /// <summary>
    /// Writes the live health into the unit's saved state before returning it, so callers reading
    /// UnitState see current health.
    /// </summary>
    public Unit getUnit()
    {
        unit.UnitState.health = this.health;
        return unit;
    }

    /// <summary>
    /// Returns the running attack coroutine, or null when nothing started. In range, the cost is 1.
    /// Out of range, the unit walks along FindShortestSpotToHit and pays one point per step plus
    /// one for the attack, so a three-tile path costs 2+1=3. Points are only taken when AttackUnit
    /// finishes.
    /// </summary>
    public Coroutine Attack(UnitControl targetUnit)
    {
        if(!moving && !attaking && !unitManager.isLocked())
        {
            if (InRange(targetUnit))
            {
                int cost = GetCost(new List<Vector3>(), 1);
                if (cost < 1)
                {
                    cost = 1;
                }
                if (HavePoint(cost))
                {
                    if (targetUnit.IsAlive())
                    return StartCoroutine(AttackUnit(targetUnit, new List<TileControl>(), true, cost));
                }
            }
            else
            {
                TileControl destinationTile = targetUnit.tile;
                if (destinationTile == null)
                {
                    return null;
                }
                // The direct path is only used to check that the target can be reached at all. The
                // unit moves along pathToHit, which stops at a tile in attack range.
                List<TileControl> path = GetComponent<BlockerPath>().FindTilePathByTile(this, destinationTile, false, true);
                List<TileControl> pathToHit = FindShortestSpotToHit(targetUnit, RangeAttack);
                if (path.Count > 1 || pathToHit.Count > 1)
                {
                    List<TileControl> movePath = pathToHit;
                    int cost = GetCost(movePath, 1);
                    if (cost < 1)
                    {
                        cost = 1;
                    }
                    if (HavePoint(cost))
                    {
                        if (targetUnit.IsAlive())
                        return StartCoroutine(AttackUnit(targetUnit, movePath, true, cost));
                    }
                }

            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the table with every count lowered by one and drops entries at 1 or below. {A:3,
    /// B:1} becomes {A:2}.
    /// </summary>
    internal void DecAbilityCooldown()
    {
        Dictionary<Ability, int> newAbilityCooldown = new Dictionary<Ability, int>();
        foreach (var ability in abilityCooldown.Keys)
        {
            if(abilityCooldown[ability] > 1)
            {
                newAbilityCooldown.Add(ability, abilityCooldown[ability] - 1);
            }
        }
        abilityCooldown = newAbilityCooldown;
    }

    internal void ShowSelectInfo()
    {
        ShowCrown();
        tile.Hop();
    }

    internal void ShowCrown()
    {
        arrowAnimator.gameObject.SetActive(true);
        arrowAnimator.SetTrigger("Show");
    }

    public void HideSelectInfo()
    {
        arrowAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Using the last allowed attack sets Points to 0, which ends the unit's actions even if it had
    /// points left.
    /// </summary>
    private void CheckAttaks()
    {
        if(Attacks >= MaxAttacks)
        {
            Points = 0;
        }
    }
    /// <summary>
    /// Adds up the bonus of every active, unlocked effect for one stat key. The lock around each
    /// effect means that if its ActiveEffect or getBonus reads a stat property, the nested GetBonus
    /// leaves that effect out instead of calling it again.
    /// </summary>
    private int GetBonus(string field)
    {
        int value = 0;
        foreach (var effect in effects)
        {
            if (effect.Active() && !effect.Locked())
            {
                effect.Lock();
                if (effect.ActiveEffect(this))
                {
                    value += effect.getBonus(this, field);
                }
                effect.Unlock();
            }
        }
        return value;
    }

    public int GetBaseDefense()
    {
        return defense;
    }
    /// <summary>
    /// Clamped to 0–100, so the (100 - Defense) factor in CalcHit stays between 0 and 100.
    /// </summary>
    public int Defense
    {
        get
        {
            var v = defense + GetBonus(UnitControl.DEFENSE);
            if (v < 0)
            {
                return 0;
            }
            if (v > 100)
            {
                return 100;
            }
            return v;
        }

        set => defense = value;
    }

    public int GetBaseMaxAttacks()
    {
        return maxAttacks;
    }

    /// <summary>
    /// At least one attack per turn, whatever the effects say.
    /// </summary>
    public int MaxAttacks
    {
        get
        {
            var v = maxAttacks + GetBonus(UnitControl.ATTACKS);
            if (v < 1)
            {
                return 1;
            }
            return v;
        }

        set => maxAttacks = value;
    }

    public int GetBaseAttackPerHit()
    {
        return 1;
    }

    /// <summary>
    /// The number of strikes one AttackUnit deals. The base is 1 and the result is never below 1.
    /// </summary>
    public int AttackPerHit
    {
        get
        {
            var v = 1 + GetBonus(UnitControl.ATTACKS_PER_HIT);
            if (v < 1)
            {
                return 1;
            }
            return v;
        }
    }

    public int GetBaseMaxPoints()
    {
        return maxPoints;
    }

    /// <summary>
    /// Floors at 0. RestorePoints copies this value into Points at the start of a turn.
    /// </summary>
    public int MaxPoints
    {
        get
        {
            var v = maxPoints + GetBonus(UnitControl.POINTS);
            if (v < 0)
            {
                return 0;
            }
            return v;
        }

        set => maxPoints = value;
    }

    public int GetBaseAttactHit()
    {
        return attackHit;
    }

    /// <summary>
    /// Raw damage before the target's Defense. Effects may lower it to 0 but not below.
    /// </summary>
    public int AttackHit
    {
        get
        {
            var v = attackHit + GetBonus(UnitControl.ATTACK);
            if (v < 0)
            {
                return 0;
            }
            return v;
        }

        set => attackHit = value;
    }

    public int GetBaseRangeAttack()
    {
        return rangeAttack;
    }

    /// <summary>
    /// At least 1, so a unit can always reach adjacent tiles for InRange and FindShortestSpotToHit.
    /// </summary>
    public int RangeAttack
    {
        get
        {
            var v = rangeAttack + GetBonus(UnitControl.RANGE);
            if (v < 1)
            {
                return 1;
            }
            return v;
        }

        set => rangeAttack = value;
    }

    public float GetBaseMaxHealth()
    {
        return maxHealth;
    }

    public float MaxHealth
    {
        get
        {
            var v = maxHealth + GetBonus(UnitControl.HEALTH);
            if (v < 0)
            {
                return 0;
            }
            return v;
        }

        set => maxHealth = value;
    }

    public float GetBaseHealth()
    {
        return health;
    }

    /// <summary>
    /// The getter rounds to two decimals and reports negative values as 0. The setter only caps at
    /// MaxHealth, so the raw field can go negative after a big hit. A raw 42.456 reads as 42.46 and
    /// -3.5 reads as 0.
    /// </summary>
    public float Health
    {
        get
        {
            var v = (float)Math.Round(health, 2);
            if (v < 0)
            {
                return 0;
            }
            return v;
        }

        set
        {
            if (value > MaxHealth)
            {
                health = MaxHealth;
            }
            else
            {
                health = value;
            }
        }
    }

    /// <summary>
    /// Clamped at zero on both read and write, so subtracting a larger cost leaves 0, not a
    /// negative number.
    /// </summary>
    public int Points
    {
        get
        {
            if (points < 0)
            {
                return 0;
            }
            return points;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            points = value;
        }
    }

    public int Attacks
    {
        get => attacks;
        set => attacks = value;
    }

    /// <summary>
    /// Used for the bar width, the UI thresholds, the flee trigger below 0.3 and CalcFleeAI.
    /// </summary>
    public float HealthRatio
    {
        get => Health / MaxHealth;
    }


    /// <summary>
    /// Starts a fresh turn: points go back to the effect-adjusted maximum and the attack count goes
    /// back to zero.
    /// </summary>
    internal void RestorePoints()
    {
        Points = MaxPoints;
        Attacks = 0;
    }

    internal void RestoreHealth()
    {
        Health = MaxHealth;
    }

    private bool HavePoint(int cost)
    {
        return cost <= Points;
    }

    /// <summary>
    /// Starts the AI turn. AIProcessed becomes true when it ends.
    /// </summary>
    internal void RunAI()
    {
        StartCoroutine(AI());
    }

    /// <summary>
    /// Runs only while the game is running. Each pass chooses one move and plays it, up to four
    /// passes while points remain. Points are set to 0 at the end so leftovers do not carry over,
    /// and AIProcessed is set even when the game was not running.
    /// </summary>
    private IEnumerator AI()
    {
        if (GameMaster.getInstance().Running())
        {
            unitManager.ReporpagatePoints(this);
            int trys = 0;
            List<BestAIMove> usedMoves = new List<BestAIMove>();
            while (Points > 0 && trys < 4)
            {
                trys++;
                yield return FindBestAIMove();
                if (bestAIMove == null)
                {
                    break;
                }
                usedMoves.Add(bestAIMove);
                // More than one flee in a turn ends the loop, so a unit cannot keep running back
                // and forth.
                if(usedMoves.FindAll(x => x.type == BestAIMove.Type.Flee).Count > 1)
                {
                    break;
                }
                // A Move or Flee aimed at the unit's own tile would change nothing, so the loop
                // stops there.
                if ((bestAIMove.type == BestAIMove.Type.Flee
                    || bestAIMove.type == BestAIMove.Type.Move) && bestAIMove.targetTile == tile)
                {
                    break;
                }
                // Targeted abilities go to their unit or tile target through
                // UnitManager.UseAbility, and untargeted ones through CastAbility. The loop then
                // waits the ability's time so its animation can finish.
                if (bestAIMove != null && bestAIMove.type == BestAIMove.Type.Ability)
                {
                    AbilityTarget abilityTarget = bestAIMove.ability;
                    if (abilityTarget != null)
                    {
                        if (abilityTarget.ability.IsTargeted())
                        {
                            if (abilityTarget.UnitTarget != null)
                            {
                                abilityTarget.UnitTarget.AITargeted = true;
                                unitManager.UseAbility(this, abilityTarget.UnitTarget, abilityTarget.ability);
                            }
                            if (abilityTarget.TileTarget != null)
                            {
                                abilityTarget.TileTarget.AITargeted = true;
                                unitManager.UseAbility(this, abilityTarget.TileTarget, abilityTarget.ability);
                            }
                        }
                        else
                        {
                            unitManager.CastAbility(this, abilityTarget.ability);
                        }

                        if (abilityTarget.UnitTarget != null)
                        {
                            abilityTarget.UnitTarget.AITargeted = false;
                        }
                        if (abilityTarget.TileTarget != null)
                        {
                            abilityTarget.TileTarget.AITargeted = false;
                        }

                        yield return new WaitForSeconds(abilityTarget.ability.time);
                    }
                }
                if (bestAIMove != null && bestAIMove.type == BestAIMove.Type.Attack)
                {
                    UnitControl enemy = bestAIMove.targetUnit;
                    if (enemy != null && enemy.Health > 0)
                    {
                        // Attack returns null when it cannot start, for example when points run
                        // short. The pass then does nothing and the loop tries again.
                        Coroutine coroutine = Attack(enemy);
                        if (coroutine != null)
                        {
                            enemy.AITargeted = true;
                            yield return coroutine;
                            enemy.AITargeted = false;
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                }
                if (bestAIMove != null && (bestAIMove.type == BestAIMove.Type.Move || bestAIMove.type == BestAIMove.Type.Flee))
                {
                    TileControl bestMove = bestAIMove.targetTile;
                    if (bestMove != null)
                    {
                        bestMove.AITargeted = true;
                        yield return Move(bestMove);
                        bestMove.AITargeted = false;
                        yield return new WaitForSeconds(0.1f);
                    }
                }

            }
            Points = 0;
        }
        AIProcessed = true;
        yield return null;
    }

    /// <summary>
    /// The steps are spread across frames with yield return null. Each heuristic reads
    /// tile.propagate distances, which PropagateTile fills in first, and adds candidates to
    /// bestAIMoves.
    /// </summary>
    private IEnumerator FindBestAIMove()
    {
        bestAIMoves = new List<BestAIMove>();
        bestAIMove = null;
        unitManager.PropagateTile(this, null);
        yield return null;
        AbilityAI();
        yield return null;
        AttackAI();
        yield return null;
        MoveToEnemyAI();
        yield return null;
        // Ping-based and position-based moves are only tried when MoveToEnemyAI found no reachable
        // approach.
        var moveCandidate = bestAIMoves.Find(x => x.type == BestAIMove.Type.Move);
        if (moveCandidate == null)
        {
            MoveByPingAI();
            yield return null;
            MoveAI();
            yield return null;
        }
        // Archers and mages always consider fleeing to a tile that keeps a unit in range, with
        // flee scores scaled to at most 3.
        if(unit.type == Unit.Type.Mage || unit.type == Unit.Type.Archer)
        {
            FleeAI(true);
            NormalizeAI(BestAIMove.Type.Flee, 3);
            yield return null;
        }
        // Below 30% health every unit also adds flee candidates. These come after the
        // normalization above, so they keep their raw scores.
        if (HealthRatio < 0.3)
        {
            FleeAI();
            yield return null;
        }
        // Scales attack scores so the best attack is worth 10.
        NormalizeAI(BestAIMove.Type.Attack, 10);
        yield return null;

        // When nothing was found, a unit with WaitAbility falls back to casting it on itself so it
        // still acts.
        if(bestAIMoves.Count == 0 && unit.UnitPrefab.HasSkill("WaitAbility") && Points > 0)
        {
            bestAIMoves.Add(new BestAIMove
            {
                type = BestAIMove.Type.Ability,
                ability = new AbilityTarget(abilities.Find(x => x.GetID() == "WaitAbility"), 100, this, null),
                targetTile = null,
                targetUnit = this,
                strength = 100
            });
        }

        // Sorts by descending strength.
        bestAIMoves.Sort(delegate (BestAIMove a, BestAIMove b) { return b.strength.CompareTo(a.strength); });
        yield return null;
        foreach (BestAIMove bestAIMove in bestAIMoves)
        {
            // A Move or Flee target is pulled back along its path: the target becomes the last of
            // the first Points+1 free tiles. With 2 points and a path of five free tiles, the
            // target becomes the third tile.
            int bestAIPoints = Points + 1;
            if(bestAIMove.type == BestAIMove.Type.Move || bestAIMove.type == BestAIMove.Type.Flee)
            {
                List<TileControl> tileControls = GetComponent<BlockerPath>().FindTilePathByTile(this, bestAIMove.targetTile, false, false);
                foreach (var tile in tileControls)
                {
                    if(!tile.IsBlocked() && (tile.unit == null || tile.unit == this))
                    {
                        if (bestAIPoints > 0)
                        {
                            bestAIMove.targetTile = tile;
                            bestAIPoints--;
                        }
                    }
                }
            }
            this.bestAIMove = bestAIMove;
            break;
        }
        yield return null;
    }

    /// <summary>
    /// Divides every strength of one type by the largest of that type and multiplies by amplitude,
    /// so the top one equals amplitude. Attack strengths 4 and 2 with amplitude 10 become 10 and 5.
    /// </summary>
    private void NormalizeAI(BestAIMove.Type type, int amplitude = 10)
    {
        BestAIMove maxBestAIMove = null;
        foreach (var bestAIMove in bestAIMoves)
        {
            if (bestAIMove.type == type)
            {
                if (maxBestAIMove == null)
                {
                    maxBestAIMove = bestAIMove;
                    continue;
                }
                if (maxBestAIMove.strength < bestAIMove.strength)
                {
                    maxBestAIMove = bestAIMove;
                }
            }
        }
        if (maxBestAIMove != null)
        {
            float max = maxBestAIMove.strength;
            foreach (var bestAIMove in bestAIMoves)
            {
                if (bestAIMove.type == type)
                {
                    bestAIMove.strength /= max;
                    bestAIMove.strength *= amplitude;
                }
            }
        }
    }

    /// <summary>
    /// Compares how many rounds this side needs to kill all enemies with how many rounds the
    /// enemies need to kill this side. It is true when either side deals no damage, or when the
    /// party has a ranged unit and incomingRounds × 1.2 is at least myRounds.
    /// </summary>
    public bool WorthToFlee()
    {
        int incomingDamage = 0;
        int incomingHealth = 0;
        foreach (var enemy in unitManager.FindEnemies(party))
        {
            incomingDamage += enemy.AttackHit;
            incomingHealth += (int)enemy.Health;
        }

        int myDamage = 0;
        int myHealth = 0;
        int distanceAttackUnits = 0;
        foreach (var unit in unitManager.FindUnits(party, false))
        {
            myDamage += unit.AttackHit;
            myHealth += (int)unit.Health;
            if (unit.IsDistance())
            {
                distanceAttackUnits++;
            }
        }

        if (myDamage == 0 || incomingDamage == 0)
        {
            return true;
        }

        // Integer division happens before the float conversion. Enemy health 60 against our damage
        // 20 gives 3 rounds, and our health 50 against their damage 20 gives 2, not 2.5.
        float incomingRounds = (incomingHealth / myDamage);
        float myRounds = (myHealth / incomingDamage);

        foreach(var enemy in unitManager.FindEnemies(party))
        {
            // An enemy in range that one hit can kill adds 10100 to myRounds (both checks pass).
            // One that two hits can kill adds 100. Either makes fleeing much less likely.
            if (InRange(enemy))
            {
                if((int)enemy.Health <= AttackHit)
                {
                    myRounds += 10000;
                }
                if ((int)enemy.Health <= AttackHit * 2)
                {
                    myRounds += 100;
                }
            }
        }

        if (distanceAttackUnits > 0 && (incomingRounds * 1.2) >= myRounds)
        {
            return true;
        }
        return false;
    }

    private bool IsDistance()
    {
        return unit.type == Unit.Type.Archer || unit.type == Unit.Type.Mage;
    }

    /// <summary>
    /// Gives up unless WorthToFlee agrees. Every reachable tile other than LastTile becomes a Flee
    /// candidate scored by CalcFleeAI. With mustHaveUnitInRange, tiles for which UnitsInRange
    /// reports zero, and the current tile, are skipped.
    /// </summary>
    private void FleeAI(bool mustHaveUnitInRange = false)
    {
        if (!WorthToFlee())
        {
            return;
        }

        List<TileControl> tileControls = GameMaster.getInstance().GetTiles();
        CalcFleeAI(tile);
        foreach (var tile in tileControls)
        {
            if (tile == LastTile)
            {
                continue;
            }
            int unitsInRange = tile.UnitsInRange(RangeAttack, party, false);
            int toFlee = CalcFleeAI(tile);
            if (unitsInRange == 0 && mustHaveUnitInRange)
            {
                continue;
            }
            if (tile == this.tile && mustHaveUnitInRange)
            {
                continue;
            }
            if ((tile.propagate.distance > 0)
                && tile.propagate.canMove)
            {
                bestAIMoves.Add(new BestAIMove
                {
                    type = BestAIMove.Type.Flee,
                    targetTile = tile,
                    strength = toFlee
                });
            }
        }
    }

    /// <summary>
    /// The sum of each enemy's distance to the tile, times 20, times the whole part of
    /// 1/HealthRatio. Enemies at 3 and 4 give 7×20=140; at 40% health, 1/0.4=2.5 truncates to 2, so
    /// 280. At full health the factor is 1.
    /// </summary>
    public int CalcFleeAI(TileControl tile)
    {
        return EnemiesTargeting(tile, true) * 20 * (int)(1 / HealthRatio);
    }

    public int CalcFleeAI()
    {
        return CalcFleeAI(tile);
    }

    /// <summary>
    /// For each reachable enemy, it paths toward the tile FindNextTileInPath returns from the
    /// enemy's tile. It then takes the first tile within Points steps that puts the enemy in range
    /// (strength -i), or else the furthest reachable one (strength -path.Count).
    /// </summary>
    private void MoveToEnemyAI()
    {
        foreach (var enemy in unitManager.FindEnemies(party))
        {
            TileControl nextTile = enemy.tile.FindNextTileInPath(true);
            if (enemy != null && enemy.tile.propagate.distance < 0)
            {
                continue;
            }
            if(nextTile == null)
            {
                continue;
            }
            List<TileControl> path = GetComponent<BlockerPath>().FindTilePathByTile(this, nextTile, true, true);
            if (path.Count > 1)
            {
                // With 3 points and a six-tile path, steps is 3. If path[1] is in range, the move
                // is path[1] with strength -1; otherwise it is path[3] with strength -6.
                int steps = Points;
                if (steps > path.Count - 1)
                {
                    steps = path.Count - 1;
                }
                int strength = -path.Count;
                TileControl bestMove = path[steps];
                for (int i = 0; i < steps; i++)
                {
                    if (path[i].Range(enemy) <= RangeAttack)
                    {
                        bestMove = path[i];
                        strength = -i;
                        break;
                    }
                }
                // A result equal to the current tile means the unit is already in place, so no
                // move is added.
                if (bestMove == tile)
                {
                    continue;
                }
                bestAIMoves.Add(new BestAIMove
                {
                    type = BestAIMove.Type.Move,
                    targetTile = bestMove,
                    strength = strength
                });
            }
        }
    }
    /// <summary>
    /// Uses the ping propagation from this unit's tile. Along the ping path to each enemy, it keeps
    /// the furthest empty, unblocked tile within Points steps and scores it -path.Count, so shorter
    /// routes rank higher.
    /// </summary>
    private void MoveByPingAI()
    {
        tile.PropagatePing();
        foreach (var enemy in unitManager.FindEnemies(party))
        {
            TileControl nextTile = enemy.tile.FindNextPing();
            if (enemy != null && !enemy.tile.ping.canMove)
            {
                continue;
            }
            if (enemy.tile.ping.distance < 0 || nextTile == null)
            {
                continue;
            }
            List<TileControl> path = GetComponent<BlockerPath>().FindTilePathByPing(tile, nextTile);
            if (path.Count > 1)
            {
                TileControl bestMove = null;
                for (int i = 1; i <= Math.Min(Points, path.Count - 1); i++)
                {
                    if (path[i].unit == null)
                    {
                        if (!path[i].IsBlocked())
                        {
                            bestMove = path[i];
                        }
                    }
                }

                if (bestMove == null || bestMove == tile)
                {
                    continue;
                }
                bestAIMoves.Add(new BestAIMove
                {
                    type = BestAIMove.Type.Move,
                    targetTile = bestMove,
                    strength = -path.Count
                });
            }
        }
    }

    /// <summary>
    /// Considers every reachable tile within Points distance. It adds only those whose CalcMoveAI
    /// score beats the current tile's, each with strength -position × 2.
    /// </summary>
    private void MoveAI()
    {
        List<TileControl> tileControls = GameMaster.getInstance().GetTiles();
        int myPosition = CalcMoveAI(tile);

        foreach (var tile in tileControls)
        {
            if (tile.propagate.canMove
                && tile.propagate.distance <= Points && tile != this.tile)
            {
                int position = CalcMoveAI(tile);
                if (position > myPosition)
                {
                    bestAIMoves.Add(new BestAIMove
                    {
                        type = BestAIMove.Type.Move,
                        targetTile = tile,
                        strength = -position * 2
                    });
                }
            }
        }
    }

    /// <summary>
    /// Adds up the tile's distance to each enemy, truncating each one to an integer.
    /// </summary>
    public int RangeToEnemies(TileControl tile)
    {
        int strenght = 0;
        foreach (var enemy in unitManager.FindEnemies(party))
        {
            strenght += (int)tile.Range(enemy);
        }
        return strenght;
    }

    /// <summary>
    /// Without calcRange, counts the enemies whose own attack range covers the tile. With
    /// calcRange, adds up every enemy's distance to the tile instead.
    /// </summary>
    public int EnemiesTargeting(TileControl tile, bool calcRange = false)
    {
        int strength = 0;
        foreach (var enemy in unitManager.FindEnemies(party))
        {
            if (enemy.InRange(tile) || calcRange)
            {
                if (calcRange)
                {
                    strength += (int)enemy.tile.Range(tile);
                } else
                {
                    strength++;
                }
            }
        }
        return strength;
    }

    /// <summary>
    /// Integer 10 divided by the total enemy distance, so closer tiles score higher: a total of 4
    /// gives 2 and a total of 11 gives 0. The zero check avoids dividing by zero.
    /// </summary>
    private int CalcMoveAI(TileControl tile)
    {
        int strenght = RangeToEnemies(tile);
        if (strenght == 0)
        {
            return 0;
        }
        return 10 / strenght;
    }

    /// <summary>
    /// Only living, reachable enemies already in range become Attack candidates. The score is
    /// CalcPoints plus 10 for a mage or 5 for an archer. A lethal hit scores 10000 plus that bonus.
    /// For example, 20 health taking 5 per hit gives 30/4=7, plus 10 at full health, so 17, or 22
    /// for an archer.
    /// </summary>
    private void AttackAI()
    {
        foreach (UnitControl enemy in unitManager.FindEnemies(party))
        {
            if (enemy == null || !enemy.IsAlive())
            {
                continue;
            }

            if (enemy != null && enemy.tile.propagate.distance < 0)
            {
                continue;
            }
            if (!InRange(enemy))
            {
                continue;
            }
            int distance = 0;
            if (!InRange(enemy))
            {
                distance = -enemy.tile.propagate.distance + RangeAttack;
            }
            float neededPoints = CalcPoints(enemy);
            float strength = distance - neededPoints;
            float overrideStrength = 0;
            if (enemy.tile.propagate.distance + 1 > Points && !InRange(enemy))
            {
                continue;
            }
            // CalcHit is computed on the enemy, so its Defense is included when deciding whether
            // this hit kills.
            if((enemy.Health - enemy.CalcHit(AttackHit)) <= 0)
            {
                strength = -10000;
                overrideStrength = 10000;
            }
            bestAIMoves.Add(new BestAIMove
            {
                type = BestAIMove.Type.Attack,
                targetUnit = enemy,
                strength = -strength + ((enemy.unit.type == Unit.Type.Mage) ? 10 : 0) +
                 ((enemy.unit.type == Unit.Type.Archer) ? 5 : 0),
                overrideStrength = overrideStrength
            });
        }
    }

    /// <summary>
    /// Each castable ability adds its best-scoring target as a candidate, using the target's score
    /// as the strength. Targets scoring zero or less are dropped.
    /// </summary>
    public void AbilityAI()
    {
        foreach (var ability in abilities)
        {
            if (CanCast(ability))
            {
                AbilityTarget bestTarget = GetBestAbilityTarget(ability);
                if (bestTarget != null && bestTarget.score > 0)
                {
                    bestAIMoves.Add(new BestAIMove
                    {
                        type = BestAIMove.Type.Ability,
                        ability = bestTarget,
                        targetTile = bestTarget.TileTarget,
                        targetUnit = bestTarget.UnitTarget,
                        strength = bestTarget.score
                    });
                }
            }
        }
    }

    /// <summary>
    /// The number of hits needed is health divided by damage, rounded up.
    /// </summary>
    private int CalcPoints(UnitControl enemy)
    {
        // CalcHit returns at least 0.1, so this division never divides by zero.
        int neededAttacks = (int)Mathf.Ceil(enemy.Health / enemy.CalcHit(AttackHit));
        // Example: 5 damage against 20 health gives Ceil(4) = 4 needed attacks, then 30 / 4 +
        // (int)(ratio * 10).
        return (30 / neededAttacks) + (int)(enemy.HealthRatio * 10);
    }

    /// <summary>
    /// True only for bows, not for firearms or other ranged weapon types.
    /// </summary>
    internal bool distanceAttack()
    {
        return character.WeaponType == WeaponType.Bow;
    }

    /// <summary>
    /// One point per tile stepped plus the attack cost. A four-tile path with Attack 1 costs 3+1=4,
    /// and an empty or single-tile path costs only Attack.
    /// </summary>
    private int GetCost(List<Vector3> pathToHit, int Attack = 0)
    {
        if (pathToHit.Count <= 1)
            return Attack;

        return (pathToHit.Count - 1) + Attack;
    }

    private int GetCost(List<TileControl> pathToHit, int Attack)
    {
        if (pathToHit.Count <= 1)
            return Attack;

        return (pathToHit.Count - 1) + Attack;
    }

    /// <summary>
    /// Locks the UnitManager and counts the attack up front. The unit then walks the path (cost 0,
    /// no notice), faces the target, and melee weapons close in to strike. Each of the AttackPerHit
    /// strikes plays its weapon animation or projectile and calls Hit. Afterwards the unit goes
    /// back to its tile, pays the cost, checks its attack limit, runs attack effects, unlocks and
    /// reports.
    /// </summary>
    private IEnumerator AttackUnit(UnitControl targetUnit, List<TileControl> path, bool Notice = true, int cost = 1)
    {
        if (targetUnit == null || !targetUnit.IsAlive())
        {
            yield return null;
        }
        unitManager.Lock();
        attaking = true;
        this.Attacks++;
        TileControl tile;
        if (path.Count > 0)
        {
            tile = path[path.Count - 1];
            yield return StartCoroutine(Movment(tile, path, false, 0));
        }
        Vector3 startingPoint = transform.position;
        // The starting point has its height forced to 1 for the melee return trip. The
        // localPosition reset at the end puts the unit exactly on its tile again.
        startingPoint.y = 1;
        TurnFace(targetUnit.transform.position);
        Vector3 unitTargetPoint = targetUnit.transform.position;
        float speed = 2f;

        if (character.WeaponType == WeaponType.Melee1H
            || character.WeaponType == WeaponType.Melee2H
            || character.WeaponType == WeaponType.MeleePaired
            || character.WeaponType == WeaponType.Supplies)
        {
            // Melee units run until they are within about 1.58 units (squared distance 2.5) of the
            // target's position.
            while((transform.position - unitTargetPoint).sqrMagnitude > 2.5f)
            {
                var step = speed * Time.deltaTime;
                character.Animator.SetBool("Run", true);
                transform.position = Vector3.MoveTowards(transform.position, unitTargetPoint, step);

                yield return null;
            }
        }
        character.Animator.SetBool("Ready", true);
        for (int i = 0; i < AttackPerHit; i++)
        {
            if (targetUnit == null || targetUnit.Dead)
            {
                //stop attacks when target unit dies
                break;
            }
            character.Animator.SetBool("Run", false);
            switch (character.WeaponType)
            {
                case WeaponType.Melee2H:
                    MusicMaster.Instance.PlaySet("hit");
                    character.Animator.SetTrigger("Slash");
                    yield return new WaitForSeconds(0.4f);
                    break;
                case WeaponType.Melee1H:
                case WeaponType.MeleePaired:
                    MusicMaster.Instance.PlaySet("hit");
                    // Even and odd frame counts choose between Slash and Jab, giving some variety.
                    character.Animator.SetTrigger(Time.frameCount % 2 == 0 ? "Slash" : "Jab");
                    ShowShout(new string[] { "Haaaaayaa!", "Your are dead!", "You better run!", "That's gonna hurt you!" }, 0.2f);

                    yield return new WaitForSeconds(0.4f);
                    break;
                case WeaponType.Bow:
                    {
                        PlayRandomSound("arrowLoad");
                        character.Animator.SetInteger("Charge", 2);
                        character.Animator.SetInteger("Charge", 1);
                        ShowShout(new string[] { "Haaaaayaa!", "Your are dead!", "You better run!", "That's gonna hurt you!" }, 0.1f);
                        yield return new WaitForSeconds(0.8f);
                        character.Animator.SetInteger("Charge", 2);

                        if (targetUnit != null)
                        {
                            Vector3 targetPoint = targetUnit.transform.position;
                            GameObject arrow = Instantiate(ArrowPrefab);
                            Transform child = arrow.transform.Find("Arrow");
                            arrow.transform.position = transform.position;
                            float sqrRemainingDistance = (arrow.transform.position - targetPoint).sqrMagnitude;
                            Vector2 from = mainCamera.WorldToScreenPoint(arrow.transform.position);
                            Vector2 to = mainCamera.WorldToScreenPoint(targetPoint);
                            // Finds the shot direction in screen space in degrees. The two +180
                            // offsets make a full turn, so the arrow's Z rotation matches that
                            // angle.
                            float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * 180 / Mathf.PI;
                            angle += 180;
                            child.transform.eulerAngles = new Vector3(45, 45, angle + 180);
                            PlayRandomSound("arrowStart");
                            // The arrow flies until it is within 0.1 units of where the target
                            // stood when it was fired (squared distance 0.01).
                            while (sqrRemainingDistance > 0.01f)
                            {
                                Vector3 explicitTargetPoint = targetPoint;
                                Vector3 newPostion = Vector3.MoveTowards(arrow.transform.position, explicitTargetPoint, inverseShotTime * Time.deltaTime);
                                arrow.transform.position = newPostion;
                                sqrRemainingDistance = (arrow.transform.position - targetPoint).sqrMagnitude;
                                yield return null;
                            }
                            Destroy(arrow);
                        }

                    }
                    break;
                case WeaponType.Supplies:
                    character.Animator.Play("UseSupply", 0);
                    yield return new WaitForSeconds(0.4f);
                    break;
                case WeaponType.Firearms1H:
                case WeaponType.Firearms2H:
                case WeaponType.FirearmsPaired:
                    {
                        PlayEffect("blast2");
                        MakeEffect("bottom_1");

                        if (targetUnit != null)
                        {
                            Vector3 targetPoint = targetUnit.transform.position;
                            GameObject arrow = Instantiate(MagicPrefab);
                            Transform child = arrow.transform.Find("Arrow");
                            arrow.transform.position = transform.position;
                            // This loop uses plain distance, so the bolt stops within 0.01 units.
                            float sqrRemainingDistance = (arrow.transform.position - targetPoint).magnitude;
                            Vector2 from = mainCamera.WorldToScreenPoint(arrow.transform.position);
                            Vector2 to = mainCamera.WorldToScreenPoint(targetPoint);
                            float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * 180 / Mathf.PI;
                            angle += 180;
                            child.transform.eulerAngles = new Vector3(45, 45, angle + 180);
                            while (sqrRemainingDistance > 0.01f)
                            {
                                Vector3 explicitTargetPoint = targetPoint;
                                Vector3 newPostion = Vector3.MoveTowards(arrow.transform.position, explicitTargetPoint, inverseShotTime * Time.deltaTime);
                                arrow.transform.position = newPostion;
                                sqrRemainingDistance = (arrow.transform.position - targetPoint).magnitude;
                                yield return null;
                            }
                            Destroy(arrow);
                        }
                        MusicMaster.Instance.PlaySet("hit");
                    }
                    break;
            }

            if (targetUnit != null)
            {
                // Each strike deals full AttackHit. The target's Defense is applied inside its own
                // Hit.
                targetUnit.Hit(AttackHit);
                switch (character.WeaponType)
                {
                    case WeaponType.Melee1H:
                    case WeaponType.Melee2H:
                    case WeaponType.MeleePaired:
                    case WeaponType.Supplies:
                        PlayRandomSound("2handedattack");
                        while ((transform.position - startingPoint).sqrMagnitude > 0.01f)
                        {
                            var step = speed * Time.deltaTime;

                            character.Animator.SetBool("Run", true);
                            transform.position = Vector3.MoveTowards(transform.position, startingPoint, step);

                            yield return null;
                        }
                        character.Animator.SetBool("Run", false);
                        break;
                    case WeaponType.Bow:
                        PlayRandomSound("arrowHit");
                        break;
                    case WeaponType.Firearms1H:
                    case WeaponType.Firearms2H:
                    case WeaponType.FirearmsPaired:
                        targetUnit.MakeEffect("explode_1");
                        break;

                }
            }
        }
        transform.position = startingPoint;
        transform.localPosition = Vector3.zero;
        attaking = false;
        // Points are paid only after the animation. The Points setter floors the result at zero.
        Points -= cost;
        CheckAttaks();
        // When this was the side's last hit, a short pause lets the final blow show before effects
        // and the turn flow continue.
        if (unitManager.isLastHit(party))
        {
            yield return new WaitForSeconds(0.2f);
        }
        RunEffects(UnitControl.ATTACK, targetUnit);
        yield return new WaitForSeconds(0.1f);
        unitManager.Unlock();
        if (Notice)
            unitManager.NoticeFinishedTask(this);

        yield return null;
    }

    /// <summary>
    /// Targeted abilities also need the target within the ability's own range. Untargeted ones rely
    /// only on the ability's CanTarget.
    /// </summary>
    internal bool CanCastAbility(UnitControl targetUnit, Ability ability)
    {
        if (targetUnit == null || ability == null)
        {
            return false;
        }
        if (ability.IsTargeted())
        {
            return ability.CanTarget(this, targetUnit) && InRange(targetUnit, ability.GetRange());
        }
        else
        {
            return ability.CanTarget(this, targetUnit);
        }
    }

    internal bool CanCastAbility(TileControl targetTile, Ability ability)
    {
        if (targetTile == null || ability == null)
        {
            return false;
        }
        if (ability.IsTargeted())
        {
            return ability.CanTarget(this, targetTile) && InRange(targetTile, ability.GetRange());
        }
        else
        {
            return ability.CanTarget(this, targetTile);
        }
    }

    /// <summary>
    /// Compares the tile distance reported by TileControl.Range with the effect-adjusted
    /// RangeAttack.
    /// </summary>
    public bool InRange(UnitControl targetUnit)
    {
        TileControl targetTile = targetUnit.tile;
        float distance = tile.Range(targetUnit);

        return tile.Range(targetUnit) <= RangeAttack;
    }

    public bool InRange(TileControl targetTile)
    {
        float distance = tile.Range(targetTile);

        return tile.Range(targetTile) <= RangeAttack;
    }

    public bool InRange(UnitControl targetUnit, float range)
    {
        TileControl targetTile = targetUnit.tile;
        float distance = tile.Range(targetUnit);

        return tile.Range(targetUnit) <= range;
    }

    public float Range(UnitControl targetUnit)
    {
        TileControl targetTile = targetUnit.tile;
        return tile.Range(targetUnit);
    }

    public bool InRange(TileControl targetTile, float range)
    {
        float distance = tile.Range(targetTile);

        return tile.Range(targetTile) <= range;
    }

    /// <summary>
    /// Scales the damage by the share Defense lets through, with a floor of 0.1, rounded to two
    /// decimals. Attack 10 against Defense 30 gives 700/100 = 7; against Defense 100 it gives 0.1.
    /// </summary>
    public float CalcHit(int attackHit)
    {
        float calculatedHit = attackHit * (100 - Defense);
        calculatedHit = calculatedHit / 100;
        if(calculatedHit < 0.1f)
        {
            calculatedHit = 0.1f;
        }
        return (float) Math.Round(calculatedHit, 2);
    }

    /// <summary>
    /// Applies the damage after Defense, shows the hit number and blood, shakes the camera for
    /// player units and may shout (15%). It then copies health into the unit state before checking
    /// for death.
    /// </summary>
    public void Hit(int attackHit)
    {
        // A player unit hit during the player's own turn counts as friendly fire and unlocks the
        // achievement.
        if (GameMaster.getInstance().playerTurn == "player")
        {
            if (this.primaryParty == "player")
            {
                SaveManager.Instance.UnlockAchivments(Achievement.FRIENDLY_FIRE);
            }
        }
        Tutorial.NoticeEvent("unit_hurt", primaryParty == "player");
        float hitValue = CalcHit(attackHit);

        Health -= hitValue;
        tile.SpawnHitPoint(hitValue);
        MakeEffect("blood");
        if (primaryParty == "player")
        {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 2f, .01f, 0.1f);
        }
        ShowShout(new string[] 
        { 
            "That's hurt!",
            "You little shit!",
            "I kill you!",
            "Au!", 
            "Don't mess with me!",
            "Danm!",
            "You will regret this!",
            "How could you?!",
            "You going down!",
            "Ouch!",
            "Aaaah!",
            "Help!",
            "Oh no!",
            "I don't like this!", 
            "Hey, you!", 
            "It stinks!", 
            "That's nothing.", 
            "That was close!", 
            "Go away.", 
            "Jeez..."}, 0.15f);

        unit.UnitState.health = Health;
        CheckHealth();
    }

    /// <summary>
    /// Dying from a hit also sets the DieBack animator flag. Die alone, as called from RunEffects,
    /// does not.
    /// </summary>
    public void CheckHealth()
    {
        if (Health <= 0)
        {
            Die();
            character.Animator.SetBool("DieBack", true);
                
        }
    }
    /// <summary>
    /// Frees the tile at once so others can path through it, marks the unit dead and done with its
    /// AI, and starts the delayed removal. It then picks a new player unit if none is selected and
    /// checks for a win. If no important unit is left, it loads the Gameover scene.
    /// </summary>
    public void Die()
    {
        Tutorial.NoticeEvent("unit_die", primaryParty == "player");
        Tutorial.NoticeEvent("important_die", unit.Important);
        tile.unit = null;
        Dead = true;
        AIProcessed = true;
        // A value of 1 keeps Update's Points == 0 checks, such as Crouch, off while the death
        // animation plays.
        Points = 1;
        InfoObject.SetActive(false);

        StartCoroutine(DeadCoroutine());
        if (!noDieSound)
        {
            MusicMaster.Instance.PlaySet("die");
        }
        tile.selectedUnitPropagate = new global::UnitManager.Propagate();
        if (UIInfo != null)
        {
            UIInfo.SetActive(false);
        }
        if (!unitManager.isSelectingUnit())
        {
            unitManager.SelectNextUnit("player");
        }

        GameMaster.getInstance().CheckWin();

        if (SaveManager.Instance.HasImportantUnit() == false)
        {
            GameMaster.getInstance().loading.SetActive(true);
            SceneManager.LoadScene("Gameover");
        }
    }

    /// <summary>
    /// Waits 0.5 seconds, plays the death effect on the tile, waits 0.1 more, then destroys the
    /// unit.
    /// </summary>
    private IEnumerator DeadCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        tile.MakeEffect("dead", null);

        yield return new WaitForSeconds(0.1f);
        StateDead();
    }

    /// <summary>
    /// Creates an effect visual after an optional delay in seconds, through a coroutine.
    /// </summary>
    public void SpawnEffect(string effectName, float delay = 0)
    {
        StartCoroutine(SpawnEffectCoroutine(effectName, delay));
    }

    private IEnumerator SpawnEffectCoroutine(string effectName, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        MakeEffect(effectName);
    }

    /// <summary>
    /// Walks the path, leaving out its last tile, and stops after the first tile within minRange of
    /// the target. The result is the path prefix up to the first spot the target can be hit from.
    /// </summary>
    private List<TileControl> FindShortestSpotToHit(UnitControl targetUnit, List<TileControl> path, int minRange = 1)
    {
        List<TileControl> tileControls = new List<TileControl>();
        for (int i = 0; i < path.Count - 1; i++)
        {
            if (path[i].Range(targetUnit) > minRange)
            {
                tileControls.Add(path[i]);
                continue;
            }
            tileControls.Add(path[i]);
            break;
        }
        return tileControls;
    }

    /// <summary>
    /// Picks the nearest free, reachable tile within minRange of the target whose distance is under
    /// Points, so one point is left for the strike. With 3 points, tiles at distances 0–2 qualify.
    /// With no candidate, it paths toward the target's own tile.
    /// </summary>
    private List<TileControl> FindShortestSpotToHit(UnitControl targetUnit, int minRange = 1)
    {
        TileControl destinationTile = targetUnit.tile;
        List<TileControl> possibleTile = GameMaster.getInstance().GetTiles().FindAll(tile =>
            tile.Range(targetUnit.tile) <= minRange
            && !tile.IsBlocked()
            && tile.unit == null
            && tile.propagate.canMove
            && (tile.propagate.distance < this.Points) 
        );
        possibleTile.Sort((x,y) => x.propagate.distance - y.propagate.distance);
        if(possibleTile.Count > 0)
        {
            destinationTile = possibleTile[0];
        }
        
        return GetComponent<BlockerPath>().FindTilePathByTile(this, destinationTile, false, true);
    }

    /// <summary>
    /// Must run before Start, which looks up the deploy icon from this unit's type.
    /// </summary>
    public void SetUnit(Unit _unit, int _x, int _y, TileControl _tile)
    {
        unit = _unit;
        x = _x;
        y = _y;
        tile = _tile;
    }

    /// <summary>
    /// Reduces the offset to -1, 0 or 1 on each axis, with anything within one unit counting as 0.
    /// It then mirrors the sprite on X. Standing at x 5 with the target at x 2 gives x = 1 and
    /// faces one way. The (1,1) and (-1,-1) diagonals and near offsets keep the current facing.
    /// </summary>
    public void TurnFace(Vector3 target)
    {
        Vector3 current = this.transform.position;
        float x = current.x - target.x;
        x = (x > 1 ? 1 : (x < -1 ? -1 : 0));

        float z = current.z - target.z;
        z = (z > 1 ? 1 : (z < -1 ? -1 : 0));

        if ((x == 1 && z == 0) || (x == 0 && z == -1) || (x == 1 && z == -1))
        {
            character.gameObject.transform.localScale = new Vector3(-Math.Abs(character.gameObject.transform.localScale.x), character.gameObject.transform.localScale.y, character.gameObject.transform.localScale.z);
        }
        else if ((x == -1 && z == 0) || (x == 0 && z == 1) || (x == -1 && z == 1))
        {
            character.gameObject.transform.localScale = new Vector3(Math.Abs(character.gameObject.transform.localScale.x), character.gameObject.transform.localScale.y, character.gameObject.transform.localScale.z);
        }
    }

    /// <summary>
    /// Moves the unit instantly: it frees the old tile, claims the new one and reparents. No points
    /// are spent, LastTile stays as it is and no move effects run.
    /// </summary>
    public void Teleport(TileControl target)
    {
        tile.Unlock();
        target.Lock(this);
        base.transform.position = target.unitParent.transform.position;
        base.transform.parent = target.unitParent.transform;
        this.tile = target;
    }

    /// <summary>
    /// Steps tile by tile at inverseMoveTime units per second. Every waypoint except the last is
    /// raised 0.5 above the destination height, giving a hop between tiles. The parameter tile is
    /// the destination and this.tile the old tile. At the end the unit snaps to the destination,
    /// records LastTile, claims the tile, unlocks the manager, runs move effects and reports.
    /// </summary>
    private IEnumerator Movment(TileControl tile, List<TileControl> path, bool Notice = true, int cost = 1)
    {

        moving = true;
        unitManager.Lock();
        this.tile.Unlock();
        for(int i = 0; i < path.Count - 1; i++)
        {
            Vector3 target = path[i + 1].transform.position;

            float sqrRemainingDistance = (transform.position - target).sqrMagnitude;
            TurnFace(target);
            PlayRandomSound("Move");
            while (sqrRemainingDistance > 0.001f)
            {
                Vector3 explicitTargetPoint = target;
                explicitTargetPoint.y = tile.unitParent.transform.position.y;
                if(i < path.Count - 2)
                {
                    explicitTargetPoint.y += 0.5f;
                }
                Vector3 newPostion = Vector3.MoveTowards(transform.position, 
                    explicitTargetPoint, 
                    inverseMoveTime * Time.deltaTime);
                transform.position = newPostion;
                sqrRemainingDistance = (transform.position - explicitTargetPoint).sqrMagnitude;

                yield return null;
            }
        }
        transform.position = tile.unitParent.transform.position;
        transform.parent = tile.unitParent.transform;
        transform.localPosition = Vector3.zero;
        LastTile = this.tile;
        this.tile = tile;
        tile.Lock(this);
        moving = false;
        unitManager.Unlock();

        RunEffects("move");

        if (Notice)
            unitManager.NoticeFinishedTask(this);
        yield return null;
    }

    /// <summary>
    /// Filters the path down to free tiles and charges one point per step, with a minimum of 1.
    /// Points are taken before the animation starts. A four-tile path costs 3. The return value is
    /// null when the unit is busy, the manager is locked, there is no step to take or points run
    /// short.
    /// </summary>
    public Coroutine Move(TileControl target)
    {
        if(!moving && !attaking && !unitManager.isLocked())
        { 
            List<TileControl> path = GetComponent<BlockerPath>().FindTilePathByTile(this, target, true, true);
            List<TileControl> finalPath = new List<TileControl>();
            foreach(var tile in path)
            {
                if(!tile.IsBlocked() && (tile.unit == null || tile.unit == this))
                {
                    
                    finalPath.Add(tile);
                }
            }
            if(finalPath.Count > 1)
            {
                int cost = GetCost(finalPath, 0);
                if(cost < 1)
                {
                    cost = 1;
                }
                if (HavePoint(cost))
                {
                    Points -= cost;
                    return StartCoroutine(Movment(target, finalPath, true, 1));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Calls the matching hook on each active effect. Effects still active afterwards are kept.
    /// Those that end, or were already inactive, get EndEffect and are dropped when the list is
    /// replaced. A hook that lowered health to zero or below then triggers Die.
    /// </summary>
    public void RunEffects(string type, UnitControl target = null)
    {
        List<Effect> toRemove = new List<Effect>();
        foreach (var effect in effects)
        {
            if (effect.Active())
            {
                switch (type)
                {
                    case "start_turn":
                        effect.OnStartTurn(this);
                        break;
                    case "end_turn":
                        effect.OnEndTurn(this);
                        break;
                    case UnitControl.ATTACK:
                        effect.OnAttack(this, target);
                        break;
                    case "move":
                        effect.OnMove(this);
                        break;
                }
                if (effect.Active())
                {
                    toRemove.Add(effect);
                }  
            }
            if (!effect.Active())
            {
                effect.EndEffect(this);
            }
        }
        effects = toRemove;
        if (Health <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// A targeted ability scores every unit and tile that passes CanCastAbility and returns the
    /// highest if it reaches minScore, or null if not. An untargeted ability lets the ability score
    /// itself.
    /// </summary>
    private AbilityTarget GetBestAbilityTarget(Ability ability, int minScore = 0)
    {
        if (ability.IsTargeted())
        {
            List<AbilityTarget> abilityTargets = new List<AbilityTarget>();
            List<UnitControl> allUnits = unitManager.FindUnits();
            List<TileControl> allTiles = GameMaster.getInstance().GetTiles();

            foreach (var unit in allUnits)
            {
                if (CanCastAbility(unit, ability))
                {
                    abilityTargets.Add(ability.CalcAI(this, unit));
                }
            }
            foreach (var tile in allTiles)
            {
                if (CanCastAbility(tile, ability))
                {
                    abilityTargets.Add(ability.CalcAI(this, tile));
                }
            }
            if (abilityTargets.Count > 0)
            {
                abilityTargets.Sort(AbilitySort);
                if(abilityTargets[0].score >= minScore)
                {
                    return abilityTargets[0];
                }
            }


        }
        else
        {
            return ability.CalcAI(this);
        }
        return null;
    }

    /// <summary>
    /// Sorts in descending order of score, so the first element is the best target.
    /// </summary>
    private int AbilitySort(AbilityTarget x, AbilityTarget y)
    {
        return y.score - x.score;
    }

    /// <summary>
    /// A value of -1 means use the unit's effect-adjusted RangeAttack.
    /// </summary>
    internal bool NoTargetInRange(int rangeAttack = -1)
    {
        if(rangeAttack == -1)
        {
            rangeAttack = RangeAttack;
        }
        foreach (var enemy in unitManager.FindEnemies(party))
        {
            if (InRange(enemy, rangeAttack))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns -1 when there are no enemies. Otherwise it gives the smallest distance, truncated to
    /// an integer.
    /// </summary>
    internal int RangeToNearestEnemy()
    {
        List<UnitControl> enemies = unitManager.FindEnemies(party);
        List<float> distances = new List<float>();
        foreach (var enemy in enemies)
        {
            distances.Add(Range(enemy));
        }
        distances.Sort();
        if(distances.Count > 0)
        {
            return (int)distances[0];
        }
        return -1;
    }

    /// <summary>
    /// Spawns an icon marker at the unit for each database skill whose id matches the ability.
    /// </summary>
    internal void SpawnAbilityEffect(Ability ability)
    {
        foreach (var item in GameMaster.getInstance().Database.Skills)
        {
            if(item.id == ability.GetID())
            {
                GameObject iconMark = Instantiate(iconInfoPrefab);
                iconMark.transform.position = transform.position;
                iconMark.GetComponent<IconInfo>().Sprite.sprite = item.icon;
            }
        }
    }

    internal void Propagate()
    {
        unitManager.PropagateTile(this, null);
    }

    public void HideShout()
    {
        shout.SetActive(false);
    }

    /// <summary>
    /// A shout is dropped while another is showing. The counter goes down when the Shout coroutine
    /// ends.
    /// </summary>
    public void ShowShout(string text)
    {
        if (ShoutLock == 0)
        {
            ShoutLock++;
            StartCoroutine(Shout(text));
        }
    }

    /// <summary>
    /// chance is a fraction: a roll from 0 to 100, divided by 100, must be at most chance, so 0.2
    /// gives about a one-in-five chance. The integer Random.Range leaves out its upper bound, so
    /// the chosen line is always inside the array.
    /// </summary>
    public void ShowShout(string[] texts, float chance = 0.2f)
    {
        if((Random.Range(0f, 100f) / 100f) <= chance)
        {
            ShowShout(texts[Random.Range(0, texts.Length)]);
            MusicMaster.Instance.PlaySet("shout", 0.7f);
        }
    }

    private IEnumerator Shout(string text)
    {
        shoutText.text = text;
        shout.SetActive(true);
        // Shows the bubble for 0.1 seconds per character, with a minimum of one second. A
        // 25-character line stays for 2.5 seconds.
        yield return new WaitForSeconds(Mathf.Max(1.0f, text.Length * 0.1f));
        HideShout();
        ShoutLock--;
    }
}
