// Stand-in for the XAML Map Control library (MapControl.WPF): the viewport maths are real (Web Mercator); no map tiles are drawn.
namespace MapControl
{
    /// <summary>
    /// A geographic location in degrees.
    /// </summary>
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Brings a longitude into -180 .. 180 degrees.
        /// </summary>
        public static double NormalizeLongitude(double longitude)
        {
            return longitude < -180 || longitude > 180 ? ((longitude + 180) % 360 + 360) % 360 - 180 : longitude;
        }
    }
}
