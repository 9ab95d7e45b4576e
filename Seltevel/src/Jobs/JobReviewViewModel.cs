using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Fusion;
using Newtonsoft.Json.Linq;
using Seltevel.Common;
using Seltevel.Common.JobService;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.TBC_IPC;

namespace Seltevel.Jobs
{
    /// <summary>
    /// The review page of a job that is no longer new: its settings read-only, downloading its package,
    /// sending its files to TBC, its reports and its rework.
    /// </summary>
    public class JobReviewViewModel : JobBaseViewModel
    {
        /// <summary>
        /// SendToTBC uses these delegate types only as type arguments to Host.Invoke, whose lambdas
        /// receive a value of the type and call it, so these parameter lists fix what SendToTBC can
        /// pass.
        /// </summary>
        private delegate void TBCIPC_AddImport(Guid TBCProjectId, List<string> importPath);
        private delegate bool TBCIPC_SendImports(Guid clientId);
        private delegate void TBCIPC_ClearImports();

        private readonly IJobServiceClient jobServiceClient;
        /// <summary>
        /// Backing field for Progress, whose setter goes through SetValue; it holds the current
        /// operation's Progress and is null once that operation ends.
        /// </summary>
        private Progress progress;

        public JobReviewViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient, ILogger logger, IFileSynchronizer fileSync, ITodoSync todoSync, IJobServiceClient jobServiceClient,
            ICoordinatesApiClient coordinatesAPIClient)
            : base(applicationState, attributesClient, localJobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesAPIClient)
        {
            this.jobServiceClient = jobServiceClient;
        }

        public string ProjectName { get; set; }

        public JobListItem JobItem { get; set; }

        public IList<ClientInfo> IPCClients { get; set; }

        public Todo JobTodo { get; private set; }

        public XDocument JobXML { get; private set; }

        public Progress Progress { get => progress; set => SetValue(ref progress, value); }

        public List<ReportItem> Reports { get; private set; } = new List<ReportItem>();

        /// <summary>
        /// True only when a JobXML was loaded and at least one IPC client exists, though SendToTBC
        /// uses only the first client.
        /// </summary>
        public bool CanSendToTBC => JobXML != null && IPCClients?.Any() == true;

        /// <summary>
        /// False when JobItem is null, because the null-conditional yields null, which does not
        /// equal "RESOLVED"; the status comparison is case-sensitive.
        /// </summary>
        public bool CanRework => JobItem?.Job.Status == "RESOLVED" && UserHasWriteAccess(JobItem);

        /// <summary>
        /// A new object is built on each read, so it reflects the JobXML of that moment; with no
        /// JobXML the element is null.
        /// </summary>
        public JobEnvironmentData JobEnvironmentViewParameter => new JobEnvironmentData
        {
            EnvironmentElement = JobXML?.XPathSelectElement("JOBFile/Environment"),
            IsReadOnly = true
        };

        public JobPointsViewParameter JobPointsViewParameter => new JobPointsViewParameter
        {
            ReductionsElement = JobXML?.XPathSelectElement("JOBFile/Reductions"),
            DisplaySettingsElement = JobXML?.XPathSelectElement("JOBFile/Environment/DisplaySettings"),
            Label = "Job points",
            IsReadOnly = true
        };

        protected override void Initialize()
        {
            base.Initialize();
            // The caller is not blocked while the job opens, and any fault is logged by the
            // continuation instead of being thrown.
            Task.Run(async () =>
            {
                using (Progress = new Progress())
                {
                    Progress.Report("Opening the job...");
                    await OpenJob(true);
                }
                Progress = null;
            }).ContinueWith(t => t.LogErrors(aot, "JobReviewViewModel.Initialize fault"));
        }

        /// <summary>
        /// Pulls the job's todo and reads its JobXML; with <paramref name="showJob"/> the page shows it.
        /// </summary>
        public async Task OpenJob(bool showJob)
        {
            // PullAsync can return null, and the null check on the next line handles that case.
            JobTodo = await todoSync.PullAsync(Host, JobService.JobTodoConverter.GetTodoIdFromJobId(JobItem.Job));
            JobXML = (JobTodo == null ? null : await GetCurrentJobXML(JobTodo)) ?? await GetJxlFromJobService(JobItem.Job.Name, JobItem.Job.JobId);

            // With showJob false, only JobTodo and JobXML are set, with no formatters, no reports
            // and no notifications.
            if (showJob)
            {
                SetFormatters(JobXML?.XPathSelectElement("JOBFile/Environment/DisplaySettings"));
                Reports = await GetReports();
                // This runs after all state is set, because CanSendToTBC, CanRework and both view
                // parameters are computed from JobXML and JobItem.
                RaisePropertyChanged(nameof(JobTodo), nameof(JobXML), nameof(Reports), nameof(CanSendToTBC), nameof(CanRework),
                    nameof(JobEnvironmentViewParameter), nameof(JobPointsViewParameter));
            }
        }

        /// <summary>
        /// Downloads the job's package (its job file, field files and linked design files) under <paramref name="downloadPath"/>,
        /// in the job's folder.
        /// </summary>
        public async Task DoDownload(string downloadPath)
        {
            object linkedFiles = null;
            // linkedFiles stays null when the state, its attributes or the key is missing, and "as
            // JArray" also turns any value of another type into null.
            JobItem.JobItemResponseState?.Attributes?.TryGetValue(SettingsData.LinkedFilesTag, out linkedFiles);
            // Example: a downloadPath of C:\Out with FolderLocation "Area1" gives C:\Out\Area1; a
            // null FolderLocation puts the job straight into downloadPath.
            var jobDownloadPath = Path.Combine(downloadPath, JobItem.FolderLocation ?? string.Empty);
            Directory.CreateDirectory(jobDownloadPath);

            // Progress is passed as it is now, so callers assign it before calling; a direct call
            // outside those blocks passes null.
            await jobServiceClient.DownloadJobPackage(new JobPackageDownloadParam
            {
                ProjectId = CurrentProject.Identifier,
                Location = CurrentProject.Location,
                JobTrnId = JobItem.Job.JobId,
                JobName = JobItem.Job.Name,
                JobDownloadPath = jobDownloadPath,
                RootDownloadPath = downloadPath,
                IncludeDesignFiles = true,
                LinkedFiles = linkedFiles as JArray,
                Progress = Progress
            });
        }

        public void Unload()
        {
            // No change notification is raised here, so bound views keep their last values.
            JobTodo = null;
            JobXML = null;
        }

        [CommandHandler]
        public async Task Download(object parameter)
        {
            var folder = Host.UI.ShowFolderPickerDialog("Job Download Folder", Properties.Settings.Default.ProjectJobsDownloadFolder);
            // A null or empty result means the picker was cancelled.
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }

            try
            {
                using (Progress = new Progress())
                {
                    Progress.Report($"Downloading {JobItem.Job.Name}...");
                    await DoDownload(folder);
                }
                // This opens the chosen folder, and it is reached only when the download did not
                // throw.
                Process.Start(folder);
            }
            catch (Exception ex)
            {
                aot.Error("Failed to download the job", ex);
                Host.UI.ShowMessageDialog("Sorry, there was a problem downloading the job.");
            }
            finally
            {
                Progress = null;
            }
        }

        /// <summary>
        /// Downloads the job into the project folder, lets the user pick its files and hands them to the connected TBC.
        /// </summary>
        [CommandHandler]
        public async Task SendToTBC(object parameter)
        {
            // Only the first connected client receives the files.
            var client = IPCClients?.FirstOrDefault();
            if (client == null)
            {
                return;
            }

            // The package goes into the project's Jobs folder rather than a folder picked by the
            // user.
            var downloadPath = Path.Combine(aos.CurrentProjectPath, "Jobs");
            try
            {
                using (Progress = new Progress())
                {
                    Progress.Report($"Downloading {JobItem.Job.Name}...");
                    await DoDownload(downloadPath);
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to download the job", ex);
                Host.UI.ShowMessageDialog("Sorry, there was a problem downloading the job.");
                // This return still runs the finally block, so Progress is reset before leaving.
                return;
            }
            finally
            {
                Progress = null;
            }

            // This must match the path that DoDownload builds, or the file list would miss the
            // package.
            var jobFolder = Path.Combine(downloadPath, JobItem.FolderLocation ?? string.Empty);
            // Every file under the folder is listed recursively and pre-selected, including files
            // already there from earlier downloads; with no FolderLocation, the whole Jobs folder
            // is listed.
            var files = Directory.GetFiles(jobFolder, "*", SearchOption.AllDirectories)
                .Select(path => new ImportFiles { FilePath = path, IsSelected = true })
                .ToList();
            var selected = Host.UI.ShowDialog("Seltevel.SelectItemsView", new List<object>
            {
                files, "Send to TBC", "File", "The selected files are imported into the TBC project.", "Send", "Cancel"
            }) as List<string>;
            // A result that is not a string list, or an empty selection, sends nothing.
            if (selected == null || selected.Count == 0)
            {
                return;
            }

            var tbcProjectId = JobTodo == null ? null : await GetJobAttribute(JobTodo.Identifier, SettingsData.TBCProjectId);
            Guid.TryParse(tbcProjectId?.Value, out var projectId);
            // The three IPC calls are awaited one after another: clear, then add, then send. The
            // send returns false on failure, and the user is then told.
            await Host.Invoke<TBCIPC_ClearImports>(m => m());
            await Host.Invoke<TBCIPC_AddImport>(m => m(projectId, selected));
            if (!await Host.Invoke<TBCIPC_SendImports, bool>(m => m(client.ClientId)))
            {
                Host.UI.ShowMessageDialog($"The files could not be sent to {client.ClientName}.");
            }
        }

        [CommandHandler]
        public void Rework(object parameter)
        {
            // Nothing here checks CanRework, and JobXML may be null.
            Host.UI.ShowDialog("Seltevel.ReworkJob", new List<object> { JobItem.Job, JobXML });
        }

        /// <summary>
        /// Applies each chosen job report stylesheet of the project to the job's JobXML and writes the reports into a chosen folder.
        /// </summary>
        [CommandHandler]
        public async Task GenerateReports(object parameter)
        {
            // GenerateReport defaults to true, so every report is used unless it was unchecked.
            var chosen = Reports.Where(report => report.GenerateReport).ToList();
            if (JobXML == null || chosen.Count == 0)
            {
                return;
            }

            var folder = Host.UI.ShowFolderPickerDialog("Report Folder", Properties.Settings.Default.ProjectJobsDownloadFolder);
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }

            try
            {
                using (Progress = new Progress())
                {
                    foreach (var report in chosen)
                    {
                        Progress.Report($"Generating {report.Name}...");
                        // The stylesheet is pulled only when its local content file is missing.
                        if (!File.Exists(report.StyleSheetPath))
                        {
                            await fileSync.PullContentAsync(Host, report.FileId, Progress);
                        }

                        // Example: job "Road1" with report "Stakeout.xsl" and extension "html"
                        // gives "Road1 Stakeout.html"; when GetReportExtension gives null, the
                        // file ends in ".txt".
                        report.ReportPath = Path.Combine(folder, $"{JobItem.Job.Name} {Path.GetFileNameWithoutExtension(report.Name)}.{GetReportExtension(report.StyleSheetPath) ?? "txt"}");
                        var transform = new XslCompiledTransform();
                        // Script blocks are off, while document() stays enabled and resolves
                        // through XmlUrlResolver.
                        transform.Load(report.StyleSheetPath, new XsltSettings { EnableScript = false, EnableDocumentFunction = true }, new XmlUrlResolver());
                        using (var reader = JobXML.CreateReader())
                        using (var writer = XmlWriter.Create(report.ReportPath, transform.OutputSettings))
                        {
                            transform.Transform(reader, writer);
                        }
                    }
                }
                // An exception in one report skips the remaining ones and this notification;
                // reports written before it keep their ReportPath.
                RaisePropertyChanged(nameof(Reports));
            }
            catch (Exception ex)
            {
                aot.Error("Failed to generate the job reports", ex);
                Host.UI.ShowMessageDialog("Sorry, there was a problem generating the reports.");
            }
            finally
            {
                Progress = null;
            }
        }

        private async Task<List<ReportItem>> GetReports()
        {
            // The attribute holds comma-separated file ids, and empty entries are dropped, so
            // "12,,15" gives two ids and a null attribute gives none.
            var ids = (await GetProjectAttribute(SettingsData.JobStyleSheets) ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            using (var store = new Storage(aos.CurrentProjectPath))
            {
                // Ids that the store cannot find are skipped, and a repeated id gives a repeated
                // item. ToList runs the query before the using block disposes the store.
                return ids.Select(id => store.Files.Get(id))
                    .Where(file => file != null)
                    .Select(file => new ReportItem { FileId = file.Id, Name = file.Name, StyleSheetPath = file.GetContentPath() })
                    .ToList();
            }
        }

        /// <summary>
        /// A job report stylesheet of the project, and the report made from it.
        /// </summary>
        public class ReportItem : BindingSource
        {
            private string reportPath;

            public long FileId { get; set; }

            public string Name { get; set; }

            public string StyleSheetPath { get; set; }

            public bool GenerateReport { get; set; } = true;

            /// <summary>
            /// This is set by GenerateReports, and its SetValue setter lets a bound view show each
            /// new report path.
            /// </summary>
            public string ReportPath { get => reportPath; set => SetValue(ref reportPath, value); }
        }
    }
}
