namespace Fusion.Features.Panels
{
    /// <summary>
    /// When selecting a panel in the selector shows or hides its docking area.
    /// </summary>
    public enum LayoutPanelVisibilityToggleMode
    {
        /// <summary>
        /// Selecting the panel that shows already hides the docking area.
        /// </summary>
        SelectedOnly
    }
}
