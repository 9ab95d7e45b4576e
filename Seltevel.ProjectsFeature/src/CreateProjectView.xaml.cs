/*
 * Code-behind that only loads the view's markup.
 */
namespace Seltevel.ProjectsFeature
{
    public partial class CreateProjectView
    {
        public CreateProjectView()
        {
            InitializeComponent();
        }
    }
}
