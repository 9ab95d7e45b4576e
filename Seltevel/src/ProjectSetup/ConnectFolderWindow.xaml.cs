/*
 * Code-behind for the connect folder window; the constructor only loads the layout declared in the
 * matching XAML.
 */
using System.Windows;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Jobs;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// Interaction logic for ConnectFolderWindow.xaml
    /// </summary>
    public partial class ConnectFolderWindow : Window
    {
        public ConnectFolderWindow()
        {
            InitializeComponent();
        }
    }
}
