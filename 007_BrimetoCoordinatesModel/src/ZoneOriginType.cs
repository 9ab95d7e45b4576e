namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Used in inverse geodetic Azimuth calculator
    /// </summary>
    public enum ZoneOriginType
    {
        OriginUnknown = -1,
        OriginAtEquator = 0,
        OriginAtCentreOfProjection = 1
    }
}
