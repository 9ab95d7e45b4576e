// Stand-in for the XAML Map Control library (MapControl.WPF): the viewport maths are real (Web Mercator); no map tiles are drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MapControl
{
    /// <summary>
    /// A map whose viewport shows a centre location at a zoom level.
    /// </summary>
    public class Map : Control
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            nameof(Center), typeof(Location), typeof(Map),
            new FrameworkPropertyMetadata(new Location(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Map)d).OnViewportChanged()));

        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
            nameof(ZoomLevel), typeof(double), typeof(Map),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Map)d).OnViewportChanged()));

        public static readonly DependencyProperty TileLayerProperty = DependencyProperty.Register(
            nameof(TileLayer), typeof(MapTileLayer), typeof(Map), new PropertyMetadata(null));

        public Map()
        {
            MapProjection = new MapProjection(this);
            Background = Brushes.LightGray;
            SizeChanged += (s, e) => OnViewportChanged();
        }

        public event EventHandler<ViewportChangedEventArgs> ViewportChanged;

        public MapProjection MapProjection { get; }

        public Location Center
        {
            get { return (Location)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public MapTileLayer TileLayer
        {
            get { return (MapTileLayer)GetValue(TileLayerProperty); }
            set { SetValue(TileLayerProperty, value); }
        }

        public Location ViewportPointToLocation(Point point)
        {
            var center = MapProjection.ToWorld(Center ?? new Location(), ZoomLevel);
            return MapProjection.ToLocation(new Point(center.X + point.X - RenderSize.Width / 2, center.Y + point.Y - RenderSize.Height / 2), ZoomLevel);
        }

        public Point LocationToViewportPoint(Location location)
        {
            var center = MapProjection.ToWorld(Center ?? new Location(), ZoomLevel);
            var world = MapProjection.ToWorld(location, ZoomLevel);
            return new Point(world.X - center.X + RenderSize.Width / 2, world.Y - center.Y + RenderSize.Height / 2);
        }

        /// <summary>
        /// Centres the map on the box at the greatest zoom level that shows it whole.
        /// </summary>
        public void ZoomToBounds(BoundingBox bounds)
        {
            var southWest = MapProjection.ToWorld(new Location(bounds.South, bounds.West), 0);
            var northEast = MapProjection.ToWorld(new Location(bounds.North, bounds.East), 0);
            var width = Math.Max(Math.Abs(northEast.X - southWest.X), 1e-9);
            var height = Math.Max(Math.Abs(northEast.Y - southWest.Y), 1e-9);
            var zoom = Math.Log(Math.Min(Math.Max(RenderSize.Width, 1) / width, Math.Max(RenderSize.Height, 1) / height), 2);
            ZoomLevel = Math.Max(0, Math.Min(21, zoom));
            Center = MapProjection.ToLocation(new Point((southWest.X + northEast.X) / 2, (southWest.Y + northEast.Y) / 2), 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        private void OnViewportChanged()
        {
            ViewportChanged?.Invoke(this, new ViewportChangedEventArgs());
        }
    }
}
