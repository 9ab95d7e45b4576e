/*
 * Code-behind of the add-files window; the constructor only loads its XAML layout.
 */
using System.Windows;

namespace Seltevel.ProjectSetup
{
    public partial class AddFilesToProjectView : Window
    {
        public AddFilesToProjectView()
        {
            InitializeComponent();
        }
    }
}
