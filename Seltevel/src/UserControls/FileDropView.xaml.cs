/*
 * Hands the file paths dropped on this control to the FileDropViewModel in its DataContext, which
 * picks the file it accepts.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.UserControls
{
    public partial class FileDropView : UserControl
    {
        public FileDropView()
        {
            InitializeComponent();
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Drops that carry no file paths, such as text, are ignored, and so is any DataContext
            // that is not a FileDropViewModel.
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
            {
                (DataContext as FileDropViewModel)?.Drop(files);
            }
        }
    }
}
