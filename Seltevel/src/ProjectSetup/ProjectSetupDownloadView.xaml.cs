/*
 * Code-behind for the project setup download view; the constructor only loads its XAML-declared
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// Interaction logic for ProjectSetupDownloadView.xaml
    /// </summary>
    public partial class ProjectSetupDownloadView : UserControl
    {
        public ProjectSetupDownloadView()
        {
            InitializeComponent();
        }
    }
}
