/*
 * Code-behind for the user invitation window; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Seltevel.Team
{
    /// <summary>
    /// Interaction logic for UserInviteDialogView.xaml
    /// </summary>
    public partial class UserInviteDialogView : Window
    {
        public UserInviteDialogView()
        {
            InitializeComponent();
        }
    }
}
