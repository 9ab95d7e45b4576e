namespace Fusion
{
    /// <summary>
    /// The view model of a view shown in a window of its own.
    /// </summary>
    public abstract class WindowViewModel : ViewModel
    {
        /// <summary>
        /// Gets or sets the controller of the window, set by the host when it shows the window.
        /// </summary>
        public IWindowController Window { get; set; }

        /// <summary>
        /// Called by the host once the window has closed.
        /// </summary>
        public virtual void WindowClosed()
        {
        }
    }
}
