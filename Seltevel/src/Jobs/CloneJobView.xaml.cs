using System.Windows;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for CloneJobView.xaml
    /// </summary>
    public partial class CloneJobView : Window
    {
        public CloneJobView()
        {
            // InitializeComponent loads the XAML and must run before any named element is used.
            InitializeComponent();
        }
    }
}
