namespace Seltevel.ProjectsSync.Other_API
{
    /// <summary>
    /// The job converter client (RemoteJobConverterClient) of the background download, on the project of its <see cref="ScheduleUtils.IScheduleApplicationState"/>.
    /// </summary>
    public interface IScheduleRemoteJobConverterClient
    {
    }
}
