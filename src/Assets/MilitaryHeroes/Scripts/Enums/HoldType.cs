namespace Assets.MilitaryHeroes.Scripts.Enums
{
    /// <summary>
    /// Weapon hold types related to posture.
    /// </summary>
    public enum HoldType
    {
        /// <summary>
        /// RightHandOnly is value 0 and the default.
        /// </summary>
        RightHandOnly,
        LeftHandOnMagazine,
        LeftHandOnForestock
    }
}
