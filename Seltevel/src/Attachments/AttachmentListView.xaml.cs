/*
 * Code-behind for the attachment list control that forwards drop-zone drag events to an
 * AttachmentListViewModel found in DataContext; with any other DataContext the events are ignored.
 */
#region Imports

using System.Windows.Controls;
using System.Windows.Input;
using CheckBox = System.Windows.Controls.CheckBox;
using Image = System.Windows.Controls.Image;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

#endregion

namespace Seltevel.Attachments
{
    /// <summary>
    /// Interaction logic for AttachmentListView.xaml
    /// </summary>
    public partial class AttachmentListView : UserControl
    {
        public AttachmentListView()
        {
            InitializeComponent();
        }


        private void DropZone_Drop(object sender, System.Windows.DragEventArgs e)
        {
            (DataContext as AttachmentListViewModel)?.DoDrop(e);
        }

        private void DropZone_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (DataContext is AttachmentListViewModel viewModel)
            {
                // The view model picks Copy or None; marking the event handled stops it from
                // bubbling further, so parent elements cannot change that effect.
                e.Effects = viewModel.DoDragOver(e);
                e.Handled = true;
            }
        }

    }
}
