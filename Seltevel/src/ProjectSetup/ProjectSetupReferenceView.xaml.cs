/*
 * Code-behind for the reference setup view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
    public partial class ProjectSetupReferenceView : UserControl
    {
        public ProjectSetupReferenceView()
        {
            InitializeComponent();
        }
    }
}
