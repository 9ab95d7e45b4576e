/*
 * Code-behind for the tallying options view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup.Pipelines
{
    public partial class TallyingOptionsView : UserControl
    {
        public TallyingOptionsView()
        {
            InitializeComponent();
        }
    }
}
