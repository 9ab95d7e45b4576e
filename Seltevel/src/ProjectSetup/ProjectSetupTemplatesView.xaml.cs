using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
	/// <summary>
	/// Interaction logic for ProjectSetupTemplatesView.xaml
	/// </summary>
	public partial class ProjectSetupTemplatesView : UserControl
	{
		public ProjectSetupTemplatesView()
		{
			// Loads the XAML-defined controls and must run before any of them is used.
			InitializeComponent();
		}
	}
}
