// Stand-in for AutoUpdater.NET: the update feed cannot be had, so a check always reports that no update is available.
using System;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }

        public Exception Error { get; set; }
    }
}
