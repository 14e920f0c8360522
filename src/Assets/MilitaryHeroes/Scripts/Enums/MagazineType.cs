namespace Assets.MilitaryHeroes.Scripts.Enums
{
    /// <summary>
    /// Types of magazines by loading nature.
    /// </summary>
    public enum MagazineType
    {
        /// <summary>
        /// Removable is value 0 and the default.
        /// </summary>
        Removable,
        Integral
    }
}
