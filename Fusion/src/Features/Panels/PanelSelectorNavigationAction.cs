namespace Fusion.Features.Panels
{
    /// <summary>
    /// What the panel selector does with the panel the user selects.
    /// </summary>
    public enum PanelSelectorNavigationAction
    {
        /// <summary>
        /// Shows the selected panel in place of the others.
        /// </summary>
        Replace
    }
}
