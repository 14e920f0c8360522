/*
 * Targets a tile within 4. For every map tile in the square of radius range around that tile, it
 * plays the Hop animation and gives any unit standing there a ConvertUnitEffect for the caster's
 * party, lasting turn turns. It can be used once, never targets units directly, and its AI always
 * scores -1.
 */
using UnityEngine;

public class ConvertUnitAbility : Ability
{
    private int range;
    private readonly int turn;

    public ConvertUnitAbility(int range = 1, int turn = 3)
    {
        this.range = range;
        this.turn = turn;
        additionalStrings.Add("_range",range.ToString());
        additionalStrings.Add("_turn",turn.ToString());
    }


    public override bool IsTargeted()
    {
        return true;
    }

    internal override int GetMaxUses()
    {
        return 1;
    }

    protected override void OnTargetedTileAction(UnitControl unit, TileControl target)
    {
        var dict = GameMaster.getInstance().GetComponent<MapLoader>().mapDict;
        var termX = target.x;
        var termY = target.y;
        // Example: range 1 visits a 3 by 3 block of nine coordinates; keys missing from mapDict,
        // such as off-map coordinates, are skipped.
        for (int tx = termX - range; tx <= termX + range; tx++)
        {
            for (int ty = termY - range; ty <= termY + range; ty++)
            {
                if (dict.ContainsKey(tx + "," + ty))
                {
                    TileControl c = dict[tx + "," + ty];
                    c.GetAnimator().SetTrigger("Hop");
                    if (c.unit != null)
                    {
                        // The unit manager is locked while the effect is added and its cache
                        // invalidated, then unlocked, once for each affected unit. Units of the
                        // caster's own party, including the caster, are affected if they stand
                        // inside the square.
                        UnitManager.getInstance().Lock();
                        c.unit.AddEffect(new ConvertUnitEffect(unit.party,  turn)); //force convert
                        UnitManager.getInstance().InvalidCache();
                        UnitManager.getInstance().Unlock();
                    }
                }
            }
        }
    }

    public override bool CanTarget(UnitControl unit, UnitControl target)
    {
        return false;
    }

    public override bool CanTarget(UnitControl unit, TileControl target)
    {
        return unit.InRange(target, GetRange());
    }

    public override float GetRange()
    {
        return 4;
    }

    protected override int AI(UnitControl caster, TileControl target)
    {
        return -1;
    }
}
