/*
 * Three text styles; the first, numbered zero, is the default value.
 */
namespace Brimeto.Coordinates.Model
{
    public enum WellKnownTextStyle
    {
        ESRI = 0,
        Ashtech = 1,
        GDAL = 2
    }
}
