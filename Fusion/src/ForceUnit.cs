namespace Fusion
{
    /// <summary>
    /// Represents force measurement units.
    /// </summary>
    public enum ForceUnit
    {
        /// <summary>
        /// Newton.
        /// </summary>
        Newton,
        /// <summary>
        /// Pound force.
        /// </summary>
        PoundForce,
        /// <summary>
        /// Kilo pound.
        /// </summary>
        KiloPound,
        /// <summary>
        /// Kilogram force.
        /// </summary>
        KilogramForce,
        /// <summary>
        /// Tonne force.
        /// </summary>
        TonneForce,
        /// <summary>
        /// Kilonewton.
        /// </summary>
        Kilonewton = 6,
        /// <summary>
        /// Decanewton.
        /// </summary>
        Decanewton
    }
}
