/*
 * Calls Unload on the JobReviewViewModel data context when the view unloads, and expands the
 * generated-reports section when reports are generated.
 */
using Fusion;
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
	public partial class JobReviewView : UserControl
	{
		public JobReviewView()
		{
			InitializeComponent();
			Unloaded += (s, e) => { (DataContext as JobReviewViewModel).Unload(); };
		}

		private void btnGenerateReports_Click(object sender, RoutedEventArgs e)
		{
			expGeneratedReports.IsExpanded = true;
		}
	}
}
