/*
 * Code-behind of the main window; the constructor only loads its XAML layout.
 */
using System.Windows;

namespace Seltevel
{
    public partial class MainWindowView : Window
    {
        public MainWindowView()
        {
            InitializeComponent();
        }
    }
}
