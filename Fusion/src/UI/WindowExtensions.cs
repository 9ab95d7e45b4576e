using System.Windows;

namespace Fusion.UI
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Gives a window shown as a dialog its result, which closes it.
        /// </summary>
        public static void SetDialogResult(this Window window, bool dialogResult)
        {
            window.DialogResult = dialogResult;
        }
    }
}
