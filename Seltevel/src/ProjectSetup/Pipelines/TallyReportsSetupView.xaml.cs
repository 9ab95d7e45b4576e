/*
 * Code-behind for the tally reports setup view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Seltevel.ProjectSetup.Pipelines
{
    public partial class TallyReportsSetupView : UserControl
    {
        public TallyReportsSetupView()
        {
            InitializeComponent();
        }
    }
}
