/*
 * Passes a pick from the match list to the PrincipalViewModel in the data context, which adds that
 * principal to the team list.
 */
namespace Seltevel.Team
{
    using System.Windows.Controls;
    using Fusion;

    /// <summary>
    /// Interaction logic for PrincipalView.xaml
    /// </summary>
    public partial class PrincipalView : UserControl
    {
        public PrincipalView()
        {
            this.InitializeComponent();
        }

        private void Principal_Selected(object sender, SelectionChangedEventArgs e)
        {
            PrincipalViewModel viewModel = this.DataContext as PrincipalViewModel;
            // With no selection, the cast gives null, and DoSelectFromSearchResults ignores null.
            viewModel.DoSelectFromSearchResults(this.lstMatches.SelectedItem as PrincipalItem);
        }
    }
}
