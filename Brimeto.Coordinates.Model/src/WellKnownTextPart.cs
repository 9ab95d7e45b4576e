/*
 * Numbers the sections of a well-known-text coordinate system description, starting at one.
 */
namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// No member is zero, so a default-initialized value of this type matches none of them.
    /// </summary>
    public enum WellKnownTextPart
    {
        CompoundCS = 1,
        HorizontalCS = 2,
        ProjectedCS = 3,
        LocalGeographicCS = 4,
        LocalGeocentricCS = 5,
        LocalDatum = 6,
        LocalEllipsoid = 7,
        DatumTransformation = 8,
        GlobalGeographicCS = 9,
        GlobalGeocentricCS = 10,
        GlobalDatum = 11,
        GlobalEllipsoid = 12,
        VerticalCS = 13,
        VerticalDatum = 14
    }
}
