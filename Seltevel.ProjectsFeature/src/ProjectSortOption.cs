/*
 * Lists the keys by which a project list can be sorted.
 */
namespace Seltevel.ProjectsFeature
{
    public enum ProjectSortOption
    {
        Name,
        LastModified,
        LastVisited,
        LocalOrCloudOnly,
        StarredOrUnStarred
    }
}
