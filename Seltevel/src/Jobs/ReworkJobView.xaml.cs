/*
 * Window that gives its ReworkJobViewModel a reference to itself while the window is open.
 */
using System.Windows;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for ReworkJobView.xaml
    /// </summary>
    public partial class ReworkJobView : Window
    {
        public ReworkJobView()
        {
            this.InitializeComponent();

            Loaded += (s, e) => { if (DataContext is ReworkJobViewModel) (DataContext as ReworkJobViewModel).Window = this; };
            // Clearing the reference on close leaves the view model holding no closed window.
            Closed += (s, e) => { if (DataContext is ReworkJobViewModel) (DataContext as ReworkJobViewModel).Window = null; };
        }
    }
}
