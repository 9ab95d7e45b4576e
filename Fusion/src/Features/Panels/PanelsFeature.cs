using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Fusion.Features.Panels.Views.Left;
using Fusion.Features.Panels.Views.Right;
using Fusion.Features.Panels.Views.Top;
using Fusion.Features.Panels.Views.Bottom;
using JetBrains.Annotations;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Provides functionality for docking and managing panels and tool windows.
    /// </summary>
    /// <published-interface>
    ///   <view type="dock" name="Panels.LeftPanels" documentation="Docking area for the left window edge." />
    ///   <view type="dock" name="Panels.RightPanels" documentation="Docking area for the right window edge." />
    ///   <view type="dock" name="Panels.TopPanels" documentation="Docking area for the top window edge." />
    ///   <view type="dock" name="Panels.BottomPanels" documentation="Docking area for the bottom window edge." />
    ///   <view type="dock" name="Panels.HorizontalPanels" documentation="DEPRECATED! Alias for Panels.BottomPanels." />
    ///   <view type="dock" name="Panels.VerticalPanels" documentation="DEPRECATED! Alias for Panels.RightPanels." />
    ///   <view type="tab-item" name="Panels.PanelSelector" documentation="Panel selector for the right window edge." />
    /// </published-interface>
    public sealed class PanelsFeature : App.Feature
    {
        /// <summary>
        /// Determines whether the feature persists the layout of the panels.
        /// </summary>
        public static bool PersistPanelLayout { get; private set; }

        /// <summary>
        /// Determines whether panels are hidden on start-up.
        /// </summary>
        public static bool HidePanelsOnStartUp { get; private set; }

        /// <summary>
        /// Determines whether persisted floating panels are shown floating on start-up.
        /// </summary>
        public static bool FloatPanelsOnStartUp { get; private set; }

        /// <summary>
        /// Gets the action to be taken when the user selects a panel from a panel selector.
        /// </summary>
        public static PanelSelectorNavigationAction PanelSelectorNavigationAction { get; private set; }

        /// <summary>
        /// Gets the action to be taken when the user requests a panel to be closed.
        /// </summary>
        public static PanelCloseAction PanelCloseAction { get; private set; }

        /// <summary>
        /// Gets the names of the visible panels.
        /// </summary>
        /// <returns>The names of the visible panels.</returns>
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets the names of the visible panels")]
        public IEnumerable<string> Panels_GetVisible()
        {
            EnsureInitialized();

            // ToArray returns a snapshot that later show or hide calls do not change.
            return contentPanels.Values.Where(p => p.IsVisible).Select(p => p.ViewName).ToArray();
        }

        /// <summary>
        /// Resets the panel layout to the startup configuration.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Resets the panel layout to the startup configuration")]
        public void Panels_ResetLayout()
        {
            EnsureInitialized();
            LoadPanelLayout();
        }

        /// <summary>
        /// Resets the panel layout to the startup configuration.
        /// </summary>
        /// <param name="ignorePersistentState">Determines whether to ignore layout data persisted across sessions.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Resets the panel layout to the startup configuration")]
        public void Panels_ResetLayout(bool ignorePersistentState)
        {
            EnsureInitialized();
            LoadPanelLayout(ignorePersistentState);
        }

        /// <summary>
        /// Shows a panel at the specified location. If location is null, uses the default location.
        /// </summary>
        /// <param name="viewName">The name of the panel.</param>
        /// <param name="location">The location.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows a panel at the specified location. If location is null, uses the default location")]
        public void Panels_Show(string viewName, string location = null)
        {
            Panels_Show(viewName, location, false);
        }

        /// <summary>
        /// Shows a panel at the specified location. If location is null, uses the default location.
        /// </summary>
        /// <param name="viewName">The name of the panel.</param>
        /// <param name="location">The location.</param>
        /// <param name="showWithOthers">Determines whether other panels are shown at the same time.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows a panel at the specified location. If location is null, uses the default location")]
        public void Panels_Show(string viewName, string location = null, bool showWithOthers = false)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException("viewName");
            }

            EnsureInitialized();

            // An unknown view name is silently ignored.
            var contentPanel = contentPanels.GetValueOrDefault(viewName);
            if (contentPanel != null)
            {
                LayoutPanelViewModel layoutPanel = null;

                // A floating panel with valid bounds is shown floating and ignores location.
                // layoutPanel stays null, so no location visibility is changed.
                if (contentPanel.IsFloating && contentPanel.IsWindowBoundsValid)
                {
                    contentPanel.Float(false);
                }
                else if (!string.IsNullOrEmpty(location) && layoutPanels.ContainsKey(location))
                {
                    layoutPanel = GetLayoutPanel(location);
                    contentPanel.ShowInLayoutPanel(layoutPanel, showWithOthers);
                }
                else
                {
                    // GetLayoutPanel creates the layout panel for this location if it is missing.
                    layoutPanel = GetLayoutPanel(contentPanel.Location);
                    contentPanel.Show(layoutPanel, showWithOthers);
                }

                if (layoutPanel != null)
                {
                    // This is needed because the location may have been hidden through
                    // Panels_HideLocation or Panels_HideAllLocations.
                    layoutPanel.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Hides a panel.
        /// </summary>
        /// <param name="viewName">The name of the panel.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides a panel")]
        public void Panels_Hide(string viewName)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException("viewName");
            }

            EnsureInitialized();

            var contentPanel = contentPanels.GetValueOrDefault(viewName);
            if (contentPanel != null)
            {
                contentPanel.Hide();
            }
        }

        /// <summary>
        /// Hides all panels.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all panels")]
        public void Panels_HideAll()
        {
            EnsureInitialized();

            contentPanels.Values.ForEach(p => p.Hide());
        }

        /// <summary>
        /// Hides all the attached panels.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all the attached panels")]
        public void Panels_HideAttached()
        {
            EnsureInitialized();

            contentPanels.Values.ForEach(p => p.HideAttached());
        }

        /// <summary>
        /// Hides all the detached panels.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all the detached panels")]
        public void Panels_HideDetached()
        {
            EnsureInitialized();

            contentPanels.Values.ForEach(p => p.HideDetached());
        }

        /// <summary>
        /// Hides all attached panels at the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all attached panels at the specified location")]
        public void Panels_HideLocation(string location)
        {
            SetLayoutPanelVisibility(location, false);
        }

        /// <summary>
        /// Shows all attached panels at the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows all attached panels at the specified location")]
        public void Panels_ShowLocation(string location)
        {
            SetLayoutPanelVisibility(location, true);
        }

        /// <summary>
        /// Hides all attached the panels at all locations.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Hides all attached the panels at all locations")]
        public void Panels_HideAllLocations()
        {
            SetLayoutPanelVisibility(null, false);
        }

        /// <summary>
        /// Shows all attached the panels at all locations.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Shows all attached the panels at all locations")]
        public void Panels_ShowAllLocations()
        {
            SetLayoutPanelVisibility(null, true);
        }

        /// <summary>
        /// Gets whether a panel is enabled.
        /// </summary>
        /// <param name="viewName">The name of the panel.</param>
        /// <returns>Determines whether the panel is enabled.</returns>
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets whether a panel is enabled")]
        public bool Panels_GetIsEnabled(string viewName)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException("viewName");
            }

            EnsureInitialized();

            var contentPanel = contentPanels.GetValueOrDefault(viewName);
            return contentPanel != null && contentPanel.IsContentEnabled;
        }

        /// <summary>
        /// Sets whether a panel is enabled.
        /// </summary>
        /// <param name="viewName">The name of the panel.</param>
        /// <param name="enabled">Determines whether the panel is enabled.</param>
        [PublishedMethod(InvokeIn.UI, Documentation = "Sets whether a panel is enabled")]
        public void Panels_SetIsEnabled(string viewName, bool enabled)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException("viewName");
            }

            EnsureInitialized();

            var contentPanel = contentPanels.GetValueOrDefault(viewName);
            if (contentPanel != null)
            {
                contentPanel.IsContentEnabled = enabled;
            }
        }

        /// <summary>
        /// Gets whether a tab is visible.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets whether a tab is visible")]
        public bool Panels_GetIsTabVisible(string viewName)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException("viewName");
            }

            EnsureInitialized();

            var contentPanel = contentPanels.GetValueOrDefault(viewName);
            return contentPanel != null && contentPanel.IsTabVisible;
        }

        /// <summary>
        /// Sets whether a tab is visible.
        /// </summary>
        [PublishedMethod(InvokeIn.UI, Documentation = "Sets whether a tab is visible")]
        public void Panels_SetIsTabVisible(string viewName, bool tabVisible)
        {
            if (viewName == null)
            {
                throw new ArgumentNullException("viewName");
            }

            EnsureInitialized();

            var contentPanel = contentPanels.GetValueOrDefault(viewName);
            if (contentPanel != null)
            {
                contentPanel.IsTabVisible = tabVisible;
            }
        }

        public override void Stopping(CancelEventArgs stopping)
        {
            // The layout is saved on every Stopping call, without looking at the cancel state.
            SavePanelLayout();
        }

        [PublishedView("Panels.LeftPanels", ViewType = typeof(LeftPanelsView), Documentation = "Docking area for the left window edge")]
        [PublishedView("Panels.RightPanels", ViewType = typeof(RightPanelsView), Documentation = "Docking area for the right window edge")]
        [PublishedView("Panels.TopPanels", ViewType = typeof(TopPanelsView), Documentation = "Docking area for the top window edge")]
        [PublishedView("Panels.BottomPanels", ViewType = typeof(BottomPanelsView), Documentation = "Docking area for the bottom window edge")]
        [PublishedView("Panels.HorizontalPanels", ViewType = typeof(BottomPanelsView), Documentation = "DEPRECATED! Alias for Panels.BottomPanels")]
        [PublishedView("Panels.VerticalPanels", ViewType = typeof(RightPanelsView), Documentation = "DEPRECATED! Alias for Panels.RightPanels")]
        public ViewModel CreatePanels(object parameter)
        {
            EnsureInitialized();

            var location = parameter as string;
            // Any parameter that is not a non-empty string is rejected, including non-string
            // objects.
            if (string.IsNullOrEmpty(location))
            {
                throw new ArgumentException("Location cannot be null or an empty string.", "parameter");
            }
            // This creates a layout panel for a location not seen during initialization. It starts
            // empty, because the layout is loaded only at initialization or reset.
            return GetLayoutPanel(location);
        }

        [PublishedView("Panels.PanelSelector", ViewType = typeof(PanelSelector), Documentation = "Panel selector for the right window edge")]
        public ViewModel CreatePanelSelector(object parameter)
        {
            EnsureInitialized();

            // SelectedOnly is passed as the default for the toggle-mode setting.
            return new PanelSelectorViewModel(contentPanels, layoutPanels, parameter as string,
                Host.Settings["Panels.LayoutPanelVisibilityToggleMode"].ParseAsEnum<LayoutPanelVisibilityToggleMode>(LayoutPanelVisibilityToggleMode.SelectedOnly));
        }

        // Private implementation

        private const string LayoutSettingsPrefix = "Panels.Layout:";
        private const string VisibilitySettingsPrefix = "Panels.Visibility:";
        private const string LayoutSizeSettingsPrefix = "Panels.LayoutSize:";
       
        private readonly Dictionary<string, ContentPanel> contentPanels = new Dictionary<string, ContentPanel>();
        private readonly Dictionary<string, LayoutPanelViewModel> layoutPanels = new Dictionary<string, LayoutPanelViewModel>();
        private bool initialized;

        /// <summary>
        /// Settings are read once into static properties, on the first call from any entry point.
        /// Because initialized is set in finally, a load that throws is not retried and leaves
        /// whatever panels were created.
        /// </summary>
        private void EnsureInitialized()
        {
            if (initialized)
            {
                return;
            }

            // Defaults: layout persisted, panels not hidden, no floating on start-up, Replace on
            // selection, Close on close.
            PersistPanelLayout = Host.Settings["Panels.PersistPanelLayout"].ParseAsBoolean(true);
            HidePanelsOnStartUp = Host.Settings["Panels.HidePanelsOnStartUp"].ParseAsBoolean(false);
            FloatPanelsOnStartUp = Host.Settings["Panels.FloatPanelsOnStartUp"].ParseAsBoolean(false);
            PanelSelectorNavigationAction = Host.Settings["Panels.PanelSelectorNavigationAction"].ParseAsEnum<PanelSelectorNavigationAction>(PanelSelectorNavigationAction.Replace);
            PanelCloseAction = Host.Settings["Panels.PanelCloseAction"].ParseAsEnum<PanelCloseAction>(PanelCloseAction.Close);

            try
            {
                // Create panels.

                foreach (var publishedView in Host.UI.PublishedViews.Where(publishedView => publishedView.GetMetadata<string>("Panel.Location", null) != null))
                {
                    var view = App.Current.CreateView(publishedView.ViewName, null);
                    if (view != null)
                    {
                        // Views that CreateView returns as null get no content panel, so every
                        // Panels_ method ignores their names. Add throws if two published views
                        // share a name.
                        contentPanels.Add(publishedView.ViewName, new ContentPanel(Host, publishedView, view));
                    }
                }

                // Add layout panels to predefined locations, to save the load order.

                foreach (var contentPanel in contentPanels.Values)
                {
                    GetLayoutPanel(contentPanel.Location);
                }

                // Parse persisted panel layout.

                LoadPanelLayout();
            }
            finally
            {
                // Prevents recursion on exceptions.

                initialized = true;
            }
        }

        private LayoutPanelViewModel GetLayoutPanel(string location)
        {
            // This is the only place layout panels are created. Callers rely on it returning an
            // existing panel for a known location.
            return layoutPanels.GetOrAdd(location, _ => new LayoutPanelViewModel());
        }
        
        private void SetLayoutPanelVisibility(string location, bool isVisible)
        {
            EnsureInitialized();

            if (location != null)
            {
                // Unlike GetLayoutPanel, an unknown location is ignored rather than created.
                if (layoutPanels.ContainsKey(location))
                {
                    layoutPanels[location].IsVisible = isVisible;
                }
            }
            else
            {
                // A null location applies the visibility to every layout panel.
                layoutPanels.Values.ForEach(i => i.IsVisible = isVisible);
            }
        }

        /// <summary>
        /// The order is reset, clear every layout panel, dock persisted or default panels, then
        /// show the rest and apply floating and tab state. visiblePanels is shared by every pass,
        /// so each content panel is added or shown at most once.
        /// </summary>
        private void LoadPanelLayout(bool ignorePersistentState = false)
        {
            // Remove all panels and reset initial state.

            contentPanels.Values.ForEach(i => i.Reset());

            foreach (var layoutPanel in layoutPanels.Values)
            {
                layoutPanel.RemoveAll();
                layoutPanel.FixedSize = double.NaN;
                // With HidePanelsOnStartUp the layout panels are still filled below and are only
                // made invisible.
                layoutPanel.IsVisible = !HidePanelsOnStartUp;
            }

            // Charge layout panels.

            var visiblePanels = new HashSet<ContentPanel>();
            // This is a deferred query. It is enumerated again by ForEach below and by
            // IsViewDocked for every content panel, so the settings are read each time.
            var layout =
                from key in Host.Settings.Keys
                where key.StartsWith(LayoutSettingsPrefix)
                let location = key.TrimStart(LayoutSettingsPrefix.Length)
                let viewNames = Host.Settings[key]
                select Tuple.Create(location, viewNames);

            if (PersistPanelLayout && !ignorePersistentState)
            {
                layout.ForEach((location, viewNames) =>
                {
                    var layoutPanel = GetLayoutPanel(location);
                    layoutPanel.RemoveAll();

                    // Add and restore visibility.

                    var initiallyVisibleContentPanels = new List<ContentPanel>();

                    foreach (var viewName in viewNames.Split(';'))
                    {
                        // A null result means the panel has no stored visibility yet. It is then
                        // treated as new and shown unless IsInitiallyVisible is false.
                        var visibility = Host.Settings[VisibilitySettingsPrefix + viewName].ParseAsBoolean();
                        if (visibility == false)
                        {
                            // Skip.
                        }
                        else
                        {
                            var contentPanel = contentPanels.GetValueOrDefault(viewName);
                            if (contentPanel != null)
                            {
                                // Only an explicit false skips the panel. A null
                                // IsInitiallyVisible counts as visible.
                                if (contentPanel.IsInitiallyVisible == false)
                                {
                                    // Skip. Never show if disabled in view or by IsInitiallyVisible == false.
                                }
                                else
                                {
                                    // Show if flag on or new (visibility == null).

                                    initiallyVisibleContentPanels.Add(contentPanel);
                                }
                            }
                        }
                    }

                    // Show at the end, so that panels that are disabled for initial visibility do not open new layout panels.

                    foreach (var contentPanel in initiallyVisibleContentPanels)
                    {
                        // visiblePanels also covers panels docked at earlier locations in this
                        // same loop.
                        if (visiblePanels.Add(contentPanel)) // Panels can't be visible multiple times as the visibility is adapted for all views.
                        {
                            layoutPanel.Add(contentPanel);
                        }
                    }
                });

                // Charge layout panel sizes.

                var layoutSizes =
                    from key in Host.Settings.Keys
                    where key.StartsWith(LayoutSizeSettingsPrefix)
                    let location = key.TrimStart(LayoutSizeSettingsPrefix.Length)
                    let size = Host.Settings[key].ParseAsInt32()
                    select Tuple.Create(location, size);

                layoutSizes.ForEach((location, size) =>
                {
                    var layoutPanel = GetLayoutPanel(location);
                    // A size is applied only to a location that ended up with visible items. Empty
                    // locations keep NaN, which SavePanelLayout turns into a removed key.
                    if (layoutPanel.HasVisibleItems)
                    {
                        layoutPanel.FixedSize = size;
                    }
                });
            }
            else
            {
                // Populate default locations.

                foreach (var groupByLocation in from contentPanel in contentPanels.Values
                                                where contentPanel.IsInitiallyVisible != false
                                                group contentPanel by contentPanel.Location)
                {
                    var layoutPanel = GetLayoutPanel(groupByLocation.Key);
                    layoutPanel.RemoveAll();

                    // Without persisted state only one panel per location is docked, the lowest
                    // Group and then the lowest Order. Others in that location are shown later
                    // only through the visibility pass below.
                    var contentPanel = groupByLocation.OrderBy(i => i.Group).ThenBy(i => i.Order).First();
                    if (visiblePanels.Add(contentPanel))
                    {
                        layoutPanel.Add(contentPanel);
                    }
                }
            }

            // Floating panels and tabs.

            contentPanels.ForEach((name, contentPanel) =>
            {
                // A stored visibility overrides the panel's own IsInitiallyVisible. If both are
                // null, the panel is not shown here.
                var isInitiallyVisible = Host.Settings[VisibilitySettingsPrefix + name].ParseAsBoolean() ?? contentPanel.IsInitiallyVisible;

                if (FloatPanelsOnStartUp)
                {
                    // IsViewDocked does a substring test on each semicolon-joined layout value, so
                    // a name that is part of a longer docked name also counts as docked. Panels
                    // listed in any layout value, or lacking a "Panels.Window:" setting, start
                    // attached.
                    contentPanel.IsFloating = !IsViewDocked(layout, name) && Host.Settings["Panels.Window:" + name] != null;
                }

                // Show with true keeps other panels in the location visible. Panels already docked
                // above are skipped by visiblePanels.
                if (isInitiallyVisible == true && visiblePanels.Add(contentPanel))
                {
                    contentPanel.Show(GetLayoutPanel(contentPanel.Location), true);
                }

                // A null IsTabInitiallyVisible leaves the tab visibility that Reset produced.
                if (contentPanel.IsTabInitiallyVisible == true)
                {
                    contentPanel.IsTabVisible = true;
                }
                else if (contentPanel.IsTabInitiallyVisible == false)
                {
                    contentPanel.IsTabVisible = false;
                }
            });
        }

        private bool IsViewDocked(IEnumerable<Tuple<string, string>> layout, string name)
        {
            return layout.Any(tuple => tuple.Item2.Contains(name));
        }

        /// <summary>
        /// Writes nothing unless EnsureInitialized has run, so if the panels were never used, the
        /// persisted layout from the last session is kept as it was.
        /// </summary>
        private void SavePanelLayout()
        {
            if (initialized && PersistPanelLayout)
            {
                // Layout and visibility keys are cleared first, so locations and panels that no
                // longer exist leave no stale entries. LayoutSize keys are not cleared here; each
                // current location overwrites or removes its own.
                var keys = Host.Settings.Keys.Where(i => i.StartsWith(LayoutSettingsPrefix) || i.StartsWith(VisibilitySettingsPrefix)).ToArray();
                foreach (var key in keys)
                {
                    ((IKeyValueStore)Host.Settings)[key] = null;
                }

                // FixedSize is stored truncated to an integer, e.g. 250.7 is saved as "250". NaN
                // removes the key, so the next load leaves that size unset.
                layoutPanels.ForEach((location, layoutPanel) =>
                {
                    // Docking location settings.

                    var viewNames = layoutPanel.ContentPanels.Select(contentPanel => contentPanel.ViewName);
                    ((IKeyValueStore)Host.Settings)[LayoutSettingsPrefix + location] = string.Join(";", viewNames.Distinct());

                    // Layout panel size settings.

                    if (double.IsNaN(layoutPanel.FixedSize))
                    {
                        ((IKeyValueStore)Host.Settings)[LayoutSizeSettingsPrefix + location] = null;
                    }
                    else
                    {
                        ((IKeyValueStore)Host.Settings)[LayoutSizeSettingsPrefix + location] = ((int)layoutPanel.FixedSize).ToString();
                    }
                });

                contentPanels.ForEach((name, contentPanel) =>
                {
                    // Visibility settings.

                    var isVisible = ContentPanel.GetLayoutPanel(contentPanel) != null && contentPanel.Visibility == Visibility.Visible ||
                        (contentPanel.IsFloating && contentPanel.IsVisible);

                    ((IKeyValueStore)Host.Settings)[VisibilitySettingsPrefix + name] = isVisible.ToString();
                });
            }
        }
    }
}
