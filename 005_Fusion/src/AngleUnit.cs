namespace Fusion
{
    /// <summary>
    /// Represents angle measurement units.
    /// </summary>
    public enum AngleUnit
    {
        /// <summary>
        /// Degree.
        /// </summary>
        Degrees = 1,
        /// <summary>
        /// Radian.
        /// </summary>
        Radians = 2
    }
}
