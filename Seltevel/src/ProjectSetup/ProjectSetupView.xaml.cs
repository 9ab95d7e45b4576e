using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// Interaction logic for ProjectSetupView.xaml
    /// </summary>
    public partial class ProjectSetupView : UserControl
    {
        public ProjectSetupView()
        {
            // Loads the companion XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
