namespace Seltevel.ProjectsSync.Model
{
    /// <summary>
    /// Type defaults to Manual, the first enum value.
    /// </summary>
    public class DownloadFrequency
    {
        public SyncFrequency Type { get; set; }

        /// <summary>
        /// Gets or sets the time between two downloads, as "d.hh:mm" (e.g. "02:00", or "1.00:00" for a day).
        /// </summary>
        public string TimeInterval { get; set; } = "1.00:00";
    }
}
