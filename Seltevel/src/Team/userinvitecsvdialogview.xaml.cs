/*
 * Routes drag-over and drop events from the drop zone to a UserInviteCsvDialogViewModel in the
 * data context, which picks the allowed drag effect and handles the dropped data. With any other
 * data context, both handlers do nothing.
 */
namespace Seltevel.Team
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for UserInviteCsvDialogView.xaml
    /// </summary>
    public partial class UserInviteCsvDialogView : Window
    {
        public UserInviteCsvDialogView()
        {
            this.InitializeComponent();
        }

        private void DropZone_DragOver(object sender, DragEventArgs e)
        {
            if (this.DataContext is UserInviteCsvDialogViewModel viewModel)
            {
                e.Effects = viewModel.DoDragOver(e);
                // Marking the event handled stops later handlers on the route from changing the
                // effect the view model chose.
                e.Handled = true;
            }
        }

        private void DropZone_Drop(object sender, DragEventArgs e)
        {
            if (this.DataContext is UserInviteCsvDialogViewModel viewModel)
            {
                // The sender is passed along together with the event, and e.Handled is left to the
                // view model.
                viewModel.DoDrop(sender, e);
            }
        }
    }
}
