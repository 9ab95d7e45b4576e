using Seltevel.Utils;

namespace Seltevel.ProjectsSync.ScheduleUtils
{
    /// <summary>
    /// The JSON reader and writer of the background download.
    /// </summary>
    public interface ISchedulerJsonSerializerUtility : IJsonSerializerUtility
    {
    }
}
