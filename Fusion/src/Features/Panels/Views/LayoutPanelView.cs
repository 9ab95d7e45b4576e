using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fusion.Features.Panels.Views
{
    /// <summary>
    /// Shows the panels of a <see cref="LayoutPanelViewModel"/>, stacked along its edge of the window.
    /// </summary>
    public abstract class LayoutPanelView : ItemsControl
    {
        /// <summary>
        /// Expects a LayoutPanelViewModel as data context. IsVisible false collapses the whole area
        /// so it takes no space.
        /// </summary>
        protected LayoutPanelView(Orientation orientation)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, orientation);
            ItemsPanel = new ItemsPanelTemplate(panel);
            SetBinding(ItemsSourceProperty, new Binding(nameof(LayoutPanelViewModel.ContentPanels)));
            SetBinding(VisibilityProperty, new Binding(nameof(LayoutPanelViewModel.IsVisible)) { Converter = new BooleanToVisibilityConverter() });
        }
    }
}
