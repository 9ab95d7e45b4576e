using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for ConnectFolderView.xaml
    /// </summary>
    public partial class ConnectFolderView : UserControl
    {
        public ConnectFolderView()
        {
            // Named elements in the XAML are null until this call returns.
            InitializeComponent();
        }
    }
}
