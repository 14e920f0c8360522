namespace Assets.HeroEditor.Common.Enums
{
    /// <summary>
    /// Type of firearm reloading.
    /// </summary>
    public enum FirearmLoadType
    {
        /// <summary>
        /// Implicit values follow declaration order; Bolt is 0 and the default.
        /// </summary>
        Bolt,
        Drum,
        Lamp
    }
}
