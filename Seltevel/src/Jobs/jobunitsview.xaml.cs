/*
 * Same pattern for the editable units control: it is built from markup, and its expander scrolls
 * into view on expanding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobUnitsView.xaml
    /// </summary>
    public partial class JobUnitsView : UserControl
    {
        public JobUnitsView()
        {
            // Must run first, because it creates the expUnits field that the handler uses.
            InitializeComponent();
        }

        private void expUnits_Expanded(object sender, RoutedEventArgs e)
        {
            expUnits.BringIntoView();
        }
    }
}
