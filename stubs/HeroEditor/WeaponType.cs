// Stand-in for the hero editor package's weapon type enum (the values the scripts use).
namespace HeroEditor.Common.Enums
{
    public enum WeaponType { Melee1H, Melee2H, MeleePaired, Bow, Firearms1H, Firearms2H, FirearmsPaired, Supplies }
}
