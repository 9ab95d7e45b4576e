/*
 * Code-behind for the read-only COGO settings panel; when its expander opens, the control scrolls
 * the expander into view so the revealed content is visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobCogoReadOnlyView.xaml
    /// </summary>
    public partial class JobCogoReadOnlyView : UserControl
    {
        public JobCogoReadOnlyView()
        {
            InitializeComponent();
        }

        private void expCogo_Expanded(object sender, RoutedEventArgs e)
        {
            expCogo.BringIntoView();
        }
    }
}
