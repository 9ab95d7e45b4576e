/*
 * Forwards view events to the CreateJobViewModel in DataContext: visibility changes, unloading,
 * one specific project selection, and validation errors, which are counted up when added and down
 * otherwise, so the view model can tell whether any errors remain.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    public partial class CreateJobView : UserControl
    {
        public CreateJobView()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as CreateJobViewModel).IsVisible = IsVisible;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as CreateJobViewModel).OnUnloadPage();
        }

        private void ProjectChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the item at index 2 calls ChangeProject; choosing any other item does nothing
            // here.
            if (ProjectChoice.SelectedIndex == 2)
            {
                (DataContext as CreateJobViewModel).ChangeProject();
            }
        }

        private void Grid_Error(object sender, ValidationErrorEventArgs e)
        {
            // Any action other than Added falls through to the decrement, keeping the count
            // balanced as errors appear and clear.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                (DataContext as CreateJobViewModel).ValidationErrorCount++;
                return;
            }

            (DataContext as CreateJobViewModel).ValidationErrorCount--;
        }
    }
}
