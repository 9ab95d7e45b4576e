/*
 * Editable view of the job's other settings; expanding its expander brings that expander into
 * view.
 */
using System.Windows;
using System.Windows.Controls;
using Seltevel.Common;
using Seltevel.OtherAPIs;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for JobOtherView.xaml
    /// </summary>
    public partial class JobOtherView : UserControl
    {
        public JobOtherView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls the opened section into the visible area.
        /// </summary>
        private void expOther_Expanded(object sender, RoutedEventArgs e)
        {
            expOther.BringIntoView();
        }
    }
}
