/*
 * Edits the open project's download schedule on the project setup download page. The constructor
 * reads the project's identifier from its local storage and takes the matching project's schedule
 * from the user configuration, or a new one that downloads jobs, files and system files and
 * notifies on completion and on error. The browse commands write picked folders into that
 * schedule, and ValidateSetup checks it.
 */
using System;
using System.Linq;
using Fusion;
using Seltevel.Common;
using Seltevel.ProjectsSync.Interface;
using Seltevel.ProjectsSync.Model;
using Brimeto.Connect.Data;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// The project setup Download page: the project's download schedule, which the project setup saves when the user leaves the page.
    /// </summary>
    public class ProjectSetupDownloadViewModel : ViewModel, IProjectSetupValidate
    {
        private readonly IApplicationState applicationState;
        private readonly IUserConfigHandler userConfigHandler;

        public ProjectSetupDownloadViewModel(IApplicationState applicationState, IUserConfigHandler userConfigHandler)
        {
            this.applicationState = applicationState;
            this.userConfigHandler = userConfigHandler;
            // Storage is opened only to read the project identifier and is disposed once the
            // schedule is found.
            using (var storage = new Storage(applicationState.CurrentProjectPath))
            {
                var projectId = storage.Project.Get()?.Identifier;
                Schedule = userConfigHandler.userConfiguration?.Projects.FirstOrDefault(p => p.ProjectID == projectId)?.Schedule
                    ?? new DownloadSchedule { DownloadJobsAndFiles = true, DownloadSystemFiles = true, NotifyOnCompletion = true, NotifyOnError = true };
            }
        }

        public DownloadSchedule Schedule { get; }

        public SyncFrequency[] Frequencies { get; } = { SyncFrequency.Manual, SyncFrequency.Periodic, SyncFrequency.Daily };

        [CommandHandler]
        public void BrowseDownloadPath(object parameter)
        {
            var folder = Host.UI.ShowFolderPickerDialog("Download folder", Schedule.ProjectDownloadPath);
            // An empty result, as when the picker is cancelled, leaves the current folder.
            if (!string.IsNullOrEmpty(folder))
            {
                Schedule.ProjectDownloadPath = folder;
                // The Schedule object itself stays the same, so its name is raised to make
                // bindings read the changed folder again.
                RaisePropertyChanged(nameof(Schedule));
            }
        }

        [CommandHandler]
        public void BrowseSystemFilesPath(object parameter)
        {
            var folder = Host.UI.ShowFolderPickerDialog("System files folder", Schedule.DownloadSystemFilesToSeparateFolder);
            if (!string.IsNullOrEmpty(folder))
            {
                Schedule.DownloadSystemFilesToSeparateFolder = folder;
                RaisePropertyChanged(nameof(Schedule));
            }
        }

        /// <summary>
        /// A manual schedule needs nothing; a scheduled download needs a writable download folder, a writable system files folder
        /// (the download folder when none of its own is chosen) and a time between downloads.
        /// </summary>
        public bool ValidateSetup()
        {
            if (Schedule.Frequency.Type == SyncFrequency.Manual)
            {
                return true;
            }

            // This default is written into the schedule even when a later check fails.
            if (string.IsNullOrEmpty(Schedule.DownloadSystemFilesToSeparateFolder))
            {
                Schedule.DownloadSystemFilesToSeparateFolder = Schedule.ProjectDownloadPath;
            }

            // Checks stop at the first failure; the interval must parse as a TimeSpan above zero,
            // so "01:30:00" passes while "00:00:00" or text that won't parse fails.
            return Validator.CheckFolderWritePermission(Schedule.ProjectDownloadPath)
                && Validator.CheckFolderWritePermission(Schedule.DownloadSystemFilesToSeparateFolder)
                && TimeSpan.TryParse(Schedule.Frequency.TimeInterval, out var interval) && interval > TimeSpan.Zero;
        }
    }
}
