/*
 * Backs a job's file pages with two file selectors, one for job files and one for project files.
 * Its property setters hook each selector's FilesChanged event. Changes to job files are kept in
 * pending addition, deletion and update collections that other code reads. Project files get their
 * linked state from their extension, and no more than one feature library stays linked. Files
 * picked through AddAttachment go to the selected folder and are handed to AddCurrentFileAction.
 * Dropped files pass through the conflict resolver in HandleAddAsync, whose share results are
 * merged into Shares.
 */
namespace Seltevel.Jobs
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Seltevel.Attachments;
    using Seltevel.ConnectAPI;
    using Seltevel.Common;
    using Seltevel.Common.JobService;
    using Seltevel.OtherAPIs;
 
    using Fusion;
    using Brimeto.Connect.Data;
    using Brimeto.Connect.Data.Models;

    using Application = System.Windows.Application;
    using Extensions = Fusion.Extensions;
 


    public class JobFilesViewModel : JobBaseViewModel, IFileAdditionHandler
    {
        /// <summary>
        /// Given the host and both selectors again on every HandleAddAsync call before it resolves
        /// a conflict.
        /// </summary>
        private readonly IFileConflictResolver fileConflictResolver;

        private IFileAttachmentSelector jobFilesSelector;
        private IFileAttachmentSelector projectFilesSelector;
        private ConnectAttachmentConfig projectConnectAttachmentConfig;
        /// <summary>
        /// Reused by every AddAttachment call and cleared at the start of each non-empty pick. The
        /// same list instance goes to AddCurrentFileAction, so a receiver that keeps it will see it
        /// emptied by the next pick.
        /// </summary>
        private readonly List<ConnectFilesUI> NewlyAddedFiles = new List<ConnectFilesUI>();

        /// <summary>
        /// USE FOR DESIGNER ONLy
        /// </summary>
        [Obsolete("For XAML designer")]
        public JobFilesViewModel()
        {
        }

        public JobFilesViewModel(
     
            IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILocalJobConverterClient jobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            ILogger logger,
            IFileSynchronizer fileSync,
            ITodoSync todoSync,
            IFileConflictResolver fileConflictResolver,
            IJobServiceClient jobServiceClient,
            ICoordinatesApiClient coordinatesApiClient) :
            base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinatesApiClient)
        {
            this.fileConflictResolver = fileConflictResolver;

            this.JobFilesSelector = new FileAttachmentSelector(applicationState) { IsEditing = true };
            // Dots are stripped from the front of each configured extension, so ".abc" becomes
            // "abc". "All" joins the linked-file and map-layer lists.
            this.JobFilesSelector.FileTypes = new[] {
                new FileType("All",Config.LinkedFileExtensions.Concat(Config.MapLayerExtensions).Select(extn=> extn.TrimStart(new[] {'.'})).ToArray()),
                new FileType("Linked Files",Config.LinkedFileExtensions.Select(extn=>extn.TrimStart(new[] {'.'})).ToArray()),
                new FileType("Map Layers",Config.MapLayerExtensions.Select(extn=>extn.TrimStart(new[] { '.' })).ToArray())
                };

            // Project files can be edited here but not deleted.
            this.ProjectFilesSelector = new FileAttachmentSelector(applicationState) { IsEditing = true, CanDelete = false };

                 
                // The storage is opened on the current project path only long enough to read the
                // user's role, and is disposed right after.
                using (Storage store = new Storage(applicationState?.CurrentProjectPath))
                {
                    // Admin only when the current user's role equals "ADMIN", ignoring case. A
                    // missing person or role compares as not true, so it gives false.
                    if (store.Persons.Get(store.CurrentUserIdentifier)?.Role?.Equals("ADMIN", StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                    this.IsAdmin = true;
                    }
                    else
                    {
                        this.IsAdmin = false;

                    }

                }


           
     
        }
        public ConnectFilesUI SelectedFolder{ get;set; }
        /// <summary>
        /// True only for admins with a selected entry flagged IsFolder, and false when no folder is
        /// selected. OnSelectingFolder raises its change notice, but setting IsAdmin does not.
        /// </summary>
        public bool CanAddFiles
        {
            get
            {
                if (IsAdmin)
                {
                    return this.SelectedFolder?.IsFolder == true;
                }
              return false;
            }
        }
      
        public string JobName { get; set; }

        public bool IsAdmin { get; set; }

        public IFileAttachmentSelector JobFilesSelector
        {
            get { return this.jobFilesSelector; }
            set
            {
                // The old selector's description is cleared and its handler removed, so it stops
                // feeding this view model's pending lists.
                if (this.jobFilesSelector != null)
                {
                    this.jobFilesSelector.AttachmentsDescription = string.Empty;
                    this.jobFilesSelector.FilesChanged -= this.JobFiles_CollectionChanged;
                }

                this.jobFilesSelector = value;

                if (value != null)
                {
                    // A description the new selector already has is kept; the default prompt fills
                    // in only an empty one.
                    if (string.IsNullOrEmpty(this.jobFilesSelector.AttachmentsDescription))
                    {
                        this.jobFilesSelector.AttachmentsDescription = "Drop job files here, or click to browse";
                    }

                    this.jobFilesSelector.FilesChanged += this.JobFiles_CollectionChanged;
                }
            }
        }

        public IFileAttachmentSelector ProjectFilesSelector
        {
            get { return this.projectFilesSelector; }
            set
            {
                // Mirrors JobFilesSelector: detach and clear the old selector, then attach the new
                // one and give it a default prompt.
                if (this.projectFilesSelector != null)
                {
                    this.projectFilesSelector.AttachmentsDescription = string.Empty;
                    this.projectFilesSelector.FilesChanged -= this.ProjectFiles_CollectionChanged;
                }

                this.projectFilesSelector = value;

                if (value != null)
                {
                    if (string.IsNullOrEmpty(this.projectFilesSelector.AttachmentsDescription))
                    {
                        this.projectFilesSelector.AttachmentsDescription = "Drop project files here, or click to browse";
                    }

                    this.projectFilesSelector.FilesChanged += this.ProjectFiles_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Files added to the job and not yet saved. It is assigned from outside, and Add and
        /// Remove events write to it directly.
        /// </summary>
        public List<FileAttachment> JobFileAdditions { get; set; }

        /// <summary>
        /// Used as a set of stored job files whose properties changed. The value is always 0.
        /// </summary>
        public ConcurrentDictionary<FileAttachment, int> JobFileUpdates { get; set; }

        /// <summary>
        /// Stored files (Id above 0) removed from the job.
        /// </summary>
        public List<FileAttachment> JobFileDeletions { get; set; }

        /// <summary>
        /// Share entries returned by the conflict resolver are merged in here, but only when this
        /// map has already been assigned.
        /// </summary>
        public Dictionary<long, List<long>> Shares { get; set; }

        /// <summary>
        /// A new object on every read, pairing the job selector with this view model as its file
        /// addition handler.
        /// </summary>
        public AttachmentListViewParam JobAttachmentListViewParam
        {
            get
            {
                return new AttachmentListViewParam()
                {
                    Selector = this.JobFilesSelector,
                    FileAdditionHandler = this,
                };
            }
        }


        public ConnectAttachmentConfig ProjectConnectAttachmentConfig
        {
            get
            {
                return projectConnectAttachmentConfig;
            }
            set
            {
                SetValue(ref projectConnectAttachmentConfig, value, nameof(ProjectConnectAttachmentConfig));
            }
        }

        public Func<object, Task> CurrentLinkedItemAction { get; set; }
        public Action<object> CurrentSelectedFolder { get; set; }
        public Action<object> AddCurrentFileAction { get; set; }

        /// <summary>
        /// Read by position: the project config, the linked-item action, and OnSelectingFolder as
        /// the folder-selection callback.
        /// </summary>
        public List<object> ConnectViewParameter
        {
            get
            {
                return new List<object>() {ProjectConnectAttachmentConfig, CurrentLinkedItemAction, new Action<object>(OnSelectingFolder) };
            }
        }
          
        /// <summary>
        /// Built fresh on each read from projectConnectAttachmentConfig, which must already be set.
        /// It limits the view to "Pipelines" folders under a root shown as "Configuration", and
        /// fills both collections from SystemFilesCollection. The third slot is null, so this view
        /// has no folder-selection callback. The setter ignores its value.
        /// </summary>
        public List<object> SystemConnectViewParameter
        {
            get
            {
                ConnectAttachmentConfig tempProjctConnectConfig = new ConnectAttachmentConfig()
                {
                    ConnectViewType = ConnectViewType.FolderAndFiles,
                    CanShowLinks = projectConnectAttachmentConfig.CanShowLinks,
                    CanDelete = projectConnectAttachmentConfig.CanDelete,
                    RestrictFolders = new List<string>() { "Pipelines" },
                    RootFolderDisplay = "Configuration",
                    FileSet = projectConnectAttachmentConfig.FileSet,
                    SystemFilesCollection = projectConnectAttachmentConfig.SystemFilesCollection,
                    FileSetCollection = projectConnectAttachmentConfig.SystemFilesCollection
                   
                };
                return new List<object>() { tempProjctConnectConfig,CurrentLinkedItemAction,null};
            }
            set
            {

            }
        }
        public AttachmentListViewParam ProjectAttachmentListViewParam
        {
            get
            {
                return new AttachmentListViewParam()
                {
                    Selector = this.ProjectFilesSelector,
                    FileAdditionHandler = this,
                };
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public void AddAttachment()
        {
            // Stays null if the picker throws, so the method returns after showing the error.
            IEnumerable<String> fileNames = null;

            try
            {
                // The filter comes from the project selector's file types, not the job selector's.
                fileNames = this.Host.UI.ShowOpenFilePickerDialog(
                    this.Host.UI.GetLocalizedText("FileTree.AddFiles"),
                    fileTypes: this.projectFilesSelector.FileTypes.ToArray(),
                    allowMultipleFiles: true);
            }
            catch (Exception ex)
            {
                this.aot.Error("Failed to open file picker dialog", ex);
                Application.Current.Dispatcher.Invoke(() =>
                         this.Host.UI.ShowMessageDialog(
                              "There was an unexpected problem with the " +
                                      "File Open dialog. Please try again.",
                              "File Open Dialog Error",
                              "Geometry.Alert"));
            }

            if (fileNames == null || !fileNames.Any())
            {
                return;
            }
            // Items left from the previous pick are dropped only after the user has chosen at
            // least one file.
            NewlyAddedFiles.Clear();
            foreach (string file in fileNames)
            {
                FileAttachment temp = new FileAttachment(file);
                // Requires SelectedFolder, which CanAddFiles guards. The target is the selected
                // folder's path, except that system-file extensions always go under
                // "Configuration".
                temp.ConnectPath = this.SelectedFolder.Path;
                if (Config.IsSystemFile(temp.Extension))
                {
                    temp.ConnectPath = "Configuration";

                }
                // A file whose Name equals the DisplayName of a subfolder of the selected folder
                // is reported and skipped. Picking two files where one clashes passes only the
                // other on.
                if (SelectedFolder.SubFolders.Any(f=>f.DisplayName == temp.Name && f.IsFolder == true))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        this.Host.UI.ShowMessageDialog(
                             "File name "+ temp.Name + " already exists. Try changing the name",
                             "File Already Available",
                             "Geometry.Alert"));
                    continue;

                }
                // Linkable is decided from the extension that Path.GetExtension returns, dot
                // included. New picks are marked as not referenced by the project.
                ConnectFilesUI tempNewfile = new ConnectFilesUI(temp, true) { IsLinkable = IsLinkableFile(Path.GetExtension(temp.Name)) };
              tempNewfile.IsProjectReferenced = false;
                NewlyAddedFiles.Add(tempNewfile);
            }
            // The callback is skipped when every picked file was rejected.
            if (NewlyAddedFiles.Any())
            {

                AddCurrentFileAction?.Invoke(NewlyAddedFiles);
            }
        }

        public void OnSelectingFolder(object selectedfolder)
        {
            // Null and any object that is not a ConnectFilesUI are ignored.
            if (selectedfolder != null)
            {
                if (selectedfolder is ConnectFilesUI folder)
                {
                    this.SelectedFolder = folder;
                    CurrentSelectedFolder?.Invoke(selectedfolder);
                    // CanAddFiles depends on SelectedFolder, so the view is told to read it again.
                    RaisePropertyChanged(nameof(CanAddFiles));
                }
            }
        }

        public string JobFilesTooltip
        {
            get
            {
                if (this.JobFilesSelector == null)
                {
                    return string.Empty;
                }

                var tooltip = new StringBuilder();

                tooltip.AppendLine("Modify the files attached to this job.");
                tooltip.AppendLine("Supported files include:");

                // Lists every file type except "All", with extensions joined by commas. With the
                // constructor's types this gives one line for Linked Files and one for Map Layers.
                foreach (var fileType in this.JobFilesSelector.FileTypes)
                {
                    if (fileType.Description.Equals("All", StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    tooltip.AppendLine($"  {fileType.Description} ({string.Join(",", fileType.Extensions)})");
                }

                return tooltip.ToString();
            }
        }

        public string ProjectFilesTooltip
        {
            get
            {
                var tooltip = new StringBuilder();

                tooltip.AppendLine("Add files to the project.");
                tooltip.AppendLine("Files of the following types will be linked to the job, and can be re-used on " +
                                   "other jobs in this project:");
                // Prefers the job selector's types, which the constructor sets. It uses the
                // project selector's types only when there is no job selector.
                foreach (var fileType in this.JobFilesSelector != null ?
                    this.JobFilesSelector.FileTypes :
                    this.ProjectFilesSelector.FileTypes)
                {
                    if (fileType.Description.Equals("All", StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    tooltip.AppendLine($"  {fileType.Description} ({string.Join(",", fileType.Extensions)})");
                }
                tooltip.AppendLine("All other files will be downloaded to the project folder on the controller.");

                return tooltip.ToString();
            }
        }
        private bool IsLinkableFile(string fileExtension)
        {
            // Case-insensitive match of the extension as given against the feature-code,
            // linked-file and map-layer lists.
            return Config.FeatureCodeExtensions.Any(xx => xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase)) ||
                          Config.LinkedFileExtensions.Any(xx => xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase)) ||
                          Config.MapLayerExtensions.Any(xx => xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase));

        }

        /// <summary>
        /// Handle project reference files changes from the event hub
        /// </summary>
        /// <param name="additions">File ID's added</param>
        /// <param name="deletions">File ID's removed</param>
        /// <param name="updates">File ID's updated</param>
        [PublishedMethod(InvokeIn.UIThreadAsync)]
        public void ProjectSetup_ProjectReferenceFilesChanged(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates)
        {
            // Deleted ids are matched by Id against the project files. Ids not present are
            // ignored.
            deletions.ForEach(delId =>
            {
                var existingRefFile = this.ProjectFilesSelector.Files.FirstOrDefault(aa => aa.Id == delId);
                if (existingRefFile != null)
                {
                    this.ProjectFilesSelector.Remove(existingRefFile);
                }
            });

            // One storage session serves all additions and is disposed once they are loaded.
            using (var store = new Storage(aos.CurrentProjectPath))
            {
                additions.ForEach(fileId =>
                {
                    var file = store.Files.Get(fileId);
                    // Ids the store cannot find are skipped.
                    if (file != null)
                    {
                        var attach = ProjectFilesSelector.Load(file.Identifier, false, false);
                        // Each added file is set to linked when its extension is in a linkable
                        // list and to unlinked otherwise. Only linked files may be unlinked.
                        attach.IsLinked = Config.LinkedFileExtensions.Any(xx => xx.Equals(attach.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                            Config.FeatureCodeExtensions.Any(xx => xx.Equals(attach.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                            Config.MapLayerExtensions.Any(xx => xx.Equals(attach.Extension, StringComparison.InvariantCultureIgnoreCase));
                        if (attach.IsLinked == true) { attach.CanUnlink = true; }
                    }
                });
            }
        }

        [PublishedMethod(InvokeIn.UIThread)]
        public void JobFilesView_JobNamedChanged(string newName)
        {
            this.JobName = newName;
        }

        /// <summary>
        /// Base setup runs first. DoInit is then started on the thread pool without being awaited,
        /// so Initialize returns before the duplicate cleanup runs, and faults are only logged.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Task.Run(async () =>
            {
                await DoInit().ContinueWith(t =>
                    t.LogErrors(aot, "JobFilesViewModel.Initialize fault"));

            });
        }

        private Task DoInit()
        {
            // Dispatcher.Invoke blocks until the UI thread has done the work, so the Task returned
            // after it is already complete.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.JobFilesSelector != null)
                {
                    // Paths are compared without regard to case. For each project file, the job
                    // file with the same path is removed, so each file is listed only under
                    // project files.
                    var duplicateProjectFiles = this.ProjectFilesSelector.Files
                        .Where(pf => this.JobFilesSelector.Files.Any(ff => ff.Path.Equals(pf.Path, StringComparison.InvariantCultureIgnoreCase)));
                    if (duplicateProjectFiles.Any())
                    {
                        duplicateProjectFiles.ForEach(f =>
                            this.JobFilesSelector.Remove(this.JobFilesSelector.Files.Single(jf => jf.Path.Equals(f.Path, StringComparison.InvariantCultureIgnoreCase))));
                    }
                }

                // Linked state of feature libraries is rechecked after any removals.
                EnsureZeroOrOneLinkedFeatureLibrary();
            });

          return Task.CompletedTask;

        }

        private void JobFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset clears all three pending collections. Each may be null here.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                JobFileAdditions?.Clear();
                JobFileDeletions?.Clear();
                JobFileUpdates?.Clear();
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                (e.NewItems).Cast<FileAttachment>().ToArray()
                    .ForEach(aa =>
                    {
                        // Subscribing lets later edits to a newly added file reach JobFileUpdates,
                        // and only once the file has an Id.
                        aa.PropertyChanged += JobAttachmentPropertyChanged;
                        JobFileAdditions.Add(aa);
                    });
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                e.OldItems.Cast<FileAttachment>()
                    .ToArray()
                    .ForEach(da =>
                    {
                        // Removing a file that was added and not yet saved cancels every addition
                        // with the same path, ignoring case, so adding then removing a path leaves
                        // no pending change. A file with no Id and no match is recorded nowhere.
                        var match = JobFileAdditions.Where(aa => aa.Path.Equals(da.Path, StringComparison.InvariantCultureIgnoreCase)).ToArray();
                        if (match.Any())
                        {
                            match.ForEach(m => JobFileAdditions.Remove(m));
                        }
                        else if (da.Id > 0)
                        {
                            JobFileDeletions.Add(da);
                        }

                        // The handler is removed whichever branch ran.
                        da.PropertyChanged -= this.JobAttachmentPropertyChanged;
                    });
            }
        }


        private void JobAttachmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unsaved files (Id 0) are left out, since their whole content is already pending as
            // an addition.
            if (sender is FileAttachment fa && fa.Id > 0)
            {
                // The update function returns the existing value, so repeated changes to one file
                // keep a single entry.
                this.JobFileUpdates.AddOrUpdate(fa, 0, (k, v) => v);
            }
        }

        private void ProjectAttachmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to linked re-applies the single-feature-library rule. Every property
            // change refreshes SystemConnectViewParameter, since that view copies values from the
            // project config.
            if (e.PropertyName == nameof(FileAttachment.IsLinked) &&
                sender is FileAttachment fa &&
                fa.IsLinked == true)
            {
                this.EnsureZeroOrOneLinkedFeatureLibrary();
            }
            this.RaisePropertyChanged(nameof(SystemConnectViewParameter));
        }

        private void ProjectFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset is ignored, and so is every action other than Add.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                (e.NewItems == null ? Array.Empty<FileAttachment>() : e.NewItems.Cast<FileAttachment>().ToArray())
                    .ForEach(a =>
                    {
                        a.PropertyChanged += this.ProjectAttachmentPropertyChanged;
                        // An existing linked state is kept. For a linkable extension with no state
                        // yet, new files (Id 0) start linked and stored ones start unlinked. Other
                        // extensions stay null.
                        if (a.IsLinked == null)
                        {
                            if (Config.FeatureCodeExtensions.Any(xx => xx.Equals(a.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                            Config.LinkedFileExtensions.Any(xx => xx.Equals(a.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                            Config.MapLayerExtensions.Any(xx => xx.Equals(a.Extension, StringComparison.InvariantCultureIgnoreCase)))
                            { a.IsLinked = a.Id == 0; }
                        }
                    });

                EnsureZeroOrOneLinkedFeatureLibrary();
            }
        }

        /// <summary>
        /// Among feature-code files, only the linked one with the latest EditUtc stays linked. All
        /// others, including ones whose state was null, are set to false. If none is linked, all
        /// become false, because comparing each file with a null lastSelected gives false. Example:
        /// A linked and edited at 10:00, B linked at 11:00, C unset: B stays linked, A and C become
        /// false.
        /// </summary>
        private void EnsureZeroOrOneLinkedFeatureLibrary()
        {
            var featureLibs = this.ProjectFilesSelector.Files
                .Where(ff => Config.FeatureCodeExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                .ToArray();
            if (featureLibs.Any())
            {
                FileAttachment lastSelected = null;
                var linkedFiles = featureLibs.Where(ff => ff.IsLinked == true);
                if (linkedFiles.Any())
                {
                    lastSelected = linkedFiles.MaxBy(ff => ff.EditUtc);
                }
                featureLibs.ForEach(fxl => fxl.IsLinked = fxl.Equals(lastSelected) ? lastSelected.IsLinked : false);
            }
        }

        public async Task HandleAddAsync(IFileAttachmentSelector receivingAttachmentSelector, FileAttachment fileAttachment)
        {
            // Nothing is added unless a project is open or an interim project path is set.
            if (this.ProjectIsOpen == false && aos.IntermCurrentProjectPath == null)
            {
                return;
            }

            // The resolver is handed both selectors so it can check the new file against job and
            // project files.
            this.fileConflictResolver.Host = this.Host;
            this.fileConflictResolver.JobFileAttachmentSelector = JobFilesSelector;
            this.fileConflictResolver.ProjectFileAttachmentSelector = this.ProjectFilesSelector;
            
            await this.fileConflictResolver.AddWithConflictResolution(fileAttachment, receivingAttachmentSelector).ContinueWith(t =>
             {
                 t.LogErrors(aot, "Problem adding attachment");
                 // Merged without duplicates. With Shares {5:[1]} and a result of {5:[1,2],
                 // 7:[3]}, Shares becomes {5:[1,2], 7:[3]}.
                 Dictionary<long, List<long>> tempShares = t.Result;
                 if (tempShares!=null && tempShares.Any() && this.Shares != null)
                 {
                     tempShares.ForEach((k, v) =>
                     {
                         if (!this.Shares.ContainsKey(k))
                         {
                             this.Shares.Add(k, new List<long>());
                         }

                         v.ForEach(val =>
                         {
                             if(!this.Shares[k].Contains(val))
                             this.Shares[k].Add(val);
                         });
                     });
                 }
             });
        }
    }
}
