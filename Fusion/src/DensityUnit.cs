namespace Fusion
{
    /// <summary>
    /// Represents density measurement units.
    /// </summary>
    public enum DensityUnit
    {
        /// <summary>
        /// Kilograms per cubic meter.
        /// </summary>
        KilogramsPerCubicMeter,
        /// <summary>
        /// Tons per cubic meter.
        /// </summary>
        TonsPerCubicMeter,
        /// <summary>
        /// Newtons per cubic meter.
        /// </summary>
        NewtonsPerCubicMeter,
        /// <summary>
        /// Kilonewtons per cubic meter.
        /// </summary>
        KilonewtonsPerCubicMeter,
        /// <summary>
        /// Pounds force per cubic foot.
        /// </summary>
        PoundForcePerCubicFoot
    }
}
