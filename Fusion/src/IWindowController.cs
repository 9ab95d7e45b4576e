namespace Fusion
{
    /// <summary>
    /// Controls the window that shows a <see cref="WindowViewModel"/>.
    /// </summary>
    public interface IWindowController
    {
        /// <summary>
        /// Closes the window; a dialog returns the result to its caller.
        /// </summary>
        void Close(object result = null);

        /// <summary>
        /// Sets the boolean result that a dialog window gives its caller.
        /// </summary>
        void SetDialogResult(bool dialogResult);
    }
}
