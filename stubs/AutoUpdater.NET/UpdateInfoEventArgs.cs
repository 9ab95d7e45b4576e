// Stand-in for AutoUpdater.NET: the result of a check of the update feed.
using System;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }

        /// <summary>
        /// Gets or sets the version the feed offers.
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// Gets or sets where the offered version is downloaded from.
        /// </summary>
        public string DownloadURL { get; set; }

        public Exception Error { get; set; }
    }
}
