/*
 * Classifies firearms by kind; Unknown comes first, so an unset FirearmType field defaults to it
 * as value zero.
 */
namespace Assets.MilitaryHeroes.Scripts.Enums
{
    /// <summary>
    /// Firearm types and subtypes.
    /// </summary>
    public enum FirearmType
    {
        Unknown,
        Revolver,
        AutomaticPistol,
        UZI,
        SMG,
        Rifle,
        AssaultRifle,
        SniperRifle,
        Shotgun,
        RocketLauncher
    }
}
