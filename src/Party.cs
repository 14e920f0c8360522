/*
 * A serializable wrapper around the unit list of one battle side.
 */
using System.Collections.Generic;

[System.Serializable]
public class Party
{
    public List<Unit> units;

    public Party(List<Unit> units)
    {
        this.units = units;
    }
}
