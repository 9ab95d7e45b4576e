using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Lists the panels of a location, and shows the one the user selects.
    /// </summary>
    public class PanelSelectorViewModel : ViewModel
    {
        private readonly Dictionary<string, ContentPanel> contentPanels;
        private readonly Dictionary<string, LayoutPanelViewModel> layoutPanels;
        private readonly string location;
        private readonly LayoutPanelVisibilityToggleMode toggleMode;

        public PanelSelectorViewModel(Dictionary<string, ContentPanel> contentPanels, Dictionary<string, LayoutPanelViewModel> layoutPanels, string location, LayoutPanelVisibilityToggleMode toggleMode)
        {
            this.contentPanels = contentPanels;
            this.layoutPanels = layoutPanels;
            // Null falls back to the same default location that panels use.
            this.location = location ?? "Right";
            this.toggleMode = toggleMode;
        }

        /// <summary>
        /// Gets the names of the panels the selector offers.
        /// </summary>
        public IEnumerable<string> Panels => contentPanels.Values.Where(p => p.Location == location && p.IsTabVisible).OrderBy(p => p.Group).ThenBy(p => p.Order).Select(p => p.ViewName).ToList();

        /// <summary>
        /// Shows the selected panel in place of the others at the location; selecting the panel that shows already hides the location.
        /// </summary>
        [CommandHandler]
        public void Select(object viewName)
        {
            // A non-text parameter, an unknown name, or a location without a layout panel does
            // nothing.
            if (!(viewName is string name) || !contentPanels.TryGetValue(name, out var contentPanel) || !layoutPanels.TryGetValue(location, out var layoutPanel))
            {
                return;
            }

            // Only the panel already showing toggles the area off. It stays visible, so selecting
            // it again shows the area.
            if (toggleMode == LayoutPanelVisibilityToggleMode.SelectedOnly && layoutPanel.IsVisible && contentPanel.Visibility == Visibility.Visible)
            {
                layoutPanel.IsVisible = false;
                return;
            }

            // With Replace, the other panels of the area are collapsed; otherwise they stay shown.
            contentPanel.ShowInLayoutPanel(layoutPanel, PanelsFeature.PanelSelectorNavigationAction != PanelSelectorNavigationAction.Replace);
            layoutPanel.IsVisible = true;
        }
    }
}
