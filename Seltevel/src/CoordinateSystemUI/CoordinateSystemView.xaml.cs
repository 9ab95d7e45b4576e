/*
 * Code-behind for the coordinate system window. The constructor restores the placement saved in
 * application settings and then fits the window to the screen. A Closing handler writes the
 * placement back and saves the settings. Map viewport changes become top-left and bottom-right
 * corner locations, wrapped to valid longitude and latitude, and are passed with the zoom level
 * and render size to the CoordinateSystemViewModel in DataContext. Validation errors raised in the
 * grid adjust that view model's error count.
 */
using Seltevel.Utils;
using MapControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// Interaction logic for CoordinateSystemView.xaml
    /// </summary>
    public partial class CoordinateSystemView : Window
    {
        public CoordinateSystemView()
        {
            InitializeComponent();

            // If we're not inside the window's default values we've resized and need to move the window
            if (!Seltevel.Properties.Settings.Default.CSDlgTop.IsEqual(0))
            {
                // A saved top of exactly 0, the settings default, counts as no saved placement, so
                // the XAML placement is kept; FitWindow then runs in both cases.
                WindowUtils.MoveWindow(this, Seltevel.Properties.Settings.Default.CSDlgTop, Seltevel.Properties.Settings.Default.CSDlgLeft, Seltevel.Properties.Settings.Default.CSDlgHeight, Seltevel.Properties.Settings.Default.CSDlgWidth, Seltevel.Properties.Settings.Default.CSDlgMaximized);
            }
            // Always resize the window in case we've got a lower resolution
            WindowUtils.FitWindow(this);

            Closing += (sender, e) =>
            {
                // Record only the non-restored window
                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    // RestoreBounds gives the normal-state rectangle of a maximized window, so the
                    // saved size is the unmaximized one and the flag records the maximized state
                    // separately.
                    Seltevel.Properties.Settings.Default.CSDlgTop = RestoreBounds.Top;
                    Seltevel.Properties.Settings.Default.CSDlgLeft = RestoreBounds.Left;
                    Seltevel.Properties.Settings.Default.CSDlgHeight = RestoreBounds.Height;
                    Seltevel.Properties.Settings.Default.CSDlgWidth = RestoreBounds.Width;
                    Seltevel.Properties.Settings.Default.CSDlgMaximized = true;
                }
                else
                {
                    Seltevel.Properties.Settings.Default.CSDlgTop = Top;
                    Seltevel.Properties.Settings.Default.CSDlgLeft = Left;
                    Seltevel.Properties.Settings.Default.CSDlgHeight = Height;
                    Seltevel.Properties.Settings.Default.CSDlgWidth = Width;
                    Seltevel.Properties.Settings.Default.CSDlgMaximized = false;
                }
                Seltevel.Properties.Settings.Default.Save();
            };
        }

        /// <summary>
        /// Viewport point (0,0) is the top-left corner and RenderSize is the bottom-right, so these
        /// two locations bound the visible map area.
        /// </summary>
        private void map_ViewportChanged(object sender, ViewportChangedEventArgs e)
        {
            Location location1 = map.ViewportPointToLocation(new Point(0d, 0d));
            Location location2 = map.ViewportPointToLocation(new Point(map.RenderSize.Width, map.RenderSize.Height));

            location1 = Wrap(location1);
            location2 = Wrap(location2);

            // Skipped when DataContext is not a CoordinateSystemViewModel, for example before the
            // view model is assigned.
            if (this.DataContext != null && this.DataContext is CoordinateSystemViewModel)
            {
                ((CoordinateSystemViewModel)this.DataContext).OnViewportChanged(location1, location2, map.ZoomLevel);
                ((CoordinateSystemViewModel)this.DataContext).MapRenderSize = map.RenderSize;
            }
        }

        private Location Wrap(Location location)
        {
            // Brings a longitude back into range after the map is panned across the antimeridian;
            // for example, 190 becomes -170.
            location.Longitude = Location.NormalizeLongitude(location.Longitude);

            if (location.Latitude < -map.MapProjection.MaxLatitude || location.Latitude > map.MapProjection.MaxLatitude)
            {
                // Clamps latitude to the projection's limit; with a limit of 80, a latitude of 83
                // becomes 80 and -90 becomes -80.
                location.Latitude = Math.Min(Math.Max(location.Latitude, -map.MapProjection.MaxLatitude), map.MapProjection.MaxLatitude);
            }

            return location;
        }

        /// <summary>
        /// Selecting all text on focus lets typing replace the whole value; senders that are not
        /// text boxes are ignored by the null-conditional call.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Primitives.TextBoxBase)?.SelectAll();
        }

        private void Grid_Error(object sender, ValidationErrorEventArgs e)
        {
            // An added error raises the count and a removal lowers it, so the count tracks the
            // errors currently shown; DataContext must be a CoordinateSystemViewModel here.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                ((CoordinateSystemViewModel)this.DataContext).ValidationErrorCount++;
            }
            else
            {
                ((CoordinateSystemViewModel)this.DataContext).ValidationErrorCount--;
            }
        }
    }
}
