/*
 * Lets the user pick a locally stored project and upload two groups of files to it: project
 * (linked) files and system files, each held in its own FileAttachmentSelector. The constructor
 * builds both selectors with extension filters and scans the local store folder for projects.
 * Setting Manifest clears both selectors and refills them from project attributes and the
 * manifest's linked data. New files arrive through HandleAddAsync, which resolves conflicts and
 * collects IDs to detach later. OnAddFiles checks that the project still exists, uploads both
 * groups, reports failures, detaches the collected IDs and closes the window with the IDs of the
 * pushed files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.JobService;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Seltevel.OtherAPIs;
using Seltevel.ProjectsFeature;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.Utils;
using Fusion;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// Acts as the IFileAdditionHandler passed to the selectors' Add calls. While Progress is
    /// non-null, CanUpload and CanContinue both report false.
    /// </summary>
    public class AddFilesToProjectViewModel : JobBaseViewModel, IFileAdditionHandler
    {
        readonly ILogger log;
        private readonly ApplicationState applicationState;
        Manifest manifest;
        private List<ProjectItem> projectItemSource;
        private ProjectItem selectedProject;
        private readonly IFileConflictResolver fileConflictResolver;
        private readonly ProjectSynchronizer projectSynchronizer;
        private Progress progress;
        private readonly JobFilesViewParameter jobFilesViewParameter = new JobFilesViewParameter();
        private readonly JobFilesViewParameter systemFilesViewParameter = new JobFilesViewParameter();
        /// <summary>
        /// Keyed lists of IDs returned by the conflict resolver. Both view parameters expose this
        /// same dictionary as Shares, and OnAddFiles passes each entry to DetachJobFiles after a
        /// successful upload.
        /// </summary>
        private Dictionary<long, List<long>> unlinks = new Dictionary<long, List<long>>();
        /// <summary>
        /// Starts from the persisted setting; the CanFlowToCreateJob setter writes any change back
        /// and saves it.
        /// </summary>
        private bool canFlowToCreateJob = Properties.Settings.Default.MoveToCreateJob;
        /// <summary>
        /// Format string applied to location by LocationDisplay, where a {0} placeholder receives
        /// the location text.
        /// </summary>
        public string locdesc = "";
        /// <summary>
        /// Upload path for project files; it starts at the root and is replaced by the folder
        /// chosen in OnSpecifyLocation.
        /// </summary>
        private string location = "\\";

        /// <summary>
        /// Both selectors are set up for editing but without direct add or delete, and both report
        /// changes to ProjectFiles_CollectionChanged so CanUpload is re-evaluated. Local projects
        /// load synchronously here, so ProjectItemSource is filled before the view reads it.
        /// </summary>
        public AddFilesToProjectViewModel(ILogger logger, IApplicationState applicationState, IAttributesClient attributesClient, ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinateAPIClient, ICombinedDataGridSerializer cdgSerializer, ITodoSync todoSync, IFileSynchronizer fileSync, IFileConflictResolver fileConflictResolver, IJobFoldersClient jobFoldersClient, IJobServiceClient jobServiceClient, IProjectSynchronizer projectSynchronizer) : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinateAPIClient)
        {
            this.log = logger;
            // The `as` cast yields null for any other IApplicationState implementation, and later
            // members read properties of this field without a null check.
            this.applicationState = applicationState as ApplicationState;
            ShowNoFileText = false;

            this.jobFilesViewParameter.ProjectFilesSelector = new FileAttachmentSelector(applicationState)
            {
                IsEditing = true,
                CanDelete = false,
                CanAdd = false,
                CanShowLinks = false,
                IsTBCAddFiles = true
            };
            this.jobFilesViewParameter.ProjectFilesSelector.FilesChanged += this.ProjectFiles_CollectionChanged;
            // Filter lists drop the leading dot from each configured extension, so ".abc" becomes
            // "abc". "All" is the union of the linked-file and map-layer lists.
            this.jobFilesViewParameter.ProjectFilesSelector.FileTypes = new[]
            {
                new FileType("All", Config.LinkedFileExtensions.Concat(Config.MapLayerExtensions).Select(extn => extn.TrimStart('.')).ToArray()),
                new FileType("Linked Files", Config.LinkedFileExtensions.Select(extn => extn.TrimStart('.')).ToArray()),
                new FileType("Map Layers", Config.MapLayerExtensions.Select(extn => extn.TrimStart('.')).ToArray())
            };

            this.systemFilesViewParameter.ProjectFilesSelector = new FileAttachmentSelector(applicationState)
            {
                IsEditing = true,
                CanDelete = false,
                CanAdd = false,
                CanShowLinks = false,
                IsTBCAddFiles = true
            };
            this.systemFilesViewParameter.ProjectFilesSelector.FilesChanged += this.ProjectFiles_CollectionChanged;
            // The system selector offers only feature code extensions.
            this.systemFilesViewParameter.ProjectFilesSelector.FileTypes = new[]
            {
                new FileType("System Files", Config.FeatureCodeExtensions.Select(extn => extn.TrimStart('.')).ToArray()),
            };
            this.fileConflictResolver = fileConflictResolver;
            this.projectSynchronizer = projectSynchronizer as ProjectSynchronizer;
            this.LoadLocalProjects();
        }

        public Manifest Manifest
        {
            get { return this.manifest; }
            // A null manifest leaves the selectors as they are. A non-null one starts
            // UpdateFileSelectors without awaiting it, so the setter returns before the attribute
            // loading finishes.
            set
            {
                this.manifest = value;

                if (this.manifest != null)
                {
                    UpdateFileSelectors();
                }
            }
        }

        public List<ProjectItem> ProjectItemSource
        {
            get { return this.projectItemSource; }
            set
            {
                this.SetValue(ref this.projectItemSource, value);

            }
        }

        public ProjectItem SelectedProject
        {
            get { return this.selectedProject; }
            set
            {
                // A non-null selection is recorded as the interim current project path. Clearing
                // the selection leaves the previous path in place. CanContinue is raised either
                // way, because it depends on the selection.
                this.SetValue(ref this.selectedProject, value);

                if (value != null)
                {
                    applicationState.IntermCurrentProjectPath = SelectedProject?.ProjectFolder;
                }
                this.RaisePropertyChanged(nameof(CanContinue));
            }
        }
        /// <summary>
        /// Title, shares and tooltip are reapplied on every read. The strings are resource keys,
        /// not display text.
        /// </summary>
        public JobFilesViewParameter JobFilesViewParameter
        {
            get
            {
                this.jobFilesViewParameter.Title = "TBC.FileInclude.Projectfiles";
                this.jobFilesViewParameter.Shares = this.unlinks;
                jobFilesViewParameter.ToolTip = "TBC.AddFiles.ProjectTooltip";
                return jobFilesViewParameter;
            }
        }
        public JobFilesViewParameter SystemFilesViewParameter
        {
            get
            {
                if (this.systemFilesViewParameter.ProjectFilesSelector != null)
                {
                    this.systemFilesViewParameter.Title = "TBC.FileInclude.Systemfiles";
                    this.systemFilesViewParameter.Shares = unlinks;
                    systemFilesViewParameter.ToolTip = "TBC.AddFiles.SystemTooltip";
                }

                return this.systemFilesViewParameter;
            }
        }
        public bool JobFilesAvailable => this.jobFilesViewParameter.ProjectFilesSelector.Files.Count > 0;
        public bool SystemFilesAvailable => this.systemFilesViewParameter.ProjectFilesSelector.Files.Count > 0;
        public Progress Progress
        {
            get { return this.progress; }
            set { this.SetValue(ref this.progress, value); }
        }
        /// <summary>
        /// True only when no Progress exists and at least one selector has files. That selector
        /// must also have no file being renamed, no linked placeholder (Id 0) that is unavailable,
        /// and no file with its own progress. For example, an empty project selector plus a system
        /// selector holding one idle available file gives true.
        /// </summary>
        public bool CanUpload
        {
            get
            {
                if (Progress == null)
                {
                    if (this.jobFilesViewParameter.ProjectFilesSelector.Files.Count != 0 && !this.jobFilesViewParameter.ProjectFilesSelector.Files.Any(ff => ff.Renaming)
                        && !this.jobFilesViewParameter.ProjectFilesSelector.Files.Any(ff => ff.IsLinked == true && ff.Id == 0 && ff.IsAvailable == false) && !this.jobFilesViewParameter.ProjectFilesSelector.Files.Any(ff => ff.Progress != null))
                        return true;

                    if (this.systemFilesViewParameter.ProjectFilesSelector.Files.Count != 0 && !this.systemFilesViewParameter.ProjectFilesSelector.Files.Any(ff => ff.Renaming)
                        && !this.systemFilesViewParameter.ProjectFilesSelector.Files.Any(ff => ff.IsLinked == true && ff.Id == 0 && ff.IsAvailable == false) && !this.systemFilesViewParameter.ProjectFilesSelector.Files.Any(ff => ff.Progress != null))
                        return true;
                    return false;
                }
                return false;

            }
        }
        /// <summary>
        /// Continuing needs no running Progress, plus either a selected project or the create-job
        /// flow enabled while the no-file text is shown.
        /// </summary>
        public bool CanContinue => Progress == null && (SelectedProject != null || (CanFlowToCreateJob && ShowNoFileText));
        public bool CanFlowToCreateJob
        {
            get { return canFlowToCreateJob; }
            // The setting is saved immediately, so the choice persists before the property change
            // is raised.
            set
            {
                Properties.Settings.Default.MoveToCreateJob = value;
                Properties.Settings.Default.Save();
                this.SetValue(ref this.canFlowToCreateJob, value);
                this.RaisePropertyChanged(nameof(CanContinue));
            }
        }
        public bool ShowNoFileText { get; set; }

        /// <summary>
        /// Reads Manifest.EmbeddedData directly, so it throws while Manifest is null.
        /// </summary>
        public bool IsEmbedPointsAvailable => Manifest.EmbeddedData.Any();
        [CommandHandler]
        public void OnCancel()
        {
            // Closes without a result. The close is marshalled through the dispatcher so it can
            // run from any thread.
            Application.Current.Dispatcher.Invoke(new Action(()=> {Window.Close(); }));
        }

        public string LocationDisplay
        {
            // Reading returns the formatted text, while writing stores the raw location that
            // uploads use.
            get { return string.Format(locdesc, location); }
            set { this.SetValue(ref this.location, value); }
        }

        [CommandHandler]
        public void OnSpecifyLocation()
        {
            try
            {
                // Only the folder path in the dialog result is used; a null path falls back to the
                // root.
                var output = this.Host.UI.ShowDialog("ProjectSetup.ConnectFolderWindow") as Tuple<string,List< ConnectFilesUI>>;

                if (output != null)
                {
                    this.LocationDisplay = output.Item1 ?? @"\";
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to select connect folder", ex);
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it. Every failure is caught below, and the
        /// finally block always clears Progress.
        /// </summary>
        [CommandHandler]
        public async void OnAddFiles()
        {
            var newFileIds = new List<long>();
            try
            {
                // When nothing is uploadable, the window closes with an empty ID list rather than
                // uploading.
                if (!this.CanUpload)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { Window.Close(new List<long>()); }));
                    return;
                }
                var results = new ProjectBaseViewModel.AddOrUpdateFilesResult()
                {
                    PushedFiles = new List<ProjectBaseViewModel.TaggedFile>(),
                    FailedFiles = new List<string>()
                };
                // This check creates and clears its own Progress before the upload Progress below
                // is created.
                var isDeleted = await CheckCurrentProjectIsDeleted();
                // If both selectors are empty or the project was removed, the method ends without
                // closing the window.
                if (!(this.jobFilesViewParameter.ProjectFilesSelector.Files.Count == 0 && this.systemFilesViewParameter.ProjectFilesSelector.Files.Count == 0)
                    && !isDeleted)
                {
                    // Assigning through the property raises change notification, which disables
                    // CanUpload and CanContinue while the upload runs. The using block disposes
                    // the object when the uploads finish.
                    using (this.Progress = new Progress())
                    {
                        // synchronize everything to the server
                        this.Progress.Report($@"Uploading files to {this.SelectedProject?.Name}");
                        // Project files go to the chosen location, and system files always go to
                        // "Configuration".
                        var updatedProjectFileIds = await GetUpdatedProjectFileResults(this.JobFilesViewParameter, this.location);
                        var updatedSystemFileIds = await GetUpdatedProjectFileResults(this.SystemFilesViewParameter, "Configuration");
                        results.PushedFiles.AddRange(updatedProjectFileIds.PushedFiles);
                        results.FailedFiles.AddRange(updatedProjectFileIds.FailedFiles);
                        results.PushedFiles.AddRange(updatedSystemFileIds.PushedFiles);
                        results.FailedFiles.AddRange(updatedSystemFileIds.FailedFiles);
                    }

                    // Any failure stops the method before detaching and before closing, leaving
                    // the window open so the user can review the attachments.
                    if (results?.FailedFiles.Any() == true)
                    {
                        var failedFiles = string.Join(", ", results.FailedFiles);
                        var plural = results.FailedFiles.Count() > 1 ? "s" : string.Empty;
                        Host.UI.ShowMessageDialog($"There was a problem uploading the files. The file{plural} '{failedFiles}' failed to be uploaded with the project. Please review the file attachments and make sure all of the linked files are available.", "Add files to project error");
                        return;
                    }

                    // Every collected entry is detached concurrently, and all must complete before
                    // the window closes.
                    var tasks = unlinks.Select(uu => DetachJobFiles(uu.Key, uu.Value));
                    await Task.WhenAll(tasks);
                    newFileIds = new List<long>();
                    // IDs are returned only when the selected project has the same name as the
                    // current one; otherwise the window closes with an empty list. Each flagged
                    // file is matched to the first pushed file with the same name.
                    if (SelectedProject?.Name == CurrentProject?.Name)
                    {
                        this.JobFilesViewParameter.ProjectFilesSelector.Files.Where(file => file.IsTBCFile).ForEach(file =>
                        {
                            var result = results?.PushedFiles?.FirstOrDefault(x => x.Name == file.Name);
                            if (result != null)
                            {
                                newFileIds.Add(result.StoreFileLocalId);
                            }
                        });
                    }

                    Application.Current.Dispatcher.Invoke(new Action(() => Window.Close(newFileIds)));
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to upload files to project", ex);
                Host.UI.ShowMessageDialog("There was an unexpected error uploading the files.", "Unexpected Error");
            }
            finally
            {
                // Clearing Progress here, even after an error, lets CanUpload and CanContinue
                // become true again.
                Progress = null;
            }
        }
        /// <summary>
        /// Syncs the state of CurrentProjectPath on a worker thread, then shows the dialog and sets
        /// the flag on the UI thread. Dispatcher.Invoke is synchronous, so the flag is set before
        /// the awaited task completes. Both Deleted and Invalid count as removed.
        /// </summary>
        private async Task<bool> CheckCurrentProjectIsDeleted()
        {
            bool isProjectDeleted = false;
            using (this.Progress = new Progress())
            {
                this.Progress.Report($@"Validating...");
                await Task.Run(async () =>
                {
                    ProjectState projectState = await this.projectSynchronizer.SyncProjectState(this.applicationState.CurrentProjectPath, CancellationToken.None).ConfigureAwait(false);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (projectState == ProjectState.Deleted || projectState == ProjectState.Invalid)
                        {
                            this.Host.UI.ShowMessageDialog("Project " + SelectedProject.Name + " has already been removed.");
                            isProjectDeleted = true;
                        }
                    }));
                });
                
            }
            // The using block has already disposed the Progress; this clears the reference so
            // bindings see no operation running.
            this.Progress = null;
            return isProjectDeleted;
        }
        /// <summary>
        /// Passes two filtered views to UpdateProjectFiles: available files with a feature code
        /// extension (compared case-insensitively), and all available files. Unavailable files are
        /// never sent.
        /// </summary>
        private async Task<ProjectBaseViewModel.AddOrUpdateFilesResult> GetUpdatedProjectFileResults(JobFilesViewParameter fileviewparam, string path = "Configuration")
        {
            return await this.UpdateProjectFiles(this.Progress,
              fileviewparam.ProjectFilesSelector.Files.Where(
                ff => ff.IsAvailable && Config.FeatureCodeExtensions.Any(
                    xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase))),
              fileviewparam.ProjectFilesSelector.Files.Where(ff => ff.IsAvailable), path);

        }
        /// <summary>
        /// Creates the store folder if it is missing, then treats each entry named ".storage" in
        /// any subfolder as marking a project folder. Projects are listed with the most recently
        /// accessed first.
        /// </summary>
        private void LoadLocalProjects()
        {
            var projectItems = new List<ProjectItem>();
            var getProjectDirs = new System.IO.DirectoryInfo(this.applicationState.ConnectStoreFolder);
            if (!getProjectDirs.Exists)
            {
                Directory.CreateDirectory(this.applicationState.ConnectStoreFolder);
            }

            var dirs = getProjectDirs.EnumerateFileSystemInfos(".storage", SearchOption.AllDirectories).OrderByDescending(ff => ff.LastAccessTime);


            foreach (var dir in dirs)
            {
                // Each storage is opened only long enough to read its project record and is then
                // disposed. The ProjectItem keeps the folder path.
                using (var localStorage = new Brimeto.Connect.Data.Storage(Path.GetDirectoryName(dir.FullName)))
                {
                    var project = localStorage.Project.Get();

                    var projectItem = new ProjectItem(project, Path.GetDirectoryName(dir.FullName), applicationState, true);

                    projectItems.Add(projectItem);
                }
            }

            this.ProjectItemSource = projectItems;
        }

        /// <summary>
        /// Clears both selectors on the UI thread first. If a project is selected, it then loads
        /// four comma-separated project attributes into the system selector. Finally, it adds the
        /// manifest's linked data to the project selector.
        /// </summary>
        private async Task UpdateFileSelectors() 
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.JobFilesViewParameter.ProjectFilesSelector.Clear();
                this.systemFilesViewParameter.ProjectFilesSelector.Clear();
            }));
            
            if (this.SelectedProject != null)
            {
                this.Progress = new Progress();
                this.Progress.Report($@"Validating...");
                {     
                    // A missing attribute gives null, and null is what is passed to Load.
                    var getlocalprojectsystemfilesresult = await this.GetProjectAttribute(SettingsData.ProjectReferenceFilesTag);

                    systemFilesViewParameter.ProjectFilesSelector.Load(getlocalprojectsystemfilesresult?.Split(','));

                    getlocalprojectsystemfilesresult = await this.GetProjectAttribute(SettingsData.FeatureCodeLibrary);

                    systemFilesViewParameter.ProjectFilesSelector.Load(getlocalprojectsystemfilesresult?.Split(','));

                    getlocalprojectsystemfilesresult = await this.GetProjectAttribute(SettingsData.CoordinateSystemFileTag);

                    systemFilesViewParameter.ProjectFilesSelector.Load(getlocalprojectsystemfilesresult?.Split(','));
                    getlocalprojectsystemfilesresult = await this.GetProjectAttribute(SettingsData.WebMapService);

                    systemFilesViewParameter.ProjectFilesSelector.Load(getlocalprojectsystemfilesresult?.Split(','));
                }
                this.Progress = null;
            }

            //Adding linked files to list of job files
            if (this.manifest?.LinkedData != null)
            {

                Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    // Each linked path becomes a file named after its last path segment. It is
                    // flagged as linked and cannot be unlinked by the user.
                    var linkedDataAttachments = this.manifest.LinkedData.Select(ss => new FileAttachment(Path.GetFileName(ss.DataPath), ss.DataPath)
                    {
                        IsLinked = true,
                        CanUnlink = false,
                        IsTBCFile = true
                    });
                    if (linkedDataAttachments.Any())
                    {
                        this.JobFilesViewParameter.ProjectFilesSelector.Add(this, linkedDataAttachments.ToArray());
                    }
                    // NOTE feature libraries can be either system or project
                    if (!string.IsNullOrEmpty(this.manifest.FeatureCodeLibrary))
                    {
                        // If the project selector already holds a file with this name
                        // (case-insensitive), that file is only marked linked. Otherwise the
                        // library is added to the system selector. SingleOrDefault throws if two
                        // project files share the name.
                        var name = Path.GetFileName(this.manifest.FeatureCodeLibrary);
                        var fca = this.JobFilesViewParameter.ProjectFilesSelector.Files.SingleOrDefault(ff => ff.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                        if (fca == null)
                        {
                            this.SystemFilesViewParameter.ProjectFilesSelector.Add(this, new FileAttachment(name, this.manifest.FeatureCodeLibrary)
                            {
                                IsLinked = true,
                                CanUnlink = false,
                                IsTBCFile = true
                            });
                        }
                        else
                        {
                            fca.IsLinked = true;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Each added attachment also gets a PropertyChanged handler, so changes to renaming,
        /// progress or availability re-evaluate CanUpload. Other actions only raise the
        /// notification.
        /// </summary>
        private void ProjectFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ((e.NewItems != null ? e.NewItems.Cast<FileAttachment>().ToArray() : new FileAttachment[0])).ForEach(a => a.PropertyChanged += AttachmentPropertyChanged);
            }

            this.RaisePropertyChanged(nameof(CanUpload));
        }

        private void AttachmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(CanUpload));
        }

        /// <summary>
        /// With no project selected there is nothing to conflict with, so the file is added
        /// directly. Otherwise the resolver receives the current host and the project selector to
        /// check against. Its result is merged into unlinks, and CanUpload is refreshed.
        /// </summary>
        public async Task HandleAddAsync(IFileAttachmentSelector receivingAttachmentSelector, FileAttachment fileAttachment)
        {
            if (this.SelectedProject == null)
            {
                receivingAttachmentSelector.TrustedAdd(fileAttachment);
            }
            else
            {
                this.fileConflictResolver.Host = this.Host;
                this.fileConflictResolver.ProjectFileAttachmentSelector =
                    this.JobFilesViewParameter.ProjectFilesSelector;
                this.RaisePropertyChanged(nameof(CanUpload));
                await this.fileConflictResolver.AddWithConflictResolution(fileAttachment, receivingAttachmentSelector, false, false)
                    .ContinueWith(t =>
                    {
                       unlinksJobFiles(t);
                        this.RaisePropertyChanged(nameof(CanUpload));
                    });
            }
        }
        /// <summary>
        /// Logs any task errors, then merges the result into unlinks without duplicate IDs per key.
        /// For example, existing {5:[1]} merged with {5:[1,2], 7:[3]} gives {5:[1,2], 7:[3]}.
        /// </summary>
        private void unlinksJobFiles(Task<Dictionary<long, List<long>>> unlinkedFiles)
        {
            unlinkedFiles.LogErrors(log, "Problem handling file addition");

            var unlinkResult = unlinkedFiles.Result;
            if (unlinkResult != null && unlinkResult.Any())
            {
                unlinkResult.ForEach((k, v) =>
                {
                    if (!unlinks.ContainsKey(k))
                    {
                        unlinks.Add(k, new List<long>());
                    }
                    v.ForEach(val =>
                    {
                        if (!unlinks[k].Any(vv => vv == val))
                        {
                            unlinks[k].Add(val);
                        }
                    });
                });
            }
        }
    }
}
