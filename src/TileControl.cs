/*
 * A battle-map grid cell. Each frame it repaints itself to show game state, and it spawns and
 * tracks the unit standing on it. Clicks and hovers are passed to the unit manager, and it can run
 * a ping distance flood fill across the map. Update clears every highlight and then tests its
 * conditions in a fixed order, so a later match overwrites the colours and highlightType of an
 * earlier one. The unit field is set by ShowUnit or Lock and cleared by Unlock. FindNextTileInPath
 * and FindNextPing step downhill through the propagate and ping distances, so those distances must
 * be filled before either is called.
 */
using Assets.HeroEditor.Common.CharacterScripts;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileControl : HitBehavior
{
    public const string GRASS = "grass";
    public const string DIRT = "dirt";
    public GameObject unitPrefab;
    public GameObject unitParent;
    UnitManager unitManager;
    public int x;
    public int y;
    public UnitControl unit;
    public GameObject infoMesh;
    public GameObject infoMeshFront;
    public GameMaster gameMaster;
    public GameObject EffectParent;
    public SpriteRenderer targetInfo;
    public SpriteRenderer sprite;
    /// <summary>
    /// A value above 0 marks this tile as targetable by the ability currently being aimed;
    /// ResetDistance puts it back to -1.
    /// </summary>
    public int canTargetAbility = -1;
    protected Animator animator;
    public enum DeployFieldType { None, Player, Enemy };
    public DeployFieldType deployField;
    internal bool AITargeted;
    internal bool AIHitTargeted;
    public Sprite rangeTargetInfo;
    public Sprite attackTargetInfo;
    public bool Blocked;
    public int BlockedTime;
    /// <summary>
    /// FindNextTileInPath reads these distances; selectedUnitPropagate is tested in Update against
    /// the selected unit's Points; PropagatePing writes ping.
    /// </summary>
    public UnitManager.Propagate propagate;
    public UnitManager.Propagate selectedUnitPropagate;
    public UnitManager.Propagate ping;
    public string type = "tile";
    /// <summary>
    /// Code of the last highlight rule that matched this frame: -1 means none, and 1 to 15 name the
    /// branches in Update.
    /// </summary>
    public int highlightType = -1;
    /// <summary>
    /// Gives each tile its own random animation speed and time offsets, so that tiles on the map do
    /// not animate in step.
    /// </summary>
    private void Start()
    {
        animator = GetAnimator();
        unitManager = UnitManager.getInstance();
        animator.SetFloat("SpeedMultiplayer", UnityEngine.Random.Range(0.7f, 1f));
        animator.SetFloat("Offset", UnityEngine.Random.Range(0f, 10f));
        animator.SetFloat("OffsetSmall", UnityEngine.Random.Range(0f, 1f));
    }

    public Animator GetAnimator()
    {
        // The tile's Animator sits on its first child, so this call needs that child to exist.
        return transform.GetChild(0).GetComponent<Animator>();
    }

    public void ResetDistance()
    {
        // Drops the previous selected-unit reach data, so the move highlight in Update no longer
        // reads stale distances.
        selectedUnitPropagate = new UnitManager.Propagate() { };
        canTargetAbility = -1;
    }

    public bool isLocked()
    {
        return unit != null;
    }

    /// <summary>
    /// Everything is first reset to hidden and white, so a highlight lasts only for a frame in
    /// which a rule still matches. Each later rule overrides an earlier one. For a blocked tile,
    /// only the Blocked animator flag is set.
    /// </summary>
    public void Update()
    {
        infoMesh.SetActive(false);
        infoMeshFront.SetActive(false);
        targetInfo.gameObject.SetActive(false);
        highlightType = -1;
        this.SetRenderColor(Color.white);
        this.animator.SetBool("Blocked", this.IsBlocked());
        if (this.IsBlocked())
        {
            return;
        }
        if (this.unit != null && this.unit.party == "player")
        {
            this.highlightType = 1;
            this.SetRenderColor(this.gameMaster.UnitPlayerColor);
        }
        if (this.unit != null && this.unit.party == "enemy")
        {
            this.SetRenderColor(this.gameMaster.UnitEnemyColor);
            this.highlightType = 2;
        }
        if (this.AITargeted)
        {
            this.SetInfoColor(this.gameMaster.selectedColor);
            this.SetRenderColor(this.gameMaster.selectedRenderColor);
            this.highlightType = 3;
        }
        if ((this.unit != null && this.unit.AITargeted) || this.AIHitTargeted)
        {
            this.SetInfoColor(this.gameMaster.enemyColor);
            this.SetRenderColor(this.gameMaster.enemyRenderColor);
            this.highlightType = 4;
        }
        if (this.unitManager.DeployingUnits())
        {
            if (this.deployField == DeployFieldType.Player)
            {
                this.SetInfoColor(this.gameMaster.playerColor);
                this.SetRenderColor(this.gameMaster.playerRenderColor);
                this.highlightType = 5;
            }
            if (this.deployField == DeployFieldType.Enemy)
            {
                this.SetInfoColor(this.gameMaster.enemyColor);
                this.SetRenderColor(this.gameMaster.enemyRenderColor);
                this.highlightType = 6;
            }
        }
        // While units are being deployed or the manager is locked, only the party and deploy
        // colours above are applied.
        if (this.unitManager.DeployingUnits() || this.unitManager.isLocked() || this.IsBlocked())
        {
            return;
        }
        // A ranged attacker (RangeAttack above 1) that is idle, has points left and is not aiming
        // an ability marks every tile in its range that is empty or holds another party's unit.
        if (!this.unitManager.IsTargetingAbility() && this.unitManager.isSelectingUnit() && !this.unitManager.getSelectedUnit().IsMoving() && this.unitManager.getSelectedUnit().Points > 0 && this.unitManager.getSelectedUnit().InRange(this))
        {
            if (this.unit == null || this.unit.party != this.unitManager.getSelectedUnit().party)
            {
                if (this.unitManager.getSelectedUnit().RangeAttack > 1)
                {
                    this.SetInfoColor(this.gameMaster.enemyColor);
                    this.SetRenderColor(this.gameMaster.enemyRenderColor);
                    this.highlightType = 7;
                }
            }
        }
        if (this.unitManager.isSelectingUnit() && this.unit != null && this.unitManager.getSelectedUnit() == this.unit && !this.unitManager.getSelectedUnit().IsMoving())
        {
            this.SetInfoColor(this.gameMaster.selectedColor);
            this.SetRenderColor(this.gameMaster.selectedRenderColor);
            this.highlightType = 8;
        }
        // Marks tiles the selected unit can reach within its remaining Points. With Points 2, a
        // tile at distance 2 is lit and one at distance 3 is not. Empty tiles get the move colour;
        // an enemy tile gets the attack colour only for melee units (RangeAttack 1).
        if (!this.unitManager.IsTargetingAbility() && this.unitManager.isSelectingUnit() && this.selectedUnitPropagate != null && this.selectedUnitPropagate.canReach && this.selectedUnitPropagate.distance <= this.unitManager.getSelectedUnit().Points && !this.unitManager.getSelectedUnit().IsMoving())
        {
            if (this.unit == null)
            {
                this.SetInfoColor(this.gameMaster.playerColor);
                this.SetRenderColor(this.gameMaster.playerRenderColor);
                this.highlightType = 9;
            }
            if (this.unit != null && this.unit.party != this.unitManager.getSelectedUnit().party && this.unitManager.getSelectedUnit().RangeAttack == 1)
            {
                this.SetInfoColor(this.gameMaster.enemyColor);
                this.SetRenderColor(this.gameMaster.enemyRenderColor);
                this.highlightType = 10;
            }
        }
        // Shows the threat range of the hovered unit, leaving out the tile it stands on. Archers
        // and Mages use the range icon and every other type uses the attack icon.
        if (this.unitManager.IsHoveringUnit() && this != this.unitManager.GetHoveredUnit().tile && this.unitManager.GetHoveredUnit().InRange(this) && !this.unitManager.IsTargetingAbility())
        {
            var unit = this.unitManager.GetHoveredUnit().getUnit();
            if (unit.type == Unit.Type.Archer || unit.type == Unit.Type.Mage)
            {
                this.SetTargetRenderColor(this.gameMaster.targetColor, this.rangeTargetInfo);
                this.highlightType = 11;
            }
            else
            {
                this.SetTargetRenderColor(this.gameMaster.targetColor, this.attackTargetInfo);
                this.highlightType = 15;
            }
        }
        // While an ability is being aimed, targetable tiles are shown first. Then the area the
        // ability would hit from the hovered tile is coloured; the hovered tile is checked before
        // the hovered unit's tile.
        if (this.unitManager.isSelectingUnit() && this.unitManager.IsTargetingAbility())
        {
            if (!this.unitManager.getSelectedUnit().IsMoving())
            {
                if (this.canTargetAbility > 0)
                {
                    this.SetInfoColor(this.gameMaster.targetingColor);
                    this.SetRenderColor(this.gameMaster.targetingRenderColor);
                    this.highlightType = 12;
                }
                if (this.unitManager.GetHoveredTile() != null && this.unitManager.GetHoveredTile().canTargetAbility > 0 && this.unitManager.GetAbility().WillHit(this.unitManager.GetHoveredTile(), this))
                {
                    this.SetInfoColor(this.gameMaster.enemyColor);
                    this.SetRenderColor(this.gameMaster.enemyRenderColor);
                    this.highlightType = 13;
                }
                else if (this.unitManager.GetHoveredUnit() != null && this.unitManager.GetHoveredUnit().tile.canTargetAbility > 0 && this.unitManager.GetAbility().WillHit(this.unitManager.GetHoveredUnit().tile, this))
                {
                    this.SetInfoColor(this.gameMaster.enemyColor);
                    this.SetRenderColor(this.gameMaster.enemyRenderColor);
                    this.highlightType = 14;
                }
            }
        }
    }

    /// <summary>
    /// Only lengthens a block. With BlockedTime at 3, Block(2) keeps 3 and Block(5) sets 5.
    /// </summary>
    internal void Block(int time)
    {
        if (this.BlockedTime < time)
        {
            this.BlockedTime = time;
        }
    }

    /// <summary>
    /// Counts units in the square of side 2*range+1 centred on this tile, including the tile
    /// itself; range 1 checks 9 cells. With ownParty true it counts units of the given party, and
    /// with false it counts units of every other party. Cells that are not placed are skipped.
    /// </summary>
    internal int UnitsInRange(int range, string party, bool ownParty = true)
    {
        int result = 0;
        for (int xoffset = -range; xoffset <= range; xoffset++)
        {
            for (int yoffset = -range; yoffset <= range; yoffset++)
            {
                if (this.gameMaster.IsTilePlaced(this.x + xoffset, this.y + yoffset))
                {
                    TileControl tile = this.gameMaster.GetTile(this.x + xoffset, this.y + yoffset);
                    if (tile.unit != null)
                    {
                        if (ownParty && tile.unit.party == party)
                        {
                            result++;
                        }
                        if (!ownParty && tile.unit.party != party)
                        {
                            result++;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Writes the Hover parameter only when its value actually changes.
    /// </summary>
    private void SetHover(bool hover)
    {
        if (!this.animator.GetBool("Hover") && hover)
        {
            this.animator.SetBool("Hover", true);
        }
        if (this.animator.GetBool("Hover") && !hover)
        {
            this.animator.SetBool("Hover", false);
        }
    }

    public void OnMouseEnter()
    {
        // The hover animation is shown only on empty player deploy tiles during deployment. The
        // manager is told about the hover in every case, and exit always clears the flag.
        if (this.unitManager.DeployingUnits() && this.unit == null && this.deployField == DeployFieldType.Player)
        {
            this.transform.GetChild(0).GetComponent<Animator>().SetBool("Hover", true);
        }
        this.unitManager.HoverTile(this);
    }

    public void OnMouseExit()
    {
        this.transform.GetChild(0).GetComponent<Animator>().SetBool("Hover", false);
        this.unitManager.NoMoreHover(this);
    }

    /// <summary>
    /// Both info meshes are switched on here; Update switches them off at the start of each frame.
    /// </summary>
    private void SetInfoColor(Color color)
    {
        this.infoMesh.SetActive(true);
        this.infoMesh.GetComponent<Renderer>().material.color = color;
        this.infoMeshFront.SetActive(true);
        this.infoMeshFront.GetComponent<Renderer>().material.color = color;
    }

    private void SetRenderColor(Color color)
    {
        this.sprite.material.color = color;
    }

    /// <summary>
    /// If no sprite is given, the previously assigned target sprite is kept.
    /// </summary>
    private void SetTargetRenderColor(Color color, Sprite sprite = null)
    {
        this.targetInfo.gameObject.SetActive(true);
        if (sprite != null)
        {
            this.targetInfo.sprite = sprite;
        }
        this.targetInfo.material.color = color;
    }

    /// <summary>
    /// Builds a UnitControl under unitParent. Maximum stats, range, hits, defense, attacks,
    /// abilities and effects come from the unit's prefab, and current health comes from its saved
    /// state. Any party other than "enemy" becomes "player", and only player units are registered
    /// with the manager's unit info. The tile then holds the new control. Important units also
    /// raise a tutorial notice.
    /// </summary>
    public UnitControl ShowUnit(Unit unit, string party)
    {
        var obj = Instantiate(this.unitPrefab, unitParent.transform);
        var unitControl = obj.GetComponent<UnitControl>();
        var unitPrefab = unit.UnitPrefab;
        var characterPrefab = Instantiate(gameMaster.AutoCharacter, unitControl.characterPlacer.transform);
        unitControl.character = characterPrefab.GetComponent<Assets.HeroEditor.Common.CharacterScripts.Character>();
        characterPrefab.transform.localScale = Vector3.one * unit.UnitPrefab.scale;
        unitControl.AssignLook(unitPrefab.unitLook);
        obj.SetActive(true);
        obj.name = unit.UnitPrefab.name;
        unitControl.MaxHealth = unitPrefab.health;
        unitControl.Health = unit.UnitState.health;
        unitControl.MaxPoints = unitPrefab.points;
        unitControl.Points = unitPrefab.points;
        // A saved points value of -1 means the unit starts with full prefab points; a saved 0
        // keeps it at 0.
        if (unit.UnitState.points > -1 )
        {
            unitControl.Points = unit.UnitState.points;
        }
        unitControl.RangeAttack = unitPrefab.range;
        unitControl.AttackHit = unitPrefab.hits;
        unitControl.Defense = unitPrefab.defense;
        unitControl.MaxAttacks = unitPrefab.attacks;
        foreach (var a in unitPrefab.abilities)
        {
            unitControl.AssignAbility(unitControl.factory.GetAbility(a));
        }
        foreach (var e in unitPrefab.effects)
        {
            unitControl.AssignEffect(unitControl.factory.GetEffect(e));
        }
        unitControl.SetUnit(unit, this.x, this.y, this);
        if (party == "enemy")
        {
            unitControl.party = "enemy";
            unitControl.primaryParty = "enemy";
        }
        else
        {
            unitControl.party = "player";
            unitControl.primaryParty = "player";
        }
        unitControl.SetColorByParty();
        unitControl.SpawnEffect("dead", 0.8f);
        if(unitControl.party == "player")
        {
            unitManager.RegisterUnitInfo(unitControl);
        }
        this.unit = unitControl;
        Lock(unitControl);
        if(unit.Important)
            Tutorial.InfoChain("king_in_battle", "#red=Attention!# #green=King# is on the battlefield! If you lose this unit, you #red=lose your game#! Although this unit is powerful, you have to be extra careful.", true, TutorialStep.Servant.Military);
        return unitControl;
    }

    /// <summary>
    /// While a unit is waiting to be deployed, an empty tile accepts it only if it is a player
    /// deploy field. A unit deployed during the enemy turn gets 0 points, and once deployment ends
    /// the AI is started after a delay and the method returns. Otherwise, with a unit selected, the
    /// click either uses the ability being aimed on this tile or moves the unit there.
    /// AfterActionProcessing runs for every click that does not deploy a unit.
    /// </summary>
    public override void Click()
    {
        MusicMaster.Instance.PlaySet("click");

        if (unitManager.HasNextUnit() && !isLocked() && unit == null)
        {
            if (deployField != DeployFieldType.Player)
                return;
            var unit = unitManager.GetNextUnit();
            var unitControl = ShowUnit(unit, "player");
            if(gameMaster.IsTurn("enemy"))
            {
                unitControl.Points = 0;
                if(!unitManager.DeployingUnits())
                {
                    gameMaster.RunAIDelayed();
                    return;
                }
            }
            Tutorial.NoticeEvent("battle_deployed", !unitManager.DeployingUnits());
            // When the last unit has been placed, selection moves to the next player unit.
            if (!unitManager.DeployingUnits())
            {
                unitManager.SelectNextUnit("player");
            }
            return;
        }
        if (unitManager.isSelectingUnit())
        {
            if (unitManager.IsTargetingAbility())
            {
                unitManager.UseAbility(this);
            }
            else
            {
                unitManager.MoveUnit(this);
            }
        }
        unitManager.AfterActionProcessing();
    }

    /// <summary>
    /// The Active trigger fires only when the tile is switched on; the renderer on the first
    /// grandchild is enabled or disabled to match.
    /// </summary>
    public void SetActive(bool active)
    {
        Transform tileObject = transform.GetChild(0);
        if (active)
        {
            tileObject.GetComponent<Animator>().SetTrigger("Active");
        }
        tileObject.GetChild(0).GetComponent<Renderer>().enabled = active;
    }

    public void Lock(UnitControl _unit)
    {
        this.unit = _unit;
    }

    public void Unlock()
    {
        this.unit = null;
    }

    /// <summary>
    /// Returns null when the game master has no effect under this name. With no parent given, the
    /// effect is created under the tile itself.
    /// </summary>
    public GameObject MakeEffect(string effectName, GameObject parent = null)
    {
        var effectPrefab = this.gameMaster.GetEffect(effectName);
        if (effectPrefab != null)
        {
            if(parent == null)
            {
                parent = this.gameObject;
            }
            var effect = Instantiate(effectPrefab, parent.transform);
            if (effect != null)
            {
                return effect;
            }
        }
        return null;
    }

    /// <summary>
    /// The marker is created at the tile's position with no parent. Its scale is attackHit*0.4
    /// clamped to 0.7–1.0: a hit of 1 gives 0.7, 2 gives 0.8 and 3 gives 1.0.
    /// </summary>
    public void SpawnHitPoint(float attackHit)
    {
        var hitPointPrefab = GameMaster.getInstance().hitPointPrefab;
        var hitPoint = GameObject.Instantiate(hitPointPrefab);
        hitPoint.transform.position = this.transform.position;
        hitPoint.transform.localScale = Vector3.one * Mathf.Clamp(attackHit * 0.4f, 0.7f, 1.0f);
        hitPoint.GetComponent<HitPoints>().points = attackHit;
    }

    public void Hop()
    {
        GetAnimator().SetTrigger("Hop");
    }

    public float Range(UnitControl targetUnit)
    {
        return Range(targetUnit.tile);
    }

    /// <summary>
    /// Euclidean distance in grid coordinates; a diagonal neighbour is about 1.414 away.
    /// </summary>
    public float Range(TileControl targetTile)
    {
        return Vector2.Distance(new Vector2(x, y), new Vector2(targetTile.x, targetTile.y));
    }

    /// <summary>
    /// Looks at the four orthogonal neighbours in the map dictionary, keyed by "x,y". It returns
    /// the first whose propagate distance is above 0 and below this tile's distance, checking x-1
    /// first, then y-1, y+1 and x+1. For a move, the neighbour must also be reachable, passable,
    /// empty and unblocked; otherwise it only needs to be reachable and unblocked. Returns null
    /// when no neighbour fits.
    /// </summary>
    public TileControl FindNextTileInPath(bool ForMove = true)
    {
        var mapLoader = GameMaster.getInstance().GetComponent<MapLoader>();
        var dict = mapLoader.mapDict;
        int currentIndex = this.propagate.distance;
        for (int xoffset = -1; xoffset <= 1; xoffset ++)
        {
            for (int yoffset = -1; yoffset <= 1; yoffset++)
            {
                // Keeps only the four orthogonal offsets; diagonals and the zero offset have a sum
                // other than 1.
                if (Math.Abs(xoffset) + Math.Abs(yoffset) == 1)
                {
                    int xNew = this.x + xoffset;
                    int yNew = this.y + yoffset;
                    if (dict.ContainsKey(xNew + "," + yNew))
                    {
                        if(dict[xNew + "," + yNew].propagate.distance > 0 && dict[xNew + "," + yNew].propagate.distance < currentIndex)
                        {
                            if(ForMove && dict[xNew + "," + yNew].propagate.canReach && dict[xNew + "," + yNew].propagate.canMove && dict[xNew + "," + yNew].unit == null && !dict[xNew + "," + yNew].IsBlocked())
                            {
                                return dict[xNew + "," + yNew];
                            }
                            if (!ForMove && dict[xNew + "," + yNew].propagate.canReach && !dict[xNew + "," + yNew].IsBlocked())
                            {
                                return dict[xNew + "," + yNew];
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same downhill step as FindNextTileInPath, but over ping distances. The start of the ping has
    /// distance 0 and is never returned, so a walk ends with null next to it.
    /// </summary>
    public TileControl FindNextPing()
    {
        var mapLoader = GameMaster.getInstance().GetComponent<MapLoader>();
        var dict = mapLoader.mapDict;
        int currentIndex = this.ping.distance;
        for (int xoffset = -1; xoffset <= 1; xoffset ++)
        {
            for (int yoffset = -1; yoffset <= 1; yoffset++)
            {
                if (Math.Abs(xoffset) + Math.Abs(yoffset) == 1)
                {
                    int xNew = this.x + xoffset;
                    int yNew = this.y + yoffset;
                    if (dict.ContainsKey(xNew + "," + yNew))
                    {
                        if(dict[xNew + "," + yNew].ping.distance > 0 
                            && dict[xNew + "," + yNew].ping.distance < currentIndex
                            && dict[xNew + "," + yNew].ping.canReach
                            && !dict[xNew + "," + yNew].IsBlocked())
                        {
                            return dict[xNew + "," + yNew];
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A tile counts as blocked either permanently through Blocked or while BlockedTime is above 0.
    /// </summary>
    internal bool IsBlocked()
    {
        return this.Blocked || this.BlockedTime > 0;
    }

    /// <summary>
    /// Makes this tile the start of a ping: it gets distance 0, and the fill spreads through
    /// orthogonal neighbours using a stack. A neighbour is pushed again whenever it is reached by a
    /// cheaper route. Entering an occupied tile costs 100 and an empty one costs 1, so an empty
    /// neighbour of the start can drop to 1 while an occupied one gets 100.
    /// </summary>
    public void PropagatePing()
    {
        var mapLoader = GameMaster.getInstance().GetComponent<MapLoader>();
        var dict = mapLoader.mapDict;
        var stack = new Stack<TileControl>();
        //Reset
        int counter;
        // Only the coordinates 0 to 10 on both axes are cleared, so ping data on tiles outside
        // that range stays as it was.
        for (int x = 0; x <= 10; x++)
        {
            for (int y = 0; y <= 10; y++)
            {
                if (dict.ContainsKey(x + "," + y))
                {
                    dict[x + "," + y].ping = new UnitManager.Propagate() { };
                }
            }
        }
        //Process 
        stack.Push(this);
        counter = 0;
        this.ping = new UnitManager.Propagate() { processed = true, canReach = true, distance = 0 };
        // The fill stops after 1000 pops even if distances are still improving.
        while (stack.Count > 0 && counter < 1000)
        {
            var current = stack.Pop();
            counter++;
            for (int xoffset = -1; xoffset <= 1; xoffset ++)
            {
                for (int yoffset = -1; yoffset <= 1; yoffset++)
                {
                    if (Math.Abs(xoffset) + Math.Abs(yoffset) == 1)
                    {
                        int xNew = current.x + xoffset;
                        int yNew = current.y + yoffset;
                        if (dict.ContainsKey(xNew + "," + yNew))
                        {

                            // A neighbour is re-examined if it was never seen or a shorter route
                            // to it exists now (an occupied tile costs 100).
                            if (!dict[xNew + "," + yNew].ping.processed || dict[xNew + "," + yNew].ping.distance > (current.ping.distance + (dict[xNew + "," + yNew].unit != null ? 100 : 1)))
                            {
                                var check = this.AnalyzePropagate(dict[xNew + "," + yNew], current);
                                if (check.canPropagate)
                                {
                                    stack.Push(dict[xNew + "," + yNew]);
                                }
                            }
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// A blocked tile is marked processed but never gets a distance and is not pushed, so the fill
    /// does not pass through it. An unblocked tile takes the parent distance plus its entry cost
    /// only if that beats its current distance, and it always lets the fill continue.
    /// </summary>
    private UnitManager.PropagateCheck AnalyzePropagate(TileControl tileControl, TileControl parentTile)
    {
        var checkTile = new UnitManager.TileCheck() { canReach = !tileControl.IsBlocked(), canMoveThrough = !tileControl.IsBlocked(), canPropagate = !tileControl.IsBlocked()};
        var propagateCheck = new UnitManager.PropagateCheck() { };
        if (checkTile.canReach)
        {
            if (tileControl.ping.distance > parentTile.ping.distance + (tileControl.unit != null ? 100 : 1))
            {
                if (tileControl.unit != null)
                {
                    tileControl.ping.distance = parentTile.ping.distance + 100 ;
                }
                else
                {
                    tileControl.ping.distance = parentTile.ping.distance + 1;
                }
                tileControl.ping.canReach = checkTile.canReach;
                tileControl.ping.canMove = checkTile.canMoveThrough;
            }
        }
        propagateCheck.canPropagate = checkTile.canPropagate;
        tileControl.ping.processed = true;
        return propagateCheck;
    }
}
