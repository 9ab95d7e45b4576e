namespace Seltevel.Jobs
{
    /// <summary>
    /// The set of units a job uses.
    /// </summary>
    public enum UnitSystem
    {
        /// <summary>
        /// Members number 0 to 3 in declared order, so reordering them changes each member's
        /// numeric value.
        /// </summary>
        eMetric,
        eImperial,
        eUS,
        eMixed
    }
}
