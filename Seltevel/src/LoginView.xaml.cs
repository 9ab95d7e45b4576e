/*
 * Code-behind of the sign-in view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Seltevel
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
