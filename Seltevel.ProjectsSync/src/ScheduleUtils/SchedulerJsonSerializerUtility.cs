/*
 * Reuses the shared JSON serializer, unchanged, under the background download's own interface.
 */
using Seltevel.Utils;

namespace Seltevel.ProjectsSync.ScheduleUtils
{
    public class SchedulerJsonSerializerUtility : JsonSerializerUtility, ISchedulerJsonSerializerUtility
    {
    }
}
