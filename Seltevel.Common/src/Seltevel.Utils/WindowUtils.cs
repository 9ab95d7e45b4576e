namespace Seltevel.Utils
{
    using System;
    using System.Linq;
    using System.Windows;

    public static class WindowUtils
    {
        /// <summary>
        /// Restores a window's place and size, as far as the screen allows.
        /// </summary>
        public static void MoveWindow(Window window, double top, double left, double height, double width, bool maximized)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Top = top;
            window.Left = left;
            window.Height = height;
            window.Width = width;
            window.WindowState = maximized ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// Moves and shrinks a window so that it lies within the screen's work area.
        /// </summary>
        public static void FitWindow(Window window)
        {
            var area = SystemParameters.WorkArea;
            window.Width = Math.Min(window.Width, area.Width);
            window.Height = Math.Min(window.Height, area.Height);
            window.Left = Math.Max(area.Left, Math.Min(window.Left, area.Right - window.Width));
            window.Top = Math.Max(area.Top, Math.Min(window.Top, area.Bottom - window.Height));
        }
    }
}
