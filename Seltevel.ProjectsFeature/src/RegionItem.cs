namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// A region of Connect that the project library can show the projects of; "all" shows every region.
    /// </summary>
    public class RegionItem
    {
        /// <summary>
        /// Any string is accepted; nothing here checks it against known regions.
        /// </summary>
        public string Region { get; set; }
    }
}
