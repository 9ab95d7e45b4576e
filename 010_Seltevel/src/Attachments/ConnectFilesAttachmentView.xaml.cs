using System.Windows.Controls;

namespace Seltevel.Attachments
{
    public partial class ConnectFilesAttachmentView : UserControl
    {
        public ConnectFilesAttachmentView()
        {
            InitializeComponent();
        }
    }
}
