namespace Seltevel.Jobs
{
    /// <summary>
    /// The precision that lengths are shown with: decimal places, or for feet a fraction of an inch.
    /// </summary>
    public enum DecimalPrecision
    {
        /// <summary>
        /// One to Four count decimal places; Half through ThirtySecond are fractions of an inch.
        /// </summary>
        One,
        Two,
        Three,
        Four,
        Half,
        Quarter,
        Eighth,
        Sixteenth,
        ThirtySecond
    }
}
