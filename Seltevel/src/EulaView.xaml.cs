/*
 * Code-behind that only loads this view's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Seltevel
{
    public partial class EulaView : UserControl
    {
        public EulaView()
        {
            InitializeComponent();
        }
    }
}
