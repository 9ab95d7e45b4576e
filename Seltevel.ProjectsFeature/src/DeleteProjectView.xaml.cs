/*
 * Code-behind for the project removal view; its constructor only loads the XAML markup.
 */
namespace Seltevel.ProjectsFeature
{
    public partial class DeleteProjectView
    {
        public DeleteProjectView()
        {
            InitializeComponent();
        }
    }
}
