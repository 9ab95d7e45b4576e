namespace Seltevel.ProjectsSync.ConnectAPI
{
    /// <summary>
    /// The todo synchronisation (TodoSync) of the background download, on the project of its <see cref="ScheduleUtils.IScheduleApplicationState"/>.
    /// </summary>
    public interface IScheduleTodoSync
    {
    }
}
