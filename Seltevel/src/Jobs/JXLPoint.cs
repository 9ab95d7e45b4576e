/*
 * Holds a job XML point with every coordinate as a string; CoordFirst, CoordSecond and CoordZ each
 * pick a grid value, falling back to WGS84 and then local geodetic values, and reformat the pick
 * to three decimals when InvariantCulture.TryParseDouble accepts it.
 */
using System.Globalization;
using Seltevel.Utils;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Simple class to hold the point and band details to be used by job XML
    /// </summary>
    public class LabelValueItem
    {
        public string? Name { get; set; }

        public string? Value { get; set; }
    }

    /// <summary>
    /// Simple class to hold the surface point details to be used by job XML
    /// </summary>
    public class JXLPoint
    {
        public string? Name { get; set; }

        public string? Code { get; set; }

        public string? SurveyMethod { get; set; }

        public string? Classification { get; set; }

        public bool IsNorthEastCoordOrder { get; set; }

        public string? North { get; set; }

        public string? East { get; set; }

        public string? Elevation { get; set; }

        public string? WGS84Latitude { get; set; }

        public string? WGS84Longitude { get; set; }

        public string? WGS84Height { get; set; }

        public string? LocalLatitude { get; set; }

        public string? LocalLongitude { get; set; }

        public string? LocalHeight { get; set; }

        /// <summary>
        /// Only North is checked, so a point that has East but an empty North does not count as a
        /// grid point.
        /// </summary>
        public bool IsGridCoord => !string.IsNullOrEmpty(North);

        public string? CoordFirst
        {
            get
            {
                // Lat, Lon
                // N, E,
                // North, East
                // Lon, Lat
                // E, N
                // East, North
                string v = IsNorthEastCoordOrder ? North! : East!;
                // An empty grid value falls back to WGS84Latitude, then to LocalLatitude, which
                // may be null or empty and is returned unchanged when it does not parse.
                string coord = !string.IsNullOrEmpty(v) ? v
                    : (!string.IsNullOrEmpty(WGS84Latitude!) ? WGS84Latitude! : LocalLatitude!);

                if (InvariantCulture.TryParseDouble(coord!, out double x))
                {
                    // The output uses the current culture, e.g. 1234.5 gives 1234.500 under
                    // English settings and 1234,500 under German settings.
                    return x.ToString("F3", CultureInfo.CurrentCulture);
                }
                return coord;
            }
        }

        public string? CoordSecond
        {
            get
            {
                // Takes the grid axis that CoordFirst did not take, with longitude as the geodetic
                // fallback.
                string v = IsNorthEastCoordOrder ? East! : North!;
                string coord = !string.IsNullOrEmpty(v) ? v
                    : (!string.IsNullOrEmpty(WGS84Longitude!) ? WGS84Longitude! : LocalLongitude!);

                if (InvariantCulture.TryParseDouble(coord!, out double x))
                {
                    return x.ToString("F3", CultureInfo.CurrentCulture);
                }
                return coord;
            }
        }

        public string? CoordZ
        {
            get
            {
                // Height ignores the order flag: Elevation first, then WGS84Height, then
                // LocalHeight.
                string coord = !string.IsNullOrEmpty(Elevation!) ? Elevation!
                    : (!string.IsNullOrEmpty(WGS84Height!) ? WGS84Height! : LocalHeight!);

                if (InvariantCulture.TryParseDouble(coord!, out double x))
                {
                    return x.ToString("F3", CultureInfo.CurrentCulture);
                }
                return coord;
            }
        }
    }
}
