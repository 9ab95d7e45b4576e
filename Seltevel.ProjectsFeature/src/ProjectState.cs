/*
 * Describes whether a project exists locally, in the cloud, both, or was removed.
 */
namespace Seltevel.ProjectsFeature
{
    public enum ProjectState
    {
        Uninitialized,
        LocalOnly,
        LocalAndCloud,
        CloudOnly, 
        RemovedRemotely,
        UserRemoved,
        /// <summary>
        /// Aliases share values, so Deleted equals RemovedRemotely.
        /// </summary>
        DELETED = RemovedRemotely,
        Deleted = RemovedRemotely,
        Invalid = UserRemoved,
        Open = LocalAndCloud,
        ProjectDrive = CloudOnly,
        ActiveProject = LocalAndCloud,
        ArchivedProject = LocalOnly
    }
}
