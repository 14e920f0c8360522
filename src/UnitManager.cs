using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle state singleton: deploy queue, selection and hover, the action lock, player actions and
/// ability targeting, reachability (tile.propagate) and the sequential AI.
/// </summary>
public class UnitManager
{
    [System.Serializable]
    public class Propagate
    {
        public bool processed;
        public bool canReach;
        public bool canMove;
        public int distance = 1000000;

        internal Propagate Copy()
        {
            return (Propagate)MemberwiseClone();
        }
    }

    public class PropagateCheck
    {
        public bool canPropagate;
    }

    public class TileCheck
    {
        public bool canReach;
        public bool canMoveThrough;
        public bool canPropagate;
    }

    private static UnitManager instance;

    public List<Unit> Units = new List<Unit>();
    public Item CastingItem;
    private List<Unit> enemies = new List<Unit>();
    private UnitControl selected;
    private UnitControl hovered;
    private TileControl hoveredTile;
    private int lockCount;
    private UnitControl caster;
    private Ability ability;
    private List<UnitControl> cache;
    private List<UnitControl> aiQueue;
    private int aiRun;

    public static UnitManager getInstance()
    {
        if (instance == null)
        {
            instance = new UnitManager();
        }
        return instance;
    }

    /// <summary>
    /// Clears the existing instance in place, so components that kept a reference stay in step.
    /// </summary>
    public static void ResetInstance()
    {
        getInstance().clearUnits();
    }

    public void clearUnits()
    {
        Units.Clear();
        enemies.Clear();
        selected = null;
        hovered = null;
        hoveredTile = null;
        lockCount = 0;
        caster = null;
        ability = null;
        CastingItem = null;
        cache = null;
        aiQueue = null;
        aiRun++;
    }

    // Deploy queue

    public void AddNewUnit(Unit unit)
    {
        Units.Add(unit);
    }

    public void AddNewEnemy(Unit unit)
    {
        enemies.Add(unit);
    }

    public bool HasNextUnit()
    {
        return Units.Count > 0;
    }

    public Unit GetNextUnit()
    {
        Unit unit = Units[0];
        Units.RemoveAt(0);
        return unit;
    }

    public bool DeployingUnits()
    {
        return Units.Count > 0;
    }

    /// <summary>
    /// Spawns the queued enemies, in order, on the places MapLoader.PlaceEnemies picked.
    /// </summary>
    public void LoadEnemies()
    {
        List<TileControl> places = GameMaster.getInstance().GetComponent<MapLoader>().enemyPlaces;
        int i = 0;
        foreach (Unit unit in enemies)
        {
            while (i < places.Count && (places[i].unit != null || places[i].IsBlocked()))
            {
                i++;
            }
            if (i >= places.Count)
            {
                break;
            }
            places[i].ShowUnit(unit, "enemy");
        }
        enemies.Clear();
        InvalidCache();
    }

    public void RegisterUnitInfo(UnitControl unit)
    {
        GameObject info = GameMaster.getInstance().MakeUIInfo(unit);
        info.GetComponent<UIUnitInfo>().RegisterUnitControl(unit);
        unit.UIInfo = info;
        InvalidCache();
    }

    // Selection and hover

    public bool isSelectingUnit()
    {
        return selected != null && selected.IsAlive();
    }

    public UnitControl getSelectedUnit()
    {
        return selected;
    }

    public void Select(UnitControl unit)
    {
        if (selected != null && selected != unit)
        {
            selected.HideSelectInfo();
        }
        ClearTargeting();
        selected = unit;
        unit.ShowSelectInfo();
        PropagateSelected();
    }

    public void Deselect()
    {
        if (selected != null)
        {
            selected.HideSelectInfo();
        }
        selected = null;
        ClearTargeting();
        foreach (TileControl tile in Tiles())
        {
            tile.ResetDistance();
        }
    }

    /// <summary>
    /// Selects the next living unit of the party that still has points, after the current one.
    /// </summary>
    public void SelectNextUnit(string party)
    {
        List<UnitControl> units = FindUnits(party, false);
        int start = units.IndexOf(selected);
        for (int i = 1; i <= units.Count; i++)
        {
            UnitControl unit = units[(start + i + units.Count) % units.Count];
            if (unit.Points > 0)
            {
                Select(unit);
                return;
            }
        }
        Deselect();
    }

    public bool CanSelect()
    {
        return GameMaster.getInstance().IsTurn(GameMaster.PLAYER) && !isLocked() && !DeployingUnits();
    }

    public void RegisterHoverUnit(UnitControl unit)
    {
        hovered = unit;
    }

    public void UnregisterHoverUnit()
    {
        hovered = null;
    }

    public bool IsHoveringUnit()
    {
        return hovered != null;
    }

    public UnitControl GetHoveredUnit()
    {
        return hovered;
    }

    public void HoverTile(TileControl tile)
    {
        hoveredTile = tile;
    }

    public void NoMoreHover(TileControl tile)
    {
        if (hoveredTile == tile)
        {
            hoveredTile = null;
        }
    }

    public TileControl GetHoveredTile()
    {
        return hoveredTile;
    }

    // Lock

    public void Lock()
    {
        lockCount++;
    }

    public void Unlock()
    {
        if (lockCount > 0)
        {
            lockCount--;
        }
    }

    public void ForceUnlock()
    {
        lockCount = 0;
    }

    public bool isLocked()
    {
        return lockCount > 0;
    }

    public int GetLockFlag()
    {
        return lockCount;
    }

    // Player actions

    /// <summary>
    /// Player commands act only on the player's turn, unlocked, with a living player unit selected.
    /// </summary>
    private bool PlayerCanAct()
    {
        return isSelectingUnit() && selected.party == GameMaster.PLAYER
            && GameMaster.getInstance().IsTurn(GameMaster.PLAYER) && !isLocked();
    }

    public void MoveUnit(TileControl tile)
    {
        if (!PlayerCanAct())
        {
            return;
        }
        if (tile.unit != null)
        {
            if (tile.unit.party != selected.party)
            {
                Attack(tile.unit);
            }
            return;
        }
        selected.Move(tile);
    }

    public void Attack(UnitControl enemy)
    {
        if (PlayerCanAct())
        {
            // Attack reads tile.propagate, which must describe the attacker.
            PropagateTile(selected, null);
            selected.Attack(enemy);
        }
    }

    /// <summary>
    /// True when the party has no points left, so this was its last hit of the turn.
    /// </summary>
    public bool isLastHit(string party)
    {
        return FindUnits(party, false).TrueForAll(x => x.Points <= 0);
    }

    public bool IsTargetingAbility()
    {
        return ability != null;
    }

    public Ability GetAbility()
    {
        return ability;
    }

    /// <summary>
    /// A targeted ability starts targeting; any other runs at once. Abilities the unit owns cost
    /// their points here; an item's ability was paid for with the item.
    /// </summary>
    public void CastAbility(UnitControl caster, Ability ability)
    {
        if (caster.abilities.Contains(ability) && !caster.CanCast(ability))
        {
            return;
        }
        if (ability.IsTargeted())
        {
            this.caster = caster;
            this.ability = ability;
            MarkTargets();
            return;
        }
        Execute(caster, ability, null, null);
    }

    /// <summary>
    /// A unit click falls back to the unit's tile, and a tile click to the tile's unit, when only
    /// that one can be targeted.
    /// </summary>
    public void UseAbility(UnitControl target)
    {
        if (!IsTargetingAbility() || !PlayerCanAct())
        {
            return;
        }
        if (caster.CanCastAbility(target, ability))
        {
            UseTargeted(target, null);
        }
        else if (caster.CanCastAbility(target.tile, ability))
        {
            UseTargeted(null, target.tile);
        }
    }

    public void UseAbility(TileControl target)
    {
        if (!IsTargetingAbility() || !PlayerCanAct())
        {
            return;
        }
        if (caster.CanCastAbility(target, ability))
        {
            UseTargeted(null, target);
        }
        else if (target.unit != null && caster.CanCastAbility(target.unit, ability))
        {
            UseTargeted(target.unit, null);
        }
    }

    /// <summary>
    /// Leaves targeting, runs the ability, then charges the item it came from, if any.
    /// </summary>
    private void UseTargeted(UnitControl unitTarget, TileControl tileTarget)
    {
        UnitControl unit = caster;
        Ability used = ability;
        Item item = CastingItem;
        ClearTargeting();
        Execute(unit, used, unitTarget, tileTarget);
        if (item != null)
        {
            GameMaster.getInstance().GetItems().SubItem(item, 1);
            unit.Points--;
        }
    }

    public void UseAbility(UnitControl caster, UnitControl target, Ability ability)
    {
        Execute(caster, ability, target, null);
    }

    public void UseAbility(UnitControl caster, TileControl target, Ability ability)
    {
        Execute(caster, ability, null, target);
    }

    private void Execute(UnitControl caster, Ability ability, UnitControl unitTarget, TileControl tileTarget)
    {
        if (unitTarget != null)
        {
            ability.TargetUnit(caster, unitTarget);
        }
        else if (tileTarget != null)
        {
            ability.TargetTile(caster, tileTarget);
        }
        else
        {
            ability.Exec(caster);
        }
        if (caster.abilities.Contains(ability))
        {
            caster.Points -= ability.GetCost();
        }
        string visual = ability.GetVisualEffect();
        if (visual != "none")
        {
            if (unitTarget != null)
            {
                unitTarget.MakeEffect(visual);
            }
            else if (tileTarget != null)
            {
                tileTarget.MakeEffect(visual);
            }
            else
            {
                caster.MakeEffect(visual);
            }
        }
        caster.SpawnAbilityEffect(ability);
        UnitAnimator.GetInstance().RunAbilityAnimation(caster, ability);
        InvalidCache();
    }

    public void Reset()
    {
        ClearTargeting();
    }

    private void ClearTargeting()
    {
        if (ability == null && CastingItem == null)
        {
            return;
        }
        caster = null;
        ability = null;
        CastingItem = null;
        foreach (TileControl tile in Tiles())
        {
            tile.canTargetAbility = -1;
        }
    }

    private void MarkTargets()
    {
        foreach (TileControl tile in Tiles())
        {
            bool can = caster.CanCastAbility(tile, ability) || (tile.unit != null && caster.CanCastAbility(tile.unit, ability));
            tile.canTargetAbility = can ? 1 : -1;
        }
    }

    public void AfterActionProcessing()
    {
        if (isSelectingUnit())
        {
            PropagateSelected();
        }
        if (IsTargetingAbility())
        {
            MarkTargets();
        }
    }

    /// <summary>
    /// End of a move or attack, for player and AI units alike.
    /// </summary>
    public void NoticeFinishedTask(UnitControl unit)
    {
        InvalidCache();
        if (unit != selected || !isSelectingUnit())
        {
            return;
        }
        PropagateSelected();
        if (unit.Points <= 0 && unit.party == GameMaster.PLAYER)
        {
            SelectNextUnit(GameMaster.PLAYER);
        }
    }

    // Reachability

    /// <summary>
    /// Breadth-first distances in steps from the unit's tile (or from) over the four neighbours,
    /// written to every tile's propagate, and to selectedUnitPropagate for the selected unit.
    /// Blocked tiles are not reached; tiles of other units are reached but not entered.
    /// </summary>
    public void PropagateTile(UnitControl unit, TileControl from)
    {
        Flood(unit, from, true, unit == selected);
    }

    /// <summary>
    /// While an AI run is going, tile.propagate belongs to the AI unit, so only the selection
    /// overlay is rewritten.
    /// </summary>
    private void PropagateSelected()
    {
        Flood(selected, null, aiQueue == null || AIFinished(), true);
    }

    private void Flood(UnitControl unit, TileControl from, bool main, bool forSelected)
    {
        Dictionary<string, TileControl> dict = GameMaster.getInstance().GetComponent<MapLoader>().mapDict;
        Dictionary<TileControl, Propagate> result = new Dictionary<TileControl, Propagate>();
        foreach (TileControl tile in dict.Values)
        {
            result[tile] = new Propagate();
        }
        TileControl start = from != null ? from : unit.tile;
        result[start] = new Propagate() { processed = true, canReach = true, distance = 0 };
        Queue<TileControl> queue = new Queue<TileControl>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            TileControl current = queue.Dequeue();
            foreach (TileControl next in BlockerPath.Neighbours(current))
            {
                Propagate propagate = result[next];
                if (propagate.processed)
                {
                    continue;
                }
                propagate.processed = true;
                TileCheck check = Check(next, unit);
                if (check.canReach)
                {
                    propagate.canReach = true;
                    propagate.canMove = check.canMoveThrough;
                    propagate.distance = result[current].distance + 1;
                    if (check.canPropagate)
                    {
                        queue.Enqueue(next);
                    }
                }
            }
        }
        foreach (KeyValuePair<TileControl, Propagate> pair in result)
        {
            if (main)
            {
                pair.Key.propagate = pair.Value;
            }
            if (forSelected)
            {
                pair.Key.selectedUnitPropagate = main ? pair.Value.Copy() : pair.Value;
            }
        }
    }

    private TileCheck Check(TileControl tile, UnitControl unit)
    {
        bool free = tile.unit == null || tile.unit == unit;
        return new TileCheck() { canReach = !tile.IsBlocked(), canMoveThrough = free, canPropagate = free && !tile.IsBlocked() };
    }

    public void ReporpagatePoints(UnitControl unit = null)
    {
        InvalidCache();
        if (unit != null)
        {
            PropagateTile(unit, null);
        }
        else if (isSelectingUnit())
        {
            PropagateSelected();
        }
    }

    public void InvalidCache()
    {
        cache = null;
    }

    // Unit queries

    /// <summary>
    /// Every living unit; the list is cached until InvalidCache, and filtered at each read.
    /// </summary>
    public List<UnitControl> FindUnits()
    {
        if (cache == null)
        {
            cache = new List<UnitControl>();
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Unit"))
            {
                cache.Add(go.GetComponent<UnitControl>());
            }
        }
        return cache.FindAll(x => x != null && x.IsAlive());
    }

    /// <summary>
    /// Living units of the party; primary matches the side the unit started on rather than the
    /// current one.
    /// </summary>
    public List<UnitControl> FindUnits(string party, bool primary)
    {
        return FindUnits().FindAll(x => (primary ? x.primaryParty : x.party) == party);
    }

    public List<UnitControl> FindEnemies(string party)
    {
        return FindUnits().FindAll(x => x.party != party);
    }

    // AI

    /// <summary>
    /// Runs the party's units one after another, each until it reports AIProcessed.
    /// </summary>
    public void RunAI(string party)
    {
        aiQueue = FindUnits(party, false);
        foreach (UnitControl unit in aiQueue)
        {
            unit.AIProcessed = false;
        }
        GameMaster.getInstance().StartCoroutine(RunQueue(aiQueue, ++aiRun));
    }

    private IEnumerator RunQueue(List<UnitControl> units, int run)
    {
        foreach (UnitControl unit in units)
        {
            if (run != aiRun)
            {
                yield break;
            }
            if (unit == null || !unit.IsAlive())
            {
                continue;
            }
            unit.RunAI();
            while (unit != null && !unit.AIProcessed)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// False until a RunAI has started; then true once each of its units is done or gone.
    /// </summary>
    public bool AIFinished()
    {
        return aiQueue != null && aiQueue.TrueForAll(x => x == null || x.AIProcessed);
    }

    private List<TileControl> Tiles()
    {
        return GameMaster.getInstance().GetTiles();
    }
}
