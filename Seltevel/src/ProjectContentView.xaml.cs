/*
 * Code-behind of the project content view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Seltevel
{
    public partial class ProjectContentView : UserControl
    {
        public ProjectContentView()
        {
            InitializeComponent();
        }
    }
}
