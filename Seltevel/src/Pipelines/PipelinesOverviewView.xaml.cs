/*
 * Code-behind that builds the view and, when its visibility changes while its Visibility is
 * Visible, asks the PipelinesOverviewViewModel data context to refresh its pipeline items.
 */
using System.Windows.Controls;
using System.Windows;

namespace Seltevel.Pipelines
{
    /// <summary>
    /// Interaction logic for PipelinesOverviewView
    /// </summary>
    public partial class PipelinesOverviewView
    {
        public PipelinesOverviewView()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged also fires when the view is hidden, so this check skips refreshing
            // in that case.
            if (Visibility == Visibility.Visible)
            {
                var pipelinesOverviewViewModel = DataContext as PipelinesOverviewViewModel;
                pipelinesOverviewViewModel.RefreshPipelineItems();
            }
            
        }
    }
}
