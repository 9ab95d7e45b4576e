using System;

namespace Seltevel.ProjectsSync.Model
{
    /// <summary>
    /// A project with a download schedule.
    /// </summary>
    public class SelteVelProjects
    {
        public string ProjectID { get; set; }

        public string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the folder of the project's local store.
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// Sent as the modified-after time of the job manifest. It is converted to UTC there, so an
        /// Unspecified value is taken as local time.
        /// </summary>
        public DateTime LastSyncTimeStamp { get; set; }

        public DateTime NextSyncTimeStamp { get; set; }

        public DownloadSchedule Schedule { get; set; } = new DownloadSchedule();
    }
}
