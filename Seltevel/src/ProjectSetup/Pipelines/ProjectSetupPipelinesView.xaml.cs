/*
 * Code-behind for the project setup pipelines view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup.Pipelines
{
    public partial class ProjectSetupPipelinesView : UserControl
    {
        public ProjectSetupPipelinesView()
        {
            InitializeComponent();
        }
    }
}
