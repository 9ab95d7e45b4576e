using System;
using AutoUpdaterDotNET;
using Seltevel.Common;

namespace Seltevel
{
    /// <summary>
    /// Checks the update feed for a newer version of the program and tells who listens.
    /// </summary>
    public static class UpdateService
    {
        static UpdateService()
        {
            // Hooked once, before the first CheckForUpdates. Each result is forwarded with a null
            // sender.
            AutoUpdater.CheckForUpdateEvent += args => UpdateInfo?.Invoke(null, args);
        }

        public static event EventHandler<UpdateInfoEventArgs> UpdateInfo;

        public static void CheckForUpdates()
        {
            // Results arrive through UpdateInfo, not as a return value.
            AutoUpdater.Start(Config.UpdateFeed);
        }
    }
}
