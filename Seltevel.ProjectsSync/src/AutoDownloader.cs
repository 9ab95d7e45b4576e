using Seltevel.Common;
using Seltevel.ProjectsSync.Interface;
using Seltevel.ProjectsSync.Model;
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Seltevel.ProjectsSync
{
    public class AutoDownloader : IAutoDownloader
    {
        public Action<string> AutoDownloadCompleteNotify { get; set; }

        public bool isOffline = false;
        public bool IsOffline
        {
            get { return isOffline; }
            set
            {
                isOffline = value;
                if (jobDownloader != null)
                {
                    jobDownloader.isOffline = value;
                }
            }
        }

        /// <summary>
        /// Projects selected for auto download. 
        /// </summary>
        private List<SelteVelProjects> downloadList = new List<SelteVelProjects>();

        /// <summary>
        /// All enabled projects and it is stored in queue
        /// Latest projects move to bottom of queue and oldest project comes on top of the queue
        /// </summary>
        private List<SelteVelProjects> projectQueue = new List<SelteVelProjects>();


        private readonly IUserConfigHandler userConfig;
        private readonly ILogger log;
        private readonly JobDownloader jobDownloader;

        public Timer scheduleTimer = new Timer();

        public void Initialize()
        {
            projectQueue = userConfig.userConfiguration.Projects.OrderBy(x => x.NextSyncTimeStamp).ToList();
            // The first pass runs one minute after start, not immediately.
            this.TimerHandler();
        }

        public delegate Task AutoDownloadDelegate();
        public AutoDownloader() { }
        public AutoDownloader(ILogger logger, JobDownloader jobDownloader, IUserConfigHandler userConfig)
        {
            log = logger;
            this.jobDownloader = jobDownloader;
            this.userConfig = userConfig;

            //Set the Timer Settings
            scheduleTimer.Interval = 60000;
            // Removing first keeps at most one subscription of this handler.
            scheduleTimer.Elapsed -= ScheduleTimer_Elapsed;
            scheduleTimer.Elapsed += ScheduleTimer_Elapsed;
        }
        /// <summary>
        /// trigger 1 minute timer
        /// </summary>
        /// <param name="isStop"></param>
        public void TimerHandler(bool isStop = false)
        {
            if (isStop)
            {
                scheduleTimer.Stop();
            }
            else
            {
                scheduleTimer.Start();
            }
        }

        /// <summary>
        /// Subscribed 1 min interval trigger to load download list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScheduleTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Trigger_AutoDownload();
        }

        /// <summary>
        /// The timer keeps firing every minute; while a pass runs longer than that, later ticks
        /// return here without starting a second pass.
        /// </summary>
        private bool isDownloading = false;

        /// <summary>
        /// Entry point for auto downloading of projects
        /// Auto downloader invoke services that's running in background (Computation only without UI  operation )
        /// 
        /// </summary>
        [PublishedMethod(InvokeIn.BackgroundThread)]
        public async Task Trigger_AutoDownload()
        {
            //return when downloading is in progress
            //return when network connectivity is loss or offline mode
            if (isDownloading || IsOffline)
            {
                return;
            }

            try 
            {
                // Set inside the try so the finally clears it on every exit, including the early
                // return for going offline.
                isDownloading = true;

                userConfig.LoadProjectDownloadSettings();//load latest

                // Rebuilt from the reloaded config on each pass, so projects synced longest ago
                // are downloaded first and earlier UpdateProjectQueue changes are replaced.
                projectQueue = userConfig.userConfiguration.Projects.OrderBy(x => x.LastSyncTimeStamp).ToList();

                LoadDownloadableProjects();

                bool isPartiallyDone = false;
                foreach (var project in downloadList)
                {
                    // Captured before any download, so the recorded last sync is when this pass
                    // started, not when it finished.
                    var startSyncTime = DateTime.Now.ToLocalTime();
                    // Reset per project so one project's partial result does not mark the next
                    // one.
                    isPartiallyDone = false;

                    //check internet connectivity before initiating download
                    if (IsOffline)
                    {
                        log.Info($"Network connectivity is loss, Terminating current auto download");
                        // Remaining projects are left due and are picked up on a later tick once
                        // back online.
                        return;
                    }
                    else if (!Validator.CheckFolderWritePermission(project.Schedule.ProjectDownloadPath) || !Validator.CheckFolderWritePermission(project.Schedule.DownloadSystemFilesToSeparateFolder))
                    {
                        log.Info($"Project : {project.ProjectName} , Download folder does not have permission to access");
                        // Passing true routes the message to the error branch so the cause is
                        // shown.
                        WindowsNotification(project, NotifyType.Complete, true, "Folder access denied");
                        continue;
                    }

                    WindowsNotification(project, NotifyType.Started);

                    if (project.Schedule.DownloadJobsAndFiles)
                    {
                        isPartiallyDone = await this.jobDownloader.DoDownloadAllFilesFromManifest(project,project.LastSyncTimeStamp );
                    }
                    if (project.Schedule.DownloadSystemFiles)
                    {
                        // DoDownloadCommonFiles is called before the || so it always runs; with
                        // isPartiallyDone on the left, a partial manifest download would
                        // short-circuit and skip the system files.
                        isPartiallyDone = await this.jobDownloader.DoDownloadCommonFiles(project) || isPartiallyDone;
                    }

                    WindowsNotification(project, NotifyType.Complete, isPartiallyDone);

                    //Update Next sync time for current project for consecutive trigger , If process has really completed
                    if (!isPartiallyDone)
                    {
                        project.NextSyncTimeStamp = DateTime.Now.ToLocalTime();
                        project.LastSyncTimeStamp = startSyncTime;
                    }

                    // Saved after every project so finished projects keep their timestamps even if
                    // a later one throws or the pass stops for going offline.
                    userConfig.SaveProjectDownloadSettings();//save latest to config file
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Unexpected error on auto downloader", ex);
            }
            finally
            {
                isDownloading = false;
            }
        }

        /// <summary>
        /// Show Windows Notifications for current project upon No update available / update downloaded / Error occurred
        /// </summary>
        /// <param name="project"></param>
        /// <param name="notifyType"></param>
        /// <param name="partiallyDone"></param>
        /// <param name="errorCause"></param>
        private void WindowsNotification(SelteVelProjects project, NotifyType notifyType, bool partiallyDone = false,string errorCause = null)
        {
            // Failures in the callback or logging are swallowed so notifying never aborts the
            // download loop.
            try
            {
                // Without a callback the status lines below are not logged either.
                if (AutoDownloadCompleteNotify == null)
                {
                    log.Info($"Not assigned on auto downloader notify");
                    return;
                }
                // Checked first, so a Started call never reaches the error or completion branches.
                if (project.Schedule.NotifyOnCompletion && notifyType == NotifyType.Started)
                {
                    AutoDownloadCompleteNotify($"Project : {project.ProjectName}" +
                        $"\nStatus : Started");
                }
                else if (partiallyDone && project.Schedule.NotifyOnError)
                {
                    AutoDownloadCompleteNotify($"Project : {project.ProjectName}" +
                        $"\nStatus : Error occurred" +
                        $"{(errorCause != null ? $"\nCause : {errorCause}" : errorCause)}");
                }
                else if (!partiallyDone && project.Schedule.NotifyOnCompletion)
                {
                    AutoDownloadCompleteNotify($"Project : {project.ProjectName}" +
                        $"\nStatus : Downloaded");
                }

                if (notifyType == NotifyType.Started)
                {
                    log.Info($"Project Downloading : {project.ProjectName}, Next sync time : {project.NextSyncTimeStamp}");
                }
                else if (partiallyDone)
                {
                    log.Info($"Project : {project.ProjectName}, Terminated due to error");
                }
                else if (!partiallyDone)
                {
                    log.Info($"Project Downloaded : {project.ProjectName}");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cross check the list by considering the last sync time and frequency
        /// </summary>
        private void LoadDownloadableProjects()
        {
            // Cleared first so projects no longer due are not downloaded again.
            downloadList.Clear();

            foreach (var project in projectQueue)
            {
                if (ValidateSyncTime(project))
                {
                    downloadList.Add(project);
                }
            }
        }

        /// <summary>
        /// Manual sync type is never downloaded automatically.
        /// When sync type is periodic or daily,
        /// if System time is greater than or equal to (Last sync time + time frequency) , add it to download list  
        /// </summary>
        private bool ValidateSyncTime(SelteVelProjects project)
        {
            if (project.Schedule.Frequency.Type == SyncFrequency.Manual)
            {
                return false;//manual
            }
            else if (project.Schedule.Frequency.Type == SyncFrequency.Periodic || project.Schedule.Frequency.Type == SyncFrequency.Daily)
            {
                // Example: last sync 09:00 with an interval of 90 minutes makes the project due
                // from 10:30 onward.
                if (DateTime.Now >= project.LastSyncTimeStamp.AddMinutes(userConfig.GetTotalMinutes(project.Schedule.Frequency.TimeInterval).TotalMinutes))
                {
                    return true;
                }
                return false;
            }
            // Frequency types other than Manual, Periodic and Daily are due on every tick.
            return true;
        }

        /// <summary>
        /// For newly enabled project or disabled project meets requirement , we must add or remove that project from queue accordingly
        /// </summary>
        /// <param name="project"></param>
        /// <param name="isDeleted"></param>
        public void UpdateProjectQueue(SelteVelProjects project, bool isDeleted = false)
        {
            if (project == null) return;

            if (isDeleted)
            {
                projectQueue.Remove(project);
            }
            else if (!(projectQueue.FirstOrDefault(item => item == project) != null))
            {
                projectQueue.Add(project);
            }
        }
    }
}
