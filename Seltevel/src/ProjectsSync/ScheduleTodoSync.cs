using Brimeto.Connect.Client;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.ProjectsSync.ScheduleUtils;

namespace Seltevel.ProjectsSync.ConnectAPI
{
    /// <summary>
    /// The todo synchronizer of the scheduled downloads, on the project being downloaded.
    /// </summary>
    public class ScheduleTodoSync : TodoSync, IScheduleTodoSync
    {
        /// <summary>
        /// The interface-to-interface cast throws InvalidCastException at run time unless the file
        /// synchronizer also implements IFileSynchronizer.
        /// </summary>
        public ScheduleTodoSync(IScheduleApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient, IScheduleFileSynchronizer fileSync)
            : base(applicationState, logger, connectClient, (IFileSynchronizer)fileSync)
        {
        }
    }
}
