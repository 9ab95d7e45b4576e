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
        Radians = 2,
        /// <summary>
        /// Gon (400 a circle).
        /// </summary>
        Gons = 3,
        /// <summary>
        /// Mil (6400 a circle).
        /// </summary>
        Mils = 4,
        /// <summary>
        /// The "e" names are aliases with the same values. No member is 0, so default(AngleUnit)
        /// falls to the radians case in Angle.
        /// </summary>
        eDegrees = Degrees,
        eRadians = Radians,
        eGons = Gons,
        eMils = Mils
    }
}
