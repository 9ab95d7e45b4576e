using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Seltevel.Common;
using Seltevel.Common.JobService;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.ProjectsSync;
using Seltevel.ProjectsSync.ConnectAPI;
using Seltevel.ProjectsSync.Model;
using Seltevel.ProjectsSync.ScheduleUtils;
using Xunit;

namespace Seltevel.Tests
{
    public class AutoDownloadTests
    {
        [Fact]
        public async Task ADueProjectIsDownloadedAndMovesOnWhileOthersAreLeftOrReported()
        {
            // The variable is declared first so the handler can read service.BaseUrl; the handler
            // only runs on a request, which comes after the assignment.
            LocalService service = null;
            // A manifest request gets one job in folder "Bridges"; any other request, such as the
            // job file itself, gets "<JOBFile />".
            using (service = new LocalService(r => r.Path.EndsWith("/jobs/manifest")
                ? (200, "{\"pageIndex\":0,\"totalItems\":1,\"items\":[{\"jobName\":\"Piers\",\"fileName\":\"Piers.jxl\",\"folderLocation\":\"Bridges\",\"downloadUrl\":\"" + service.BaseUrl + "/files/Piers.jxl\"}]}")
                : (200, "<JOBFile />")))
            using (var program = new ProgramServices())
            using (var downloads = new TestFolder())
            {
                var state = program.State;
                // The project gets a Configuration file before it is pushed, so the service copy
                // carries a system file. The asserts expect that file at the download root,
                // because system files go to the same folder here.
                var path = program.Connect.CreateLocalProject(state, "Bridge");
                string projectId;
                using (var storage = new Storage(path))
                {
                    projectId = storage.Project.Get().Identifier;
                    var source = Path.Combine(state.AppDataFolder, "codes.fxl");
                    File.WriteAllText(source, "<FXL/>");
                    await storage.Files.RootFolder.AddFolder("Configuration").AddFileAsync(source, "codes.fxl");
                }
                await new ProjectSynchronizer(new TraceLogger(), state, program.Connect.Client).PushProjectAsync(program.Host, path, CancellationToken.None);

                var config = new UserConfigHandler(state, new TraceLogger());
                // Three schedules. "Bridge" is due and has never synced. "later" has a long
                // interval and a last sync of now, so it is not due. "locked" points at a folder
                // that does not exist.
                Schedule(config, projectId, "Bridge", path, downloads.Path, "00:10");
                Schedule(config, "later", "Later", path, downloads.Path, "1.00:00").LastSyncTimeStamp = DateTime.Now;
                Schedule(config, "locked", "Locked", path, Path.Combine(downloads.Path, "missing"), "00:10");
                // Saved so that the reread below starts from these three entries.
                config.SaveProjectDownloadSettings();

                var scheduleState = new ScheduleApplicationState(state);
                var jobDownloader = new JobDownloader(new TraceLogger(), program.Resolve<IJobServiceClient>(),
                    new ScheduleFileSynchronizer(scheduleState, new TraceLogger(), program.Connect.Client), scheduleState, new SchedulerJsonSerializerUtility());
                var notes = new List<string>();
                var downloader = new AutoDownloader(new TraceLogger(), jobDownloader, config) { AutoDownloadCompleteNotify = notes.Add };
                // Taken before the run, so the due project's new timestamp must be at or after it.
                var before = DateTime.Now;

                await downloader.Trigger_AutoDownload();

                // The job lands under its manifest folderLocation, below the schedule's download
                // path.
                Assert.Equal("<JOBFile />", File.ReadAllText(Path.Combine(downloads.Path, "Bridges", "Piers.jxl")));
                Assert.Equal("<FXL/>", File.ReadAllText(Path.Combine(downloads.Path, "codes.fxl")));
                Assert.Contains(notes, n => n.Contains("Bridge") && n.Contains("Downloaded"));
                // A download folder that does not exist is reported as an access error. The rest
                // of the run still goes on.
                Assert.Contains(notes, n => n.Contains("Locked") && n.Contains("Folder access denied"));
                // A schedule that is not due is neither downloaded nor reported.
                Assert.DoesNotContain(notes, n => n.Contains("Later"));
                var reread = new UserConfigHandler(state, new TraceLogger());
                reread.LoadProjectDownloadSettings();
                // The one-second slack keeps the check passing if the saved time loses sub-second
                // precision.
                Assert.True(reread.userConfiguration.Projects.Single(p => p.ProjectID == projectId).LastSyncTimeStamp >= before.AddSeconds(-1));
                // The run neither drops nor adds schedule entries.
                Assert.Equal(3, reread.userConfiguration.Projects.Count);
            }
        }

        [Fact]
        public async Task AJobFileOutsideTheDownloadFolderIsNotWritten()
        {
            using (var downloads = new TestFolder())
            {
                // Going up one level and into "<name>2" reaches a folder beside the download
                // folder, outside it.
                var sibling = "../" + Path.GetFileName(downloads.Path) + "2";
                LocalService service = null;
                using (service = new LocalService(r => r.Path.EndsWith("/jobs/manifest")
                    ? (200, "{\"pageIndex\":0,\"totalItems\":1,\"items\":[{\"jobName\":\"Piers\",\"fileName\":\"Piers.jxl\",\"folderLocation\":\"" + sibling + "\",\"downloadUrl\":\"" + service.BaseUrl + "/files/Piers.jxl\"}]}")
                    : (200, "<JOBFile />")))
                using (var program = new ProgramServices())
                {
                    var config = new UserConfigHandler(program.State, new TraceLogger());
                    // This test calls the job downloader directly, so no project is created or
                    // pushed.
                    var project = Schedule(config, "bridge", "Bridge", program.State.AppDataFolder, downloads.Path, "00:10");
                    var scheduleState = new ScheduleApplicationState(program.State);
                    var jobDownloader = new JobDownloader(new TraceLogger(), program.Resolve<IJobServiceClient>(),
                        new ScheduleFileSynchronizer(scheduleState, new TraceLogger(), program.Connect.Client), scheduleState, new SchedulerJsonSerializerUtility());

                    // The run still reports success: the job that escapes the folder is left out
                    // rather than failing the download.
                    Assert.True(await jobDownloader.DoDownloadAllFilesFromManifest(project, DateTime.MinValue));
                    // This is the folder the sibling path resolves to.
                    Assert.False(File.Exists(Path.Combine(downloads.Path + "2", "Piers.jxl")));
                }
            }
        }

        /// <summary>
        /// Adds a periodic schedule that notifies on completion and on error, so every outcome
        /// reaches the notes list. It returns the stored entry so callers can change it; Single
        /// throws if the id is present twice or not at all.
        /// </summary>
        private static SelteVelProjects Schedule(UserConfigHandler config, string id, string name, string projectPath, string downloadPath, string interval)
        {
            config[id] = new DownloadSchedule
            {
                ProjectDownloadPath = downloadPath,
                DownloadSystemFilesToSeparateFolder = downloadPath,
                DownloadJobsAndFiles = true,
                DownloadSystemFiles = true,
                NotifyOnCompletion = true,
                NotifyOnError = true,
                Frequency = new DownloadFrequency { Type = SyncFrequency.Periodic, TimeInterval = interval },
            };
            config.SetProjectProperties(id, name, projectPath);
            return config.userConfiguration.Projects.Single(p => p.ProjectID == id);
        }
    }
}
