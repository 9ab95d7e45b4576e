namespace Fusion.Features.Panels
{
    /// <summary>
    /// What happens when the user closes a panel.
    /// </summary>
    public enum PanelCloseAction
    {
        /// <summary>
        /// Hides the panel.
        /// </summary>
        Close
    }
}
