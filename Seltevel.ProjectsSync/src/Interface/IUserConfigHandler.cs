using System;
using Seltevel.ProjectsSync.Model;

namespace Seltevel.ProjectsSync.Interface
{
    /// <summary>
    /// Keeps the user's configuration file: the EULA accepted and the projects' download schedules.
    /// </summary>
    public interface IUserConfigHandler
    {
        /// <summary>
        /// Holds the configuration the handler works on.
        /// </summary>
        UserConfiguration userConfiguration { get; }

        string UserAcceptedEulaVersion { get; set; }

        /// <summary>
        /// Sets the download schedule of a project, and saves it.
        /// </summary>
        DownloadSchedule this[string projectId] { set; }

        void LoadProjectDownloadSettings();

        void SaveProjectDownloadSettings();

        void SetProjectProperties(string projectId, string projectName, string projectPath);

        void RemoveProject(string projectId);

        /// <summary>
        /// Takes a TimeInterval string such as "02:00" (two hours) or "1.00:00" (one day).
        /// </summary>
        TimeSpan GetTotalMinutes(string timeInterval);
    }
}
