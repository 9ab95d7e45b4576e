/*
 * Downloads a scheduled project's files into the folder its schedule names, in two separate
 * passes. DoDownloadAllFilesFromManifest reads the job service's manifest of job files changed
 * since the last download, page by page, and writes each file under the download folder.
 * DoDownloadCommonFiles pulls the project from Connect into its local store and copies out the
 * system files that came through current. Both return true when anything was left undone,
 * including when isOffline is set or an exception was logged. DoDownloadCommonFiles points the
 * shared schedule application state at the project while it runs, so two such calls on one
 * instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Fusion;
using Seltevel.Common;
using Seltevel.Common.JobService;
using Seltevel.Common.JobService.Response;
using Seltevel.ProjectsSync.ConnectAPI;
using Seltevel.ProjectsSync.Model;
using Seltevel.ProjectsSync.ScheduleUtils;

namespace Seltevel.ProjectsSync
{
    /// <summary>
    /// Downloads a scheduled project into its download folder: the job files the job service lists in the project's manifest,
    /// and the project's system files from Connect.
    /// </summary>
    public class JobDownloader
    {
        /// <summary>
        /// When set, both downloads return true at once, without touching the network or the disk.
        /// </summary>
        public bool isOffline;

        private readonly ILogger log;
        private readonly IJobServiceClient jobServiceClient;
        private readonly IScheduleFileSynchronizer fileSynchronizer;
        private readonly IScheduleApplicationState applicationState;
        private readonly ISchedulerJsonSerializerUtility jsonSerializer;

        public JobDownloader(ILogger logger, IJobServiceClient jobServiceClient, IScheduleFileSynchronizer fileSynchronizer, IScheduleApplicationState applicationState, ISchedulerJsonSerializerUtility jsonSerializer)
        {
            this.log = logger;
            this.jobServiceClient = jobServiceClient;
            this.fileSynchronizer = fileSynchronizer;
            this.applicationState = applicationState;
            this.jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Downloads the job files changed since the last download into the project's download folder, each in its job folder.
        /// </summary>
        /// <returns>true when some of it could not be downloaded.</returns>
        public async Task<bool> DoDownloadAllFilesFromManifest(SelteVelProjects project, DateTime lastSync)
        {
            if (isOffline)
            {
                return true;
            }

            try
            {
                var partiallyDone = false;
                // The whole manifest is read before any file is written. A failure on any page
                // throws, and the catch below reports the run as partial.
                foreach (var item in await GetManifest(project, lastSync).ConfigureAwait(false))
                {
                    // Leading slashes are trimmed so that Path.Combine treats the job folder as
                    // relative. A null folder puts the file straight into the download folder. For
                    // example, download path C:\D and folder \Jobs\A give C:\D\Jobs\A.
                    var folder = Path.GetFullPath(Path.Combine(project.Schedule.ProjectDownloadPath, (item.FolderLocation ?? string.Empty).TrimStart('\\', '/')));
                    var target = Path.GetFullPath(Path.Combine(folder, item.FileName));
                    // Both paths are fully resolved, so '..' segments count. The target must start
                    // with the download folder plus a separator, compared without case. A name
                    // that escapes the folder is therefore skipped and marks the run partial. The
                    // separator also keeps C:\D2\f from passing as inside C:\D.
                    if (!target.StartsWith(Path.GetFullPath(project.Schedule.ProjectDownloadPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        log.Error($"Skipping job file with invalid name: {item.FileName}");
                        partiallyDone = true;
                        continue;
                    }

                    Directory.CreateDirectory(folder);
                    // DownloadFileAsync reports false on failure. One failed file marks the run
                    // partial, but the loop carries on with the remaining files.
                    partiallyDone |= !await jobServiceClient.DownloadFileAsync(target, item.DownloadUrl).ConfigureAwait(false);
                }
                return partiallyDone;
            }
            catch (Exception exception)
            {
                log.Error($"Failed to download the jobs of project {project.ProjectName}", exception);
                return true;
            }
        }

        /// <summary>
        /// Downloads the project's system files (feature libraries, coordinate system files, map services) from Connect,
        /// into their own folder when the schedule names one.
        /// </summary>
        /// <returns>true when some of it could not be downloaded.</returns>
        public async Task<bool> DoDownloadCommonFiles(SelteVelProjects project)
        {
            if (isOffline)
            {
                return true;
            }

            try
            {
                // PullAsync and PullContentAsync work on the project the state names, so the path
                // is set first and cleared in the finally block.
                applicationState.CurrentProjectPath = project.ProjectPath;
                // Refreshes the local store's files and folders from Connect, passing no host and
                // no cancellation.
                await fileSynchronizer.PullAsync(null, CancellationToken.None).ConfigureAwait(false);

                // A null or empty separate folder sends the system files to the download folder
                // itself.
                var targetFolder = string.IsNullOrEmpty(project.Schedule.DownloadSystemFilesToSeparateFolder)
                    ? project.Schedule.ProjectDownloadPath
                    : project.Schedule.DownloadSystemFilesToSeparateFolder;
                Directory.CreateDirectory(targetFolder);

                List<long> systemFiles;
                using (var storage = new Storage(project.ProjectPath))
                {
                    // Only files that are not folders, not deleted, and whose extension Config
                    // counts as a system file are taken. Their ids are collected and this storage
                    // is disposed before any content is pulled.
                    systemFiles = storage.Files
                        .Where(f => !f.IsFolder && !f.IsDeleted && f.GetStatus() != LocalFileStatus.Deleted && Config.IsSystemFile(Path.GetExtension(f.Name)))
                        .Select(f => f.Id)
                        .ToList();
                }

                var partiallyDone = false;
                foreach (var id in systemFiles)
                {
                    using (var progress = new Progress())
                    {
                        // Content is pulled one file at a time, each with its own Progress that is
                        // disposed afterwards.
                        await fileSynchronizer.PullContentAsync(null, id, progress).ConfigureAwait(false);
                    }

                    // A new Storage is opened after each pull, so the file's status is read after
                    // the pull.
                    using (var storage = new Storage(project.ProjectPath))
                    {
                        var file = storage.Files.Get(id);
                        // Only a file whose content is current is copied, overwriting any
                        // same-named file in the target. Any other status is logged and marks the
                        // run partial.
                        if (file.GetStatus() == LocalFileStatus.Current)
                        {
                            File.Copy(file.GetContentPath(), Path.Combine(targetFolder, file.Name), true);
                        }
                        else
                        {
                            log.Warn($"System file {file.Name} of project {project.ProjectName} could not be downloaded");
                            partiallyDone = true;
                        }
                    }
                }
                return partiallyDone;
            }
            catch (Exception exception)
            {
                log.Error($"Failed to download the system files of project {project.ProjectName}", exception);
                return true;
            }
            finally
            {
                // Runs on every exit from the try block, so the state names no project once this
                // download ends.
                applicationState.CurrentProjectPath = null;
            }
        }

        /// <summary>
        /// Reads the job service's manifest of the project's job files changed since the time, page by page.
        /// </summary>
        private async Task<List<JobDetailsAsManifest>> GetManifest(SelteVelProjects project, DateTime lastSync)
        {
            string location;
            using (var storage = new Storage(project.ProjectPath))
            {
                // The project's location, read from its local store, is passed with the project id
                // to GetProjectTrnId to build the identifier used in the manifest URL.
                location = storage.Project.Get().Location;
            }

            var projectTrn = jobServiceClient.GetProjectTrnId(project.ProjectID, location);
            var items = new List<JobDetailsAsManifest>();
            // One client serves every page, sending a JSON Accept header and the state's
            // TIDAuthToken as the bearer token.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                // Pages are requested from index 0 upward until one of the stop conditions below
                // returns.
                for (var pageIndex = 0; ; pageIndex++)
                {
                    // lastSync is sent in UTC round-trip format, escaped for the query string.
                    var uri = new Uri($"{Config.JobServiceAPI}/projects/{projectTrn}/jobs/manifest?modifiedAfter={Uri.EscapeDataString(lastSync.ToUniversalTime().ToString("o"))}&pageIndex={pageIndex}");
                    var response = await client.GetAsync(uri).ConfigureAwait(false);
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The body is read before the status check, so a failed request throws with
                    // the server's message for the caller's catch to log.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException($"The job manifest could not be read: {response.StatusCode} {content}");
                    }

                    var page = jsonSerializer.DeserializeObject<JobListManifestResponse>(content);
                    // A null page or a null item list counts as an empty page.
                    var pageItems = page?.Items?.ToList() ?? new List<JobDetailsAsManifest>();
                    items.AddRange(pageItems);
                    // Stops on an empty page, or once the number of items gathered reaches the
                    // reported total. For example, a total of 120 in pages of 50 stops after the
                    // third page (50+50+20). The empty check comes first, so a null page never
                    // reaches page.TotalItems.
                    if (!pageItems.Any() || items.Count >= page.TotalItems)
                    {
                        return items;
                    }
                }
            }
        }
    }
}
