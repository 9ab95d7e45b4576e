/*
 * Code-behind for a WPF list control that forwards a double-click on a job row to the view model's
 * OpenJob command, plus a plain name, label and id holder for new-job choices.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobsListView.xaml
    /// </summary>
    public partial class JobsListView : UserControl
    {
        public JobsListView()
        {
            InitializeComponent();
        }

        private void JobItem_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The clicked element's DataContext must be a JobListItem, and the control's a
            // Fusion.ViewModel; otherwise the click is ignored.
            if ((sender as FrameworkElement)?.DataContext is JobListItem item)
            {
                (DataContext as Fusion.ViewModel)?.Commands["OpenJob"].Execute(item);
            }
        }
    }

    public class NewJobOption
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public long Id { get; set; }
    }
}
