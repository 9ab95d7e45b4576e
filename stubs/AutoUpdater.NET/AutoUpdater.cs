// Stand-in for AutoUpdater.NET: reads the update feed (an appcast: <item> with <version> and <url>) and reports whether it offers a
// newer version than the program's; nothing is downloaded or installed.
using System;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        /// <summary>
        /// Raised when an installed update asks the application to exit.
        /// </summary>
        public static event Action ApplicationExitEvent;

        /// <summary>
        /// Raised with the result of each check for updates.
        /// </summary>
        public static event Action<UpdateInfoEventArgs> CheckForUpdateEvent;

        /// <summary>
        /// Reads the appcast at the address (http or file) and compares the version it offers with the version of the program
        /// (the entry assembly, else the caller's); a feed that can't be read is reported as the result's error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start(string appCastUrl)
        {
            var installed = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
            var result = new UpdateInfoEventArgs();
            try
            {
                using (var client = new WebClient())
                {
                    var item = XDocument.Parse(client.DownloadString(appCastUrl)).Root;
                    result.CurrentVersion = (string)item.Element("version");
                    result.DownloadURL = (string)item.Element("url");
                    result.IsUpdateAvailable = new Version(result.CurrentVersion) > installed;
                }
            }
            catch (Exception exception) when (exception is WebException || exception is System.Xml.XmlException || exception is ArgumentException || exception is FormatException || exception is OverflowException)
            {
                result.Error = exception;
            }

            CheckForUpdateEvent?.Invoke(result);
        }
    }
}
