/*
 * Tracks campaign state for one region keyed by Mission.Place: a clamped progress value, the
 * owning faction, win and lose flags, and gold and unit stocks that Tick drifts at random on each
 * call. Equality and hashing use only place, so list lookups such as Contains treat two entries
 * for the same place as one.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaceProgress
{
    public Mission.Place place;
    /// <summary>
    /// Clamps on both read and write, so an out-of-range value written straight to the public field
    /// still reads back within 0..progressFinish.
    /// </summary>
    public int Progress
    {
        get
        {
            return Mathf.Clamp(progress, 0, progressFinish);
        }
        set
        {
            progress = Mathf.Clamp(value, 0, progressFinish);
        }
    }
    public int progress = 50;
    public int progressFinish = 100;
    public string Name = "Kingdom";
    public Faction.Type faction = Faction.Type.None;
    public int Tiles = 3;
    public int MaxMissions = Save.MAX_PLACE_MISSIONS;
    public bool Win = false;
    public bool Lose = false;
    public bool PlayerCapital = false;
    public Color skyColor = Color.gray;
    public int Units = 0;
    public int Gold = 0;

    public int TimeInFaction = 0;
    public bool Integrated = false;
    public int MissionsDone = 0;
    public bool useSkyColor = false;
    public bool AtackFlag = false;

    public PlaceProgress(Mission.Place place)
    {
        this.place = place;
    }

    public override bool Equals(object obj)
    {
        PlaceProgress t;
        if((t = obj as PlaceProgress) != null)
        {
            return this.place == t.place;
        }
        else
        {
            return false;
        }
    }

    public override int GetHashCode()
    {
        return -1561864612 + place.GetHashCode();
    }

    internal void Tick()
    {
        // Gold drifts by -200..229, is floored at a fresh 50..149 roll and is capped at 500 plus
        // twice TimeInFaction; for example, Gold 400 with a +200 drift and TimeInFaction 10 gives
        // 520. Units drift by -2..2 within 2..8.
        this.Gold = Math.Min(Math.Max(UnityEngine.Random.Range(50, 150), Gold + UnityEngine.Random.Range(-200, 230)), 500 + (TimeInFaction * 2));
        this.Units = Math.Min(Math.Max(2, Units + UnityEngine.Random.Range(-2, 3)), 8);
        if (faction != Faction.Type.None)
        {
            TimeInFaction++;
        }
    }
}
