/*
 * Code-behind for the About window; its constructor only loads the XAML markup.
 */
using System.Windows;

namespace Seltevel
{
    public partial class AppAboutView : Window
    {
        public AppAboutView()
        {
            InitializeComponent();
        }
    }
}
