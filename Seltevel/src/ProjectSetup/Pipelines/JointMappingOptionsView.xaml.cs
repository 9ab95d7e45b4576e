/*
 * Code-behind for the joint mapping options view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup.Pipelines
{
    public partial class JointMappingOptionsView : UserControl
    {
        public JointMappingOptionsView()
        {
            InitializeComponent();
        }
    }
}
