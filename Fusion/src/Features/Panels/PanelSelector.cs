/*
 * Builds the item template in code: one button per view name in the data context's Panels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// A button for each panel of a location; a click selects the panel.
    /// </summary>
    public class PanelSelector : ItemsControl
    {
        public PanelSelector()
        {
            SetBinding(ItemsSourceProperty, new Binding(nameof(PanelSelectorViewModel.Panels)));
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentControl.ContentProperty, new Binding());
            // The command comes from the selector's own DataContext, not from the item, through
            // the Commands indexer with the key "Select", and the view name is passed as the
            // command parameter.
            button.SetBinding(ButtonBase.CommandProperty, new Binding("DataContext.Commands[Select]") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(PanelSelector), 1) });
            button.SetBinding(ButtonBase.CommandParameterProperty, new Binding());
            ItemTemplate = new DataTemplate { VisualTree = button };
        }
    }
}
