/*
 * Code-behind for the upgrade window; its constructor only loads the XAML markup.
 */
using System.Windows;

namespace Seltevel
{
    public partial class AutoUpgradeWindowView : Window
    {
        public AutoUpgradeWindowView()
        {
            InitializeComponent();
        }
    }
}
