// Stand-in for the XAML Map Control library (MapControl.WPF): the viewport maths are real (Web Mercator); no map tiles are drawn.
namespace MapControl
{
    public class BoundingBox
    {
        public BoundingBox(double south, double west, double north, double east)
        {
            South = south;
            West = west;
            North = north;
            East = east;
        }

        public double South { get; }

        public double West { get; }

        public double North { get; }

        public double East { get; }
    }
}
