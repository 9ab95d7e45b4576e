/*
 * Code-behind window that only loads its XAML through InitializeComponent.
 */
using System.Windows;

namespace Seltevel
{
    public partial class FeedbackWindowView : Window
    {
        public FeedbackWindowView()
        {
            InitializeComponent();
        }
    }
}
