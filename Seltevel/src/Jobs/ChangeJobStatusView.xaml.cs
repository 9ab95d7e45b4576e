/*
 * Code-behind for the job status window; the constructor only loads the layout defined in XAML.
 */
using Fusion;
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for ChangeJobStatusView.xaml
    /// </summary>
    public partial class ChangeJobStatusView : Window
    {
        public ChangeJobStatusView()
        {
            InitializeComponent();
        }
    }
}
