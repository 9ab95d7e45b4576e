/*
 * Code-behind for the reporting tab's view: the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// Interaction logic for ProjectSetupReportingView.xaml
    /// </summary>
    public partial class ProjectSetupReportingView : UserControl
    {
        public ProjectSetupReportingView()
        {
            InitializeComponent();
        }
    }
}
