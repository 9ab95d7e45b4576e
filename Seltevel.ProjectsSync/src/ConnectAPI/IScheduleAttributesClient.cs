namespace Seltevel.ProjectsSync.ConnectAPI
{
    /// <summary>
    /// The attributes client (AttributesClient) of the background download, on the project of its <see cref="ScheduleUtils.IScheduleApplicationState"/>.
    /// </summary>
    public interface IScheduleAttributesClient
    {
    }
}
