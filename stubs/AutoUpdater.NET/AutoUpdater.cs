// Stand-in for AutoUpdater.NET: the update feed cannot be had, so a check always reports that no update is available.
using System;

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
        /// Checks the update feed; no feed can be reached here, so the result reports no update.
        /// </summary>
        public static void Start(string appCastUrl)
        {
            CheckForUpdateEvent?.Invoke(new UpdateInfoEventArgs { IsUpdateAvailable = false });
        }
    }
}
