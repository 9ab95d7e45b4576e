/*
 * Wraps a published view as a panel that lives either in a docking area's list, recorded through
 * the LayoutPanel attached property, or in a floating window of its own. Float, Show and Reset
 * move it between these places, leaving the current one first. The floating window is made on
 * demand, and its bounds are saved when it closes, so the next float reopens it in the same spot.
 * A panel starts collapsed until it is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// A published view shown as a panel: docked in a layout panel, or floating in a window of its own.
    /// </summary>
    public class ContentPanel : ContentControl
    {
        /// <summary>
        /// Records the docking area that currently holds the panel; it is null while the panel
        /// floats or has not been placed.
        /// </summary>
        public static readonly DependencyProperty LayoutPanelProperty = DependencyProperty.RegisterAttached(
            "LayoutPanel", typeof(LayoutPanelViewModel), typeof(ContentPanel), new PropertyMetadata(null));

        private Window floatingWindow;
        /// <summary>
        /// Empty until a floating window first closes, so the first float uses the window's default
        /// placement.
        /// </summary>
        private Rect windowBounds = Rect.Empty;

        public ContentPanel(IHost host, PublishedViewInfo publishedView, object view)
        {
            ViewName = publishedView.ViewName;
            // A panel without these metadata keys docks at "Right", in group 0 at order 0.
            Location = publishedView.GetMetadata("Panel.Location", "Right");
            IsInitiallyVisible = publishedView.GetMetadata<bool?>("Panel.IsInitiallyVisible", null);
            IsTabInitiallyVisible = publishedView.GetMetadata<bool?>("Panel.IsTabInitiallyVisible", null);
            Group = publishedView.GetMetadata("Panel.Group", 0);
            Order = publishedView.GetMetadata("Panel.Order", 0);
            Content = view;
            Visibility = Visibility.Collapsed;
        }

        public string ViewName { get; }

        /// <summary>
        /// Gets the location the panel docks at by default.
        /// </summary>
        public string Location { get; }

        public bool? IsInitiallyVisible { get; }

        public bool? IsTabInitiallyVisible { get; }

        public int Group { get; }

        public int Order { get; }

        public bool IsFloating { get; set; }

        public bool IsWindowBoundsValid => !windowBounds.IsEmpty;

        public bool IsContentEnabled
        {
            // Reads the content's state when the content is a UIElement, otherwise the panel's
            // own.
            get { return (Content as UIElement)?.IsEnabled ?? IsEnabled; }
            set
            {
                if (Content is UIElement element)
                {
                    element.IsEnabled = value;
                }
                IsEnabled = value;
            }
        }

        public bool IsTabVisible { get; set; } = true;

        public static LayoutPanelViewModel GetLayoutPanel(ContentPanel contentPanel)
        {
            return (LayoutPanelViewModel)contentPanel.GetValue(LayoutPanelProperty);
        }

        public static void SetLayoutPanel(ContentPanel contentPanel, LayoutPanelViewModel layoutPanel)
        {
            contentPanel.SetValue(LayoutPanelProperty, layoutPanel);
        }

        /// <summary>
        /// Shows the panel in a window of its own, where it was last.
        /// </summary>
        public void Float(bool activate)
        {
            // Leaving the docking area first keeps the panel from still being listed there while
            // it floats.
            GetLayoutPanel(this)?.ContentPanels.Remove(this);
            SetLayoutPanel(this, null);
            if (floatingWindow == null)
            {
                floatingWindow = new Window { Title = ViewName, Owner = Application.Current.MainWindow, ShowActivated = activate };
                if (IsWindowBoundsValid)
                {
                    floatingWindow.Left = windowBounds.Left;
                    floatingWindow.Top = windowBounds.Top;
                    floatingWindow.Width = windowBounds.Width;
                    floatingWindow.Height = windowBounds.Height;
                }
                // Bounds are read on Closing, while the window still has them.
                floatingWindow.Closing += (s, e) => windowBounds = new Rect(floatingWindow.Left, floatingWindow.Top, floatingWindow.Width, floatingWindow.Height);
                floatingWindow.Closed += (s, e) =>
                {
                    // Clearing Content lets go of the panel so it can be docked or floated again;
                    // nulling the field makes the next Float build a fresh window.
                    floatingWindow.Content = null;
                    floatingWindow = null;
                };
                floatingWindow.Content = this;
            }

            IsFloating = true;
            Visibility = Visibility.Visible;
            floatingWindow.Show();
        }

        /// <summary>
        /// Shows the panel in the layout panel, beside the panels there or in their place.
        /// </summary>
        public void Show(LayoutPanelViewModel layoutPanel, bool showWithOthers)
        {
            CloseWindow();
            // The other panels are collapsed before Add makes this one visible, so with
            // showWithOthers false only this panel shows.
            if (!showWithOthers)
            {
                foreach (var other in layoutPanel.ContentPanels)
                {
                    other.Visibility = Visibility.Collapsed;
                }
            }
            layoutPanel.Add(this);
        }

        /// <summary>
        /// Moves the panel to the layout panel and shows it there.
        /// </summary>
        public void ShowInLayoutPanel(LayoutPanelViewModel layoutPanel, bool showWithOthers)
        {
            GetLayoutPanel(this)?.ContentPanels.Remove(this);
            Show(layoutPanel, showWithOthers);
        }

        public void Hide()
        {
            // Hide leaves the panel in its docking area's list and only collapses it; Reset is
            // what removes it.
            CloseWindow();
            Visibility = Visibility.Collapsed;
        }

        public void HideAttached()
        {
            // HideAttached and HideDetached let callers hide only the docked panels or only the
            // floating ones.
            if (!IsFloating)
            {
                Hide();
            }
        }

        public void HideDetached()
        {
            if (IsFloating)
            {
                Hide();
            }
        }

        /// <summary>
        /// Takes the panel out of its layout panel and window, hidden and enabled.
        /// </summary>
        public void Reset()
        {
            CloseWindow();
            GetLayoutPanel(this)?.ContentPanels.Remove(this);
            SetLayoutPanel(this, null);
            IsFloating = false;
            IsContentEnabled = true;
            Visibility = Visibility.Collapsed;
        }

        private void CloseWindow()
        {
            // Close runs the Closing and Closed handlers above, saving the bounds and clearing
            // floatingWindow.
            floatingWindow?.Close();
            IsFloating = false;
        }
    }
}
