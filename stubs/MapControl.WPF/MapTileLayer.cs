// Stand-in for the XAML Map Control library (MapControl.WPF): the viewport maths are real (Web Mercator); no map tiles are drawn.
namespace MapControl
{
    /// <summary>
    /// A layer of map tiles; the stand-in keeps the tile address but draws no tiles.
    /// </summary>
    public class MapTileLayer
    {
        /// <summary>
        /// Gets or sets the address of the tiles, with {z}, {x} and {y} for the zoom level and tile position.
        /// </summary>
        public string UriFormat { get; set; }
    }
}
