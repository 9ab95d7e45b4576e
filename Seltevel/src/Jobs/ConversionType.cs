namespace Seltevel.Jobs
{
    /// <summary>
    /// How a JobXML value is shown: as which kind of quantity.
    /// </summary>
    public enum ConversionType
    {
        /// <summary>
        /// eNone: the value is shown with no quantity conversion.
        /// </summary>
        eNone,
        eDistance,
        eHeight,
        eCoordinate,
        eLatitude,
        eLongitude,
        eRotation,
        eAzimuth
    }
}
