using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Interaction logic for CreateFolderView.xaml
    /// </summary>
    public partial class CreateFolderView : Window
    {
        public CreateFolderView()
        {
            // Named elements in the XAML are null until this call returns.
            InitializeComponent();
        }
    }
}
