using Brimeto.Connect.Client;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.ProjectsSync.ScheduleUtils;

namespace Seltevel.ProjectsSync.ConnectAPI
{
    /// <summary>
    /// The attributes client of the scheduled downloads, on the project being downloaded.
    /// </summary>
    public class ScheduleAttributesClient : AttributesClient, IScheduleAttributesClient
    {
        /// <summary>
        /// No behaviour of its own. It takes IScheduleApplicationState, so the base client works on
        /// the scheduled project's state.
        /// </summary>
        public ScheduleAttributesClient(IScheduleApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient)
            : base(applicationState, logger, connectClient)
        {
        }
    }
}
