/*
 * Code-behind of the add-joint window; it gives its joints grid to an AddJointViewModel each time
 * one becomes the DataContext.
 */
using System.Windows;

namespace Seltevel.Pipelines
{
    public partial class AddJointView : Window
    {
        public AddJointView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (DataContext is AddJointViewModel viewModel)
                {
                    viewModel.JointsDataGrid = jointsGrid;
                }
            };
        }
    }
}
