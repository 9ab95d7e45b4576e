/*
 * Tests the project setup pages. The download page's schedule is validated, saved to the user
 * configuration and read back through a new UserConfigHandler. The details page's name and
 * description are checked in the project's local Storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Seltevel.Common;
using Seltevel.ProjectSetup;
using Seltevel.ProjectsSync;
using Seltevel.ProjectsSync.Model;
using Xunit;

namespace Seltevel.Tests
{
    public class ProjectSetupTests
    {
        [Fact]
        public void TheDownloadPagesScheduleIsSavedForTheAutoDownloaderAndAMissingFolderIsRefused()
        {
            using (var program = new ProgramServices())
            using (var downloads = new TestFolder())
            {
                var state = program.State;
                state.CurrentProjectPath = program.Connect.CreateLocalProject(state, "Bridge");
                var config = new UserConfigHandler(state, new TraceLogger());
                // Built by hand rather than resolved, with a null second argument for the
                // AutoDownloader.
                var setup = new ProjectSetupViewModel(new TraceLogger(), state, config, new AutoDownloader(new TraceLogger(), null, config));
                var page = new ProjectSetupDownloadViewModel(state, config);
                setup.SetDownloadSetup(page);
                setup.DownloadSelected = true;
                page.Schedule.Frequency.Type = SyncFrequency.Periodic;
                // "00:30" is the interval text; read back, it gives 30 minutes.
                page.Schedule.Frequency.TimeInterval = "00:30";

                page.Schedule.ProjectDownloadPath = Path.Combine(downloads.Path, "missing");
                // A download folder that does not exist fails validation.
                Assert.False(setup.ValidateAndSaveDownloadSettings());

                page.Schedule.ProjectDownloadPath = downloads.Path;
                // Left unset, it is saved as the download path, as the later assert checks.
                page.Schedule.DownloadSystemFilesToSeparateFolder = null;
                Assert.True(setup.ValidateAndSaveDownloadSettings());

                // A second handler reads the saved file, so the asserts check what was written
                // rather than what is in memory.
                var reread = new UserConfigHandler(state, new TraceLogger());
                reread.LoadProjectDownloadSettings();
                var project = reread.userConfiguration.Projects.Single();
                Assert.Equal("Bridge", project.ProjectName);
                Assert.Equal(SyncFrequency.Periodic, project.Schedule.Frequency.Type);
                Assert.Equal(downloads.Path, project.Schedule.DownloadSystemFilesToSeparateFolder);
                Assert.Equal(TimeSpan.FromMinutes(30), reread.GetTotalMinutes(project.Schedule.Frequency.TimeInterval));
            }
        }

        [Fact]
        public async Task TheDetailsPageSavesTheProjectsNameAndDescription()
        {
            using (var program = new ProgramServices())
            {
                program.State.CurrentProjectPath = program.Connect.CreateLocalProject(program.State, "Bridge");
                var details = program.Resolve<ProjectSetupDetailsViewModel>();
                details.Host = program.Host;

                details.ProjectName = "Harbour Bridge";
                details.ProjectDescription = "Deck survey";

                // The details are saved in the background; this polls up to 50 times at 100 ms,
                // about 5 seconds, until the description appears.
                for (var i = 0; i < 50 && Stored(program).Description != "Deck survey"; i++)
                {
                    await Task.Delay(100);
                }
                Assert.Equal("Harbour Bridge", Stored(program).Name);
                Assert.Equal("Deck survey", Stored(program).Description);
            }
        }

        /// <summary>
        /// Opens the project's Storage for each read, so each call sees what has been written by
        /// then.
        /// </summary>
        private static Brimeto.Connect.Data.Models.Project Stored(ProgramServices program)
        {
            using (var storage = new Storage(program.State.CurrentProjectPath))
            {
                return storage.Project.Get();
            }
        }
    }
}
