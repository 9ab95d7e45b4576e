namespace Seltevel.ProjectsSync.Model
{
    /// <summary>
    /// What is downloaded of a project, where to, how often, and what the user is told.
    /// </summary>
    public class DownloadSchedule
    {
        /// <summary>
        /// Root of the job files. Any file whose path resolves outside it is skipped.
        /// </summary>
        public string ProjectDownloadPath { get; set; }

        /// <summary>
        /// Gets or sets the folder of the project's system files: a folder of their own, else the download folder.
        /// </summary>
        public string DownloadSystemFilesToSeparateFolder { get; set; }

        public bool DownloadJobsAndFiles { get; set; }

        public bool DownloadSystemFiles { get; set; }

        public bool NotifyOnCompletion { get; set; }

        public bool NotifyOnError { get; set; }

        /// <summary>
        /// Never null on a new schedule, so Frequency.Type can be read at once. All download and
        /// notify flags start false.
        /// </summary>
        public DownloadFrequency Frequency { get; set; } = new DownloadFrequency();
    }
}
