using Seltevel.Common;
using Seltevel.OtherAPIs;
using Seltevel.ProjectsSync.ScheduleUtils;

namespace Seltevel.ProjectsSync.Other_API
{
    /// <summary>
    /// The job converter client of the scheduled downloads.
    /// </summary>
    public class ScheduleRemoteJobConverterClient : RemoteJobConverterClient, IScheduleRemoteJobConverterClient
    {
        /// <summary>
        /// No behaviour of its own. It differs from RemoteJobConverterClient only by its interface
        /// and the scheduler's JSON serializer.
        /// </summary>
        public ScheduleRemoteJobConverterClient(ILogger logger, ISchedulerJsonSerializerUtility jsonSerializerUtility)
            : base(logger, jsonSerializerUtility)
        {
        }
    }
}
