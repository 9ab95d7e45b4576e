/*
 * Read-only view whose other-settings expander scrolls itself into view when expanded, so its
 * opened content becomes visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    public partial class JobOtherReadOnlyView : UserControl
    {
        public JobOtherReadOnlyView()
        {
            InitializeComponent();
        }

        private void expOther_Expanded(object sender, RoutedEventArgs e)
        {
            expOther.BringIntoView();
        }
    }
}
