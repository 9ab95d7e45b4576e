namespace Seltevel.ProjectsFeature
{
    public enum ProjectState
    {
        Uninitialized,
        LocalOnly,
        LocalAndCloud,
        CloudOnly, 
        RemovedRemotely,
        UserRemoved
    }
}
