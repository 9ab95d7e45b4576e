/*
 * Code-behind for the pipeline options view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup.Pipelines
{
    public partial class PipelineOptionsView : UserControl
    {
        public PipelineOptionsView()
        {
            InitializeComponent();
        }
    }
}
