/*
 * Keeps the user's configuration as indented JSON in the application data folder. It is loaded on
 * first use and cached in userConfiguration. Each mutator changes the cached object under a lock,
 * then writes the whole configuration back to disk. A missing file or one holding null gives an
 * empty configuration, and unreadable JSON is logged and replaced with an empty one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Seltevel.Common;
using Seltevel.ProjectsSync.Interface;
using Seltevel.ProjectsSync.Model;

namespace Seltevel.ProjectsSync
{
    /// <summary>
    /// Keeps the user's configuration in UserConfiguration.json under the program's data folder.
    /// </summary>
    public class UserConfigHandler : IUserConfigHandler
    {
        private const string FileName = "UserConfiguration.json";
        private readonly IApplicationState applicationState;
        private readonly ILogger log;
        /// <summary>
        /// Guards loading, changing and writing the cached configuration. The lock is re-entrant,
        /// so Configuration() may load while it is already held.
        /// </summary>
        private readonly object sync = new object();

        public UserConfigHandler(IApplicationState applicationState, ILogger logger)
        {
            this.applicationState = applicationState;
            this.log = logger;
        }

        public UserConfiguration userConfiguration { get; private set; }

        public string UserAcceptedEulaVersion
        {
            // Reads only the cache, so this gives null until something has loaded the
            // configuration.
            get { return userConfiguration?.UserAcceptedEulaVersion; }
            set
            {
                Configuration().UserAcceptedEulaVersion = value;
                SaveProjectDownloadSettings();
            }
        }

        public DownloadSchedule this[string projectId]
        {
            set
            {
                lock (sync)
                {
                    var project = Project(projectId);
                    if (project == null)
                    {
                        // A project with no entry yet is added with LastSyncTimeStamp at
                        // DateTime.MinValue, the earliest possible time.
                        project = new SelteVelProjects { ProjectID = projectId, LastSyncTimeStamp = DateTime.MinValue };
                        Configuration().Projects.Add(project);
                    }
                    project.Schedule = value;
                }
                // Saving happens after the lock is released; SaveProjectDownloadSettings takes the
                // lock again itself.
                SaveProjectDownloadSettings();
            }
        }

        /// <summary>
        /// Drops the schedules of the projects whose local store is gone.
        /// </summary>
        public void Initialize()
        {
            lock (sync)
            {
                // Entries without a path are kept; only those whose path is set but no longer
                // exists are dropped.
                Configuration().Projects.RemoveAll(p => !string.IsNullOrEmpty(p.ProjectPath) && !Directory.Exists(p.ProjectPath));
            }
            SaveProjectDownloadSettings();
        }

        public void LoadProjectDownloadSettings()
        {
            lock (sync)
            {
                try
                {
                    // A file holding only JSON null deserializes to null, which also yields an
                    // empty configuration.
                    userConfiguration = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<UserConfiguration>(File.ReadAllText(FilePath)) ?? new UserConfiguration()
                        : new UserConfiguration();
                }
                catch (JsonException exception)
                {
                    // Only JSON errors are caught here; an I/O error while reading the file
                    // reaches the caller.
                    log.Error("The user configuration could not be read; it starts anew", exception);
                    userConfiguration = new UserConfiguration();
                }
            }
        }

        public void SaveProjectDownloadSettings()
        {
            lock (sync)
            {
                // Creates the data folder on the first save. The file is rewritten in full each
                // time.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Configuration(), Formatting.Indented));
            }
        }

        public void SetProjectProperties(string projectId, string projectName, string projectPath)
        {
            lock (sync)
            {
                var project = Project(projectId);
                if (project == null)
                {
                    // An unknown project id is ignored, and nothing is saved.
                    return;
                }

                project.ProjectName = projectName;
                project.ProjectPath = projectPath;
            }
            SaveProjectDownloadSettings();
        }

        public void RemoveProject(string projectId)
        {
            lock (sync)
            {
                // Removes every entry with that id, duplicates included, and saves even when none
                // matched.
                Configuration().Projects.RemoveAll(p => p.ProjectID == projectId);
            }
            SaveProjectDownloadSettings();
        }

        /// <summary>
        /// Reads a time interval written as "d.hh:mm"; a day when it cannot be read.
        /// </summary>
        public TimeSpan GetTotalMinutes(string timeInterval)
        {
            // Parsed with the invariant culture. A zero, negative or unreadable interval falls
            // back to one day. For example, "02:00" gives two hours, while "0:00" or "abc" gives
            // 1.00:00.
            return TimeSpan.TryParse(timeInterval, CultureInfo.InvariantCulture, out var interval) && interval > TimeSpan.Zero ? interval : TimeSpan.FromDays(1);
        }

        private string FilePath => Path.Combine(applicationState.AppDataFolder, FileName);

        private UserConfiguration Configuration()
        {
            // Loads from disk only on first use. Later calls reuse the cache, so outside edits to
            // the file are not seen until LoadProjectDownloadSettings runs again.
            if (userConfiguration == null)
            {
                LoadProjectDownloadSettings();
            }
            return userConfiguration;
        }

        private SelteVelProjects Project(string projectId)
        {
            // Matches ProjectID exactly and takes the first entry when several share an id.
            // Returns null when none match.
            return Configuration().Projects.FirstOrDefault(p => p.ProjectID == projectId);
        }
    }
}
