/*
 * Code-behind for the licence selection view; its constructor only loads the XAML markup.
 */
namespace Seltevel.ProjectsFeature
{
    public partial class LicenseSelectionView
    {
        public LicenseSelectionView()
        {
            InitializeComponent();
        }
    }
}
