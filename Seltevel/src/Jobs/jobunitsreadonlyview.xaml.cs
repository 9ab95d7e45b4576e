/*
 * Builds the control from its markup and scrolls its expander into view whenever it expands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobUnitsReadOnlyView.xaml
    /// </summary>
    public partial class JobUnitsReadOnlyView : UserControl
    {
        public JobUnitsReadOnlyView()
        {
            InitializeComponent();
        }

        private void expJobUnits_Expanded(object sender, RoutedEventArgs e)
        {
            // Asks any enclosing scroll viewer to reveal the expanded section, so newly shown
            // content is not left off-screen.
            expJobUnits.BringIntoView();
        }
    }
}
