namespace Fusion
{
    /// <summary>
    /// Represents length measurement units.
    /// </summary>
    public enum LengthUnit
    {
        /// <summary>
        /// Metre.
        /// </summary>
        Metre,
        /// <summary>
        /// International foot (0.3048 m).
        /// </summary>
        Foot,
        /// <summary>
        /// US survey foot (1200/3937 m).
        /// </summary>
        USSurveyFoot,
        /// <summary>
        /// The aliases share the values of Metre and Foot, so they convert identically and compare
        /// as equal.
        /// </summary>
        Meter = Metre,
        Metres = Metre,
        eMetres = Metre,
        InternationalFoot = Foot
    }
}
