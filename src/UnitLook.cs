using System;
using UnityEngine;

/// <summary>
/// Sprite indices of each character part; -1 means the part is not worn.
/// </summary>
[Serializable]
public class UnitLook
{
    public int ArmL = -1;
    public int ArmR = -1;
    public int Arrow = -1;
    public int Back = -1;
    public int Cape = -1;
    public int ForearmL = -1;
    public int ForearmR = -1;
    public int Hair = -1;
    public int HandL = -1;
    public int HandR = -1;
    public int Helmet = -1;
    public int Leg = -1;
    public int Limb = -1;
    public int Pelvis = -1;
    public int Riser = -1;
    public int Shield = -1;
    public int Shin = -1;
    public int Torso = -1;
    public int Weapon1H = -1;
    public int Weapon2H = -1;

    /// <summary>
    /// Dresses every armour part from the same set.
    /// </summary>
    public void SetArmorSet(int armorSet)
    {
        ArmL = ArmR = ForearmL = ForearmR = HandL = HandR = armorSet;
        Leg = Pelvis = Shin = Torso = armorSet;
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}
