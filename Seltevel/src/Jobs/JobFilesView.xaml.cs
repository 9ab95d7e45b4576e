/*
 * Code-behind that only loads the job files view's XAML.
 */
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    public partial class JobFilesView : UserControl
    {
        public JobFilesView()
        {
            InitializeComponent();
        }
    }
}
