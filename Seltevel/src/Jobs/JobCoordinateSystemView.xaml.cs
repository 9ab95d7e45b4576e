/*
 * Code-behind for the job coordinate system panel; besides loading its XAML, it scrolls the
 * coordinate system expander into view whenever the expander opens, so the newly shown content is
 * visible.
 */
using Seltevel.Common;
using Fusion.Formatting;
using System.Windows;
using System.Windows.Controls;
using Brimeto.Connect.Data.Sync;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobCoordinateSystemView.xaml
    /// </summary>
    public partial class JobCoordinateSystemView : UserControl
    {
        public JobCoordinateSystemView()
        {
            InitializeComponent();
        }

        private void expCoordSys_Expanded(object sender, RoutedEventArgs e)
        {
            expCoordSys.BringIntoView();
        }
    }
}
