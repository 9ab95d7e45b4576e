using System.Windows.Controls;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// Interaction logic for ProjectSetupTeamView.xaml
    /// </summary>
    public partial class ProjectSetupTeamView : UserControl
    {
        public ProjectSetupTeamView()
        {
            InitializeComponent();
        }

        private async void Role_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list's filling selects each member's role with nothing removed: only a change of the user's reaches the view model.
            if (e.RemovedItems.Count == 0) return;
            // Acts only on combo boxes bound to a TeamListItem. The view's DataContext must be a
            // ProjectSetupTeamViewModel.
            if ((sender as ComboBox)?.DataContext is TeamListItem item)
                await (DataContext as ProjectSetupTeamViewModel).OnRoleChanged(item.Person, e.AddedItems[0] as Team.UserRoleItem, e.RemovedItems[0] as Team.UserRoleItem);
        }
    }
}
