using Brimeto.Connect.Client;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.ProjectsSync.ScheduleUtils;

namespace Seltevel.ProjectsSync.ConnectAPI
{
    /// <summary>
    /// The file synchronizer of the scheduled downloads: it works on the project being downloaded, not on the one open on screen.
    /// </summary>
    public class ScheduleFileSynchronizer : FileSynchronizer, IScheduleFileSynchronizer
    {
        /// <summary>
        /// No behaviour of its own. The base synchronizer gets IScheduleApplicationState instead of
        /// the on-screen application state.
        /// </summary>
        public ScheduleFileSynchronizer(IScheduleApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient)
            : base(applicationState, logger, connectClient)
        {
        }
    }
}
