namespace Fusion
{
    /// <summary>
    /// Represents ratio units.
    /// </summary>
    public enum RatioUnit
    {
        /// <summary>
        /// Units for ratios, such as one half given as 50 percent.
        /// </summary>
        None,
        Percent,
        Permille
    }
}
