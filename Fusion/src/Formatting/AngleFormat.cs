namespace Fusion.Formatting
{
    /// <summary>
    /// How an angle is written.
    /// </summary>
    public enum AngleFormat
    {
        /// <summary>
        /// Decimal degrees with the degree symbol: 123.4567°.
        /// </summary>
        eDecimalDegrees,

        /// <summary>
        /// A plain number in the formatter's unit (degrees, radians, gons, mils).
        /// </summary>
        ePlainDecimal,

        /// <summary>
        /// Degrees, minutes and seconds from 0 to 360: 123°27'24.1".
        /// </summary>
        eBearing,

        /// <summary>
        /// Degrees, minutes and seconds north or south: 41°17'00.0"S.
        /// </summary>
        eLatitude,

        /// <summary>
        /// Degrees, minutes and seconds east or west: 174°46'00.0"E.
        /// </summary>
        eLongitude
    }
}
