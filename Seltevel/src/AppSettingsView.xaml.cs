/*
 * Code-behind for the settings window; its constructor only loads the XAML markup.
 */
using System.Windows;

namespace Seltevel
{
    public partial class AppSettingsView : Window
    {
        public AppSettingsView()
        {
            InitializeComponent();
        }
    }
}
