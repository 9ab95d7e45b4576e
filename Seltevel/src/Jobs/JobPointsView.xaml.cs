/*
 * Keeps the job points expander's open state across reloads: on unload the state goes into a
 * static field, and the next loaded view restores it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    public partial class JobPointsView : UserControl
    {
        /// <summary>
        /// Static, so every instance of this view shares it.
        /// </summary>
        private static volatile bool wasExpanded = false;

        public JobPointsView()
        {
            InitializeComponent();

            this.Unloaded += (object sender, RoutedEventArgs args) =>
            {
                wasExpanded = expJobPoints.IsExpanded;
            };

            this.Loaded += (object sender, RoutedEventArgs args) =>
            {
                expJobPoints.IsExpanded = wasExpanded;
            };
        }

        private void expJobPoints_Expanded(object sender, RoutedEventArgs e)
        {

        }
    }
}
