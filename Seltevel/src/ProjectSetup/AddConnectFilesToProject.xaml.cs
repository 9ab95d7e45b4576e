/*
 * Code-behind of the add-Connect-files window; it only loads its XAML layout.
 */
using System.Windows;

namespace Seltevel.ProjectSetup
{
    public partial class AddConnectFilesToProject : Window
    {
        public AddConnectFilesToProject()
        {
            InitializeComponent();
        }
    }
}
