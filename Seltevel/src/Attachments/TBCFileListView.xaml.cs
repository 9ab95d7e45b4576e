/*
 * Code-behind for the TBC file list; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace Seltevel.Attachments
{
    public partial class TBCFileListView : UserControl
    {
        public TBCFileListView()
        {
            InitializeComponent();
        }
    }
}
