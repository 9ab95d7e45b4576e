using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// A docking area at one edge of the window, which shows the panels docked there.
    /// </summary>
    public class LayoutPanelViewModel : ViewModel
    {
        private bool isVisible = true;
        /// <summary>
        /// NaN means the user has given no size.
        /// </summary>
        private double fixedSize = double.NaN;

        public ObservableCollection<ContentPanel> ContentPanels { get; } = new ObservableCollection<ContentPanel>();

        public bool IsVisible
        {
            get { return isVisible; }
            set { SetValue(ref isVisible, value); }
        }

        /// <summary>
        /// Gets or sets the width or height the user gave the area; NaN sizes it to its content.
        /// </summary>
        public double FixedSize
        {
            get { return fixedSize; }
            set { SetValue(ref fixedSize, value); }
        }

        /// <summary>
        /// This is computed, so Add and RemoveAll raise its change by hand.
        /// </summary>
        public bool HasVisibleItems => ContentPanels.Any(p => p.Visibility == Visibility.Visible);

        public void Add(ContentPanel contentPanel)
        {
            // A panel is in one layout panel at a time, so it leaves its previous one.
            ContentPanel.GetLayoutPanel(contentPanel)?.ContentPanels.Remove(contentPanel);
            ContentPanel.SetLayoutPanel(contentPanel, this);
            // Adding a panel that is already here only shows it again.
            if (!ContentPanels.Contains(contentPanel))
            {
                ContentPanels.Add(contentPanel);
            }
            contentPanel.Visibility = Visibility.Visible;
            RaisePropertyChanged(nameof(HasVisibleItems));
        }

        public void RemoveAll()
        {
            foreach (var contentPanel in ContentPanels.ToList())
            {
                // Cleared so the panels no longer point back here. Their Visibility is left as it
                // was.
                ContentPanel.SetLayoutPanel(contentPanel, null);
            }
            ContentPanels.Clear();
            RaisePropertyChanged(nameof(HasVisibleItems));
        }
    }
}
