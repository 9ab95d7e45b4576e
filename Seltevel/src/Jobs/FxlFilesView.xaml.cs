/*
 * Keeps the FXL files expander open or closed as the user left it, across view instances, by
 * saving its state to a static flag on unload and restoring it on load.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for FxlFilesView.xaml
    /// </summary>
    public partial class FxlFilesView : UserControl
    {
        static volatile bool wasExpanded = false;

        public FxlFilesView()
        {
            InitializeComponent();
            this.Unloaded += (object sender, RoutedEventArgs args) =>
            {
                wasExpanded = expFxlFiles.IsExpanded;
            };
            this.Loaded += (object sender, RoutedEventArgs args) =>
            {
                expFxlFiles.IsExpanded = wasExpanded;
            };
        }

        private void expFxlFiles_Expanded(object sender, RoutedEventArgs e)
        {

        }
    }
}
