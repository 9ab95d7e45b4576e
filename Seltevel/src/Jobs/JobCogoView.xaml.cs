/*
 * Code-behind for the editable COGO panel that keeps its expander's open state across unload and
 * reload.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobCogoView.xaml
    /// </summary>
    public partial class JobCogoView : UserControl
    {
        /// <summary>
        /// Static, so one value is shared by every instance: the state saved by the last instance
        /// to unload is applied to the next one that loads.
        /// </summary>
        volatile private static bool wasExpanded;

        public JobCogoView()
        {
            InitializeComponent();

            Unloaded += (sender, args) =>
            {
                wasExpanded = expCogo.IsExpanded;
            };

            Loaded += (sender, args) =>
            {
                expCogo.IsExpanded = wasExpanded;
            };
        }

        private void expCogo_Expanded(object sender, RoutedEventArgs e)
        {
        }
    }
}
