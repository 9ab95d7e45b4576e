/*
 * Two states a notification can report: Started and Complete.
 */
namespace Seltevel.ProjectsSync.Model
{
    public enum NotifyType
    {
        Started,
        Complete
    }
}
