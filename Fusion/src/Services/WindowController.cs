using System.Windows;

namespace Fusion.Services
{
    /// <summary>
    /// Closes the window of a <see cref="WindowViewModel"/> and keeps the result for the caller of the dialog.
    /// </summary>
    public class WindowController : IWindowController
    {
        public WindowController(Window window)
        {
            Window = window;
        }

        public Window Window { get; }

        public object Result { get; private set; }

        public void Close(object result = null)
        {
            // Set before closing, so it is available when ShowDialog returns.
            Result = result;
            Window.Close();
        }

        public void SetDialogResult(bool dialogResult)
        {
            Result = dialogResult;
            // Setting DialogResult also closes the window; WPF allows it only on a window shown
            // with ShowDialog.
            Window.DialogResult = dialogResult;
        }
    }
}
