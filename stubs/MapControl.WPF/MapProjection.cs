// Stand-in for the XAML Map Control library (MapControl.WPF): the viewport maths are real (Web Mercator); no map tiles are drawn.
using System;
using System.Windows;

namespace MapControl
{
    /// <summary>
    /// The Web Mercator projection of a map's viewport: 256 pixels show the world at zoom level 0, twice as many at each level.
    /// </summary>
    public class MapProjection
    {
        private readonly Map map;

        internal MapProjection(Map map)
        {
            this.map = map;
        }

        public double MaxLatitude => 85.0511287798;

        public BoundingBox ViewportRectToBoundingBox(Rect rect)
        {
            var southWest = map.ViewportPointToLocation(rect.BottomLeft);
            var northEast = map.ViewportPointToLocation(rect.TopRight);
            return new BoundingBox(southWest.Latitude, southWest.Longitude, northEast.Latitude, northEast.Longitude);
        }

        internal static double WorldSize(double zoomLevel)
        {
            return 256 * Math.Pow(2, zoomLevel);
        }

        internal static Point ToWorld(Location location, double zoomLevel)
        {
            var size = WorldSize(zoomLevel);
            var latitude = Math.Max(-85.0511287798, Math.Min(85.0511287798, location.Latitude)) * Math.PI / 180;
            var x = (location.Longitude + 180) / 360 * size;
            var y = (1 - Math.Log(Math.Tan(latitude) + 1 / Math.Cos(latitude)) / Math.PI) / 2 * size;
            return new Point(x, y);
        }

        internal static Location ToLocation(Point world, double zoomLevel)
        {
            var size = WorldSize(zoomLevel);
            var longitude = world.X / size * 360 - 180;
            var latitude = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * world.Y / size))) * 180 / Math.PI;
            return new Location(latitude, longitude);
        }
    }
}
