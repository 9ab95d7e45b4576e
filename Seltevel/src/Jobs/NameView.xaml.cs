/*
 * Window code-behind that only loads its XAML-defined components.
 */
using System.Windows;

namespace Seltevel.Jobs
{
    public partial class NameView : Window
    {
        public NameView()
        {
            InitializeComponent();
        }
    }
}
