/*
 * Holds the program's fixed menu and message strings and builds its icon from an embedded
 * resource.
 */
using System.Drawing;

namespace Seltevel.Properties
{
    /// <summary>
    /// The program's own strings and its tray icon (Resources/Main.ico, embedded).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each read opens the manifest resource stream again and builds a new Icon.
        /// </summary>
        public static Icon Main => new Icon(typeof(Resources).Assembly.GetManifestResourceStream("Seltevel.Resources.Main.ico"));

        public static string ApplicationName => "ElsaTia";

        public static string Menu_Settings => "Settings";

        public static string Menu_Help => "Help";

        public static string Menu_About => "About";

        public static string Menu_Exit => "Exit";

        public static string SettingsCorrupted_Message => "Your user settings were damaged and have been reset. ElsaTia will restart.";

        public static string SettingsCorrupted_Caption => "Settings reset";
    }
}
