/*
 * Base for effects on a unit. The public hooks for turn start, turn end, attack, move and being
 * set each forward to an overridable action only while the effect is active; EndEffect runs its
 * action regardless. A cooldown counts down at each end of turn and deactivates the effect at
 * zero. It also carries a lock counter, a per-field bonus hook and string lookup for display.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Effect 
{
    public const string START_TURN_ACTION = "start_turn";
    public const string END_TURN_ACTION = "end_turn";
    public const string ATTACK_ACTION = "attack";
    public const string MOVE_ACTION = "move";

    public static int NextID = 0;

    public string name = "";
    public int ID = -1;
    protected bool active = true;

    public int cooldown = 1;
    
    public Dictionary<string, string> additionalStrings = new Dictionary<string, string>();
    public Sprite icon;

    /// <summary>
    /// A counter, not a flag: two Lock calls followed by one Unlock still read as locked.
    /// </summary>
    private int LockFlag = 0;
    
    protected Effect()
    {
        // A virtual call in the constructor runs a subclass's BaseCooldown before that subclass's
        // constructor body, so the override must not rely on fields set there.
        ResetCooldown();
    }

    public void ResetCooldown()
    {
        cooldown = BaseCooldown();
    }

    virtual protected int GetCooldown()
    {
        return cooldown;
    }

    public void OnEndTurn(UnitControl unit)
    {
        if(Active())
        {
            OnEndTurnAction(unit);
            // A cooldown below zero never counts down, so the effect stays active. Otherwise the
            // action runs before the decrement: with cooldown 2, the first end of turn acts and
            // leaves 1, and the second acts, reaches 0 and deactivates.
            if(cooldown > -1)
            {
                cooldown -= 1;
                if (cooldown <= 0)
                {
                    // A cooldown starting at 0 would drop to -1 and read as never-ending, so it is
                    // clamped back to 0.
                    cooldown = 0;
                    active = false;
                }
            }
        }
    }

    public void EndEffect(UnitControl unit)
    {
        OnEndAction(unit);
    }

    public void OnStartTurn(UnitControl unit)
    {
        if(Active())
        {
            OnStartTurnAction(unit);
        }
    }

    public void OnSet(UnitControl unit)
    {
        if (Active())
        {
            OnSetAction(unit);
        }
    }

    public void OnAttack(UnitControl unit, UnitControl target)
    {
        if (Active())
        {
            OnAttackAction(unit, target);
        }
    }

    public void OnMove(UnitControl unit)
    {
        if (Active())
        {
            OnMoveAction(unit);
        }
    }

    public bool Active()
    {
        return active;
    }

    virtual protected int BaseCooldown()
    {
        return 1;
    }

    virtual protected void OnEndTurnAction(UnitControl unit)
    {
    }

    virtual protected void OnStartTurnAction(UnitControl unit)
    {
    }

    virtual protected void OnAttackAction(UnitControl unit, UnitControl target)
    {
    }

    virtual protected void OnMoveAction(UnitControl unit)
    {
    }

    virtual protected void OnEndAction(UnitControl unit)
    {
    }

    virtual protected void OnSetAction(UnitControl unit)
    {
    }

    public void Lock()
    {
        LockFlag += 1;
    }

    public void Unlock()
    {
        LockFlag-= 1;
    }

    public bool Locked()
    {
        return LockFlag > 0;
    }

    virtual protected bool IsAddable()
    {
        return true;
    }

    virtual internal int getBonus(UnitControl unit,string field)
    {
        return 0;
    }

    virtual public string GetName()
    {
        if(name.Length > 0)
        {
            return name;
        }
        return GetBaseName();

    }

    public string GetBaseName()
    {
        return GetType().FullName;
    }

    public bool ActiveEffect(UnitControl unit)
    {
        return CheckActiveEffect(unit);
    }

    virtual protected bool CheckActiveEffect(UnitControl unit)
    {
        return true;
    }

    /// <summary>
    /// The fixed keys win over additionalStrings entries of the same name; unmatched keys fall to
    /// GetAdditionalString, which returns "" by default.
    /// </summary>
    public string GetString(UnitControl unit, string key)
    {
        switch (key)
        {
            case "cooldown": return GetCooldown().ToString();
            case "baseCooldown": return BaseCooldown().ToString();
        }
        if (additionalStrings.ContainsKey(key))
        {
            return additionalStrings[key];
        }
        return GetAdditionalString(unit, key);
    }

    virtual protected string GetAdditionalString(UnitControl unit, string key)
    {
        return "";
    }

    public virtual string getEffect()
    {
        return "";
    }

    public virtual void Init(UnitControl unitControl)
    {
    }
}
