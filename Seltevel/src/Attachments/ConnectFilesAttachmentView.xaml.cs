/*
 * Code-behind that passes the drop zone's drag-over and drop events to the attachment view model
 * in its DataContext.
 */
using System.Windows.Controls;

namespace Seltevel.Attachments
{
    public partial class ConnectFilesAttachmentView : UserControl
    {
        public ConnectFilesAttachmentView()
        {
            InitializeComponent();
        }

        private void DropZone_Drop(object sender, System.Windows.DragEventArgs e)
        {
            (DataContext as ConnectFilesAttachmentViewModel)?.DoDrop(e);
        }

        private void DropZone_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // With any other data context, the event stays unhandled and its effects are left
            // unchanged.
            if (DataContext is ConnectFilesAttachmentViewModel viewModel)
            {
                e.Effects = viewModel.DoDragOver(e);
                e.Handled = true;
            }
        }
    }
}
