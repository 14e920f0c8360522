/*
 * Defines the base for unit abilities. Subclasses override the protected On...Action hooks and the
 * virtual queries for range, cost, cooldown and targeting. The public Exec, TargetUnit and
 * TargetTile entry points run a hook and then report the cast to the caster. Tooltip text comes
 * through GetString, which serves fixed keys first, then per-instance additionalStrings, then a
 * GameMaster fallback. AI scoring goes through CalcAI, which wraps a subclass's AI score and its
 * target in an AbilityTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Ability
{
    public float time = 1;
    /// <summary>
    /// Empty until SetID is called; GetID treats an empty id as unset.
    /// </summary>
    private string id = "";
    public Dictionary<string,string> additionalStrings = new Dictionary<string, string>();
    public void SetID(string id)
    {
        this.id = id;
    }

    public virtual string GetID()
    {
        if(id.Length > 0) {
            return id;
        }
        // With no explicit id, the fully qualified type name is used, so all instances of one
        // subclass that never had SetID called share one id.
        return GetType().FullName; 
    }


    public bool Active()
    {
        return true;
    }
 
    public virtual bool IsTargeted()
    {
        return false;
    }

    public void Exec(UnitControl unit)
    {
        // The hook runs before NoticeCastedAbility, so the unit is told of the cast only after the
        // ability's effect has been applied.
        OnCastAction(unit);
        unit.NoticeCastedAbility(this);
    }

    public void TargetUnit(UnitControl unit, UnitControl target, bool partial = false)
    {
        OnTargetedUnitAction(unit, target);
        // With partial set, the hook runs but the caster is not notified of the cast; the tile
        // overload below works the same way.
        if (!partial)
        {
            unit.NoticeCastedAbility(this);
        }
        
        
    }

    public void TargetTile(UnitControl unit, TileControl target,bool partial = false)
    {
        OnTargetedTileAction(unit, target);
        if (!partial)
        {
            unit.NoticeCastedAbility(this);
        }
    }

    protected virtual void OnCastAction(UnitControl unit)
    {
    }

    protected virtual void OnTargetedUnitAction(UnitControl unit, UnitControl target)
    {
    }
    protected virtual void OnTargetedTileAction(UnitControl unit, TileControl target)
    {
    }

    public virtual float GetRange()
    {
        return 10;
    }
    internal virtual int GetCost()
    {
        return 1;
    }

    internal virtual int GetMaxUses()
    {
        // -1 is the base value for uses; ChordTensionAbility and ConvertUnitAbility override it
        // with 1.
        return -1;
    }

    internal virtual int BaseCooldown()
    {
        return 3;
    }

    public string GetString(UnitControl unit, string key)
    {
        switch (key)
        {
            case "cooldown":
                return GetCooldown(unit).ToString() ;
            case "baseCooldown":
                // A negative base cooldown is shown as None instead of the number.
                if (BaseCooldown() < 0)
                {
                    return "None";
                }
                return BaseCooldown().ToString();
            case "range":
                return GetRange().ToString();
            case "cost":
                return GetCost().ToString();
            case "uses":
                return GetMaxUses().ToString();
            case "id":
                return GetID();
            case "name":
                // Looks up the display name in Database.Instance.Skills by this ability's id.
                return Database.Instance.Skills.Find(x => x.id == GetID()).name;
            default:
              
                // Unknown keys are served from the per-instance strings that subclass constructors
                // fill, then from GetAdditionalString.
                if (additionalStrings.ContainsKey(key))
                {
                    return additionalStrings[key];
                }
                else
                {
                    return GetAdditionalString(unit, key);
                }

        }
    }

    public  int GetCooldown(UnitControl unit)
    {
        if (unit.abilityCooldown.ContainsKey(this))
        {
            return  unit.abilityCooldown[this];
        }
        // -2 marks an ability that has no entry in the unit's abilityCooldown dictionary.
        return -2;
    }

    protected virtual string GetAdditionalString(UnitControl unit, string key)
    {
        // Falls back to the GameMaster's strings when a GameMaster exists, and to an empty string
        // otherwise.
        if (GameMaster.isPresent())
        {
            return GameMaster.getInstance().GetString(key);
        }
        return "";
    }

    public virtual bool CanTarget(UnitControl unit, UnitControl target)
    {
        // By default a unit target is valid when it is within GetRange; tile targets are refused
        // unless a subclass overrides the tile overload.
        return unit.InRange(target, GetRange());
    }

    public virtual bool WillHit(TileControl hovering, TileControl tileControl)
    {
        return false;
    }

    public virtual bool CanTarget(UnitControl unit, TileControl target)
    {
        return false;
    }
    public virtual string GetEffect()
    {
        return "default";
    }
    public virtual string GetVisualEffect()
    {
        return "top_3";
    }
    public virtual bool CanCast(UnitControl unitControl)
    {
        return true;
    }

    internal AbilityTarget CalcAI(UnitControl caster)
    {
        // Each CalcAI overload pairs the score from the matching AI overload with whichever target
        // it was given, and leaves the other target slot null.
        return new AbilityTarget(this, AI(caster), null, null);
    }

    protected virtual int AI(UnitControl caster)
    {
        // The base AI overloads all return -1, which is also the score the subclasses here return
        // when their checks rule a cast out.
        return -1;
    }

    internal AbilityTarget CalcAI(UnitControl caster, UnitControl target)
    {
        return new AbilityTarget(this, AI(caster, target), target, null);
    }
    internal AbilityTarget CalcAI(UnitControl caster, TileControl target)
    {
        return new AbilityTarget(this, AI(caster, target), null, target);
    }
    protected virtual int AI(UnitControl caster, UnitControl target)
    {
        return -1;
    }

    protected virtual int AI(UnitControl caster, TileControl target)
    {
        return -1;
    }

    internal virtual string GetTargetingText()
    {
        return "Select ability target";
    }
}
