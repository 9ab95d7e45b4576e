/*
 * Code-behind that copies the control's IsVisible into its ProjectLibraryViewModel DataContext on
 * every visibility change, so DataContext must already be that view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.ProjectsFeature
{
    public partial class ProjectLibraryView : UserControl
    {
        public ProjectLibraryView()
        {
            InitializeComponent();   
            IsVisibleChanged += ProjectLibraryView_IsVisibleChanged;
        }

        void ProjectLibraryView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (DataContext as ProjectLibraryViewModel).IsVisible = IsVisible;
        }

    }
}
