namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Used in inverse geodetic Azimuth calculator
    /// </summary>
    public enum ZoneOriginType
    {
        OriginUnknown = -1,
        OriginAtEquator = 0,
        OriginAtCentreOfProjection = 1,

        // The names other versions of the model give these types
        Equator = OriginAtEquator,
        /// <summary>
        /// Aliases share values, so ToString may print either name, and a switch cannot list both.
        /// </summary>
        CenterOfProjection = OriginAtCentreOfProjection,
        Centre = OriginAtCentreOfProjection
    }
}
