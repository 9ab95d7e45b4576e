/*
 * Code-behind for the synchronizer progress view; its constructor only loads the XAML markup.
 */
namespace Seltevel.ProjectsFeature
{
    public partial class SynchronizerProgressView
    {
        public SynchronizerProgressView()
        {
            InitializeComponent();
        }
    }
}
