/*
 * Code-behind for a map view that reports the visible geographic extent and zoom level to its
 * ProjectSetupDetailsViewModel whenever the viewport moves. On load, it zooms the map to the two
 * corner locations that the model derives from the project coordinates.
 */
using MapControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
	/// <summary>
	/// Interaction logic for ProjectSetupDetailsView.xaml
	/// </summary>
	public partial class ProjectSetupDetailsView : UserControl
	{
		public ProjectSetupDetailsView()
		{
			InitializeComponent();
		}

		private void map_ViewportChanged(object sender, ViewportChangedEventArgs e)
		{
			// The top-left and bottom-right corners of the rendered map area are converted to
			// geographic locations, then wrapped so the model always receives in-range values.
			Location southWest = map.ViewportPointToLocation(new Point(0, 0));
			Location northEast = map.ViewportPointToLocation(new Point(map.RenderSize.Width, map.RenderSize.Height));
			southWest = Wrap(southWest);
			northEast = Wrap(northEast);

			if (this.DataContext != null && this.DataContext is ProjectSetupDetailsViewModel model)
				model.SetMapSituation(southWest, northEast, map.ZoomLevel);
		}

		private Location Wrap(Location location)
		{
			location.Longitude = Location.NormalizeLongitude(location.Longitude);
			// Longitude is normalised first, so 190 becomes -170. Latitude is clamped to the
			// projection's limit, so with a limit M a latitude of -100 becomes -M.
			if (location.Latitude < -map.MapProjection.MaxLatitude || location.Latitude > map.MapProjection.MaxLatitude)
				location.Latitude = Math.Min(Math.Max(location.Latitude, -map.MapProjection.MaxLatitude), map.MapProjection.MaxLatitude);
			return location;
		}

		private void map_Loaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is ProjectSetupDetailsViewModel model)
			{
				//Zoom the map to the area around our coordinates.
				var (cornerA, cornerB) = model.GetLocationPointsFromCoordinates();
				// If the model yields no corner pair, the map keeps its default view.
				if (cornerA != null && cornerB != null)
				{
					var ptA = map.LocationToViewportPoint(cornerA);
					var ptB = map.LocationToViewportPoint(cornerB);
					// Rect(Point, Point) orders its own edges, so it does not matter which corner
					// is which.
					this.map.ZoomToBounds(this.map.MapProjection.ViewportRectToBoundingBox(new Rect(ptA, ptB)));
				}
			}
		}
	}
}
