/*
 * Backs a project-setup screen that shows the project's Connect folder tree and its configuration
 * and system files. From that screen the user can tag files as project references, delete files,
 * create folders and add files through pickers or drag and drop. Load reads the reference lists
 * stored in project attributes and lets ConnectFilesDataFetcher sort the root folder into project,
 * system and configuration files. It then builds the UI trees and publishes ConnectViewParameter
 * and SystemViewParameter, each a configuration plus the link, select and delete callbacks.
 * Linking collects pending files in tagchange, which UpdateProjectAttribute writes out and clears,
 * and deleting ends with a full Load. Showload is the shared busy flag that stops a second link
 * from starting while one is running.
 */
namespace Seltevel.Attachments
{
    using Seltevel.ConnectAPI;
    using Seltevel.OtherAPIs;
    using Seltevel.ProjectSetup;
    using Seltevel.Utils;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using Brimeto.Connect.Data;
    using Fusion;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Seltevel.Common;
    using Brimeto.Connect.Data.Models;
    using Brimeto.Connect.Data.Sync;
    using System.Threading;

    /// <summary>
    /// Members used here without a declaration, such as Host, aos, aot, fileSync, SaveProgress,
    /// GetProjectAttribute, SetProjectAttribute and DeleteFiles, are not defined in this
    /// non-partial class, so they come from ProjectSetupReferenceViewModel or from extensions.
    /// </summary>
    public class ConnectFilesAttachmentViewModel : ProjectSetupReferenceViewModel
    {
        /// <summary>
        /// Supplies RootFolder once LoadConnectFolders has run; it stays unset in the designer
        /// constructor, so Load must not run on that path.
        /// </summary>
        private readonly Seltevel.ProjectSetup.IProjectFoldersClient projectClient;
        // Used to store all project files temporarily to resolve all linked files.
        private List<FileAttachment> AllProjectFiles = new List<FileAttachment>();

        /// <summary>
        /// UI wrappers for SystemFiles, each marked IsLinkable; rebuilt on every Load and copied
        /// into SystemViewParameter's FileSetCollection.
        /// </summary>
        private List<ConnectFilesUI> SystemconnectFilesUI { get; set; } = new List<ConnectFilesUI>();
        /// <summary>
        /// Cleared at the start of Load, then replaced by the out argument of
        /// GetAllProjectRelatedFiles.
        /// </summary>
        private List<ConnectFiles> SystemFiles = new List<ConnectFiles>();
        /// <summary>
        /// Configuration-folder files that Load inserts into ConnectFilesDisplay one by one;
        /// replaced by an out argument on each Load.
        /// </summary>
        private List<ConnectFiles> configurationFiles = new List<ConnectFiles>();
        /// <summary>
        /// Readonly and refilled in place, because the same instance goes to
        /// ConnectUIOptions.ProjFiles and is also used to set isProjectFile by matching Id.
        /// </summary>
        private readonly List<FileAttachment> ProjectFiles = new List<FileAttachment>();
        /// <summary>
        /// Pipeline, stylesheet and job template lists are replaced from project attributes on each
        /// load and combined into the list handed to GetAllProjectRelatedFiles.
        /// </summary>
        private List<FileAttachment> PipelineFiles = new List<FileAttachment>();
        private List<FileAttachment> StyleSheetFiles = new List<FileAttachment>();
        private List<FileAttachment> JobTemplateFiles = new List<FileAttachment>();
        /// <summary>
        /// Files waiting to be tagged; each link click adds one, and UpdateProjectAttribute clears
        /// the list after it has processed it.
        /// </summary>
        private readonly List<FileAttachment> tagchange = new List<FileAttachment>();
        /// <summary>
        /// Backing field for Showload; OnLinkingProjectFiles reads the field directly as its
        /// re-entry guard.
        /// </summary>
        private bool showload = false;
        /// <summary>
        /// Format string whose {0} receives the comma-separated Config.SystemFiles in
        /// SystemToolTip.
        /// </summary>
        public string systemTooltip;
        private ConnectAttachmentConfig projectConnectAttachmentConfig;
        private ConnectFilesUI ConnectFilesDisplay { get; set; }
        private IFileAttachmentSelector fileAttachmentSelector;
        /// <summary>
        /// Start location for the pickers in AddAttachment, set to the Personal folder the first
        /// time and to the first chosen path after that.
        /// </summary>
        private string initialDirectory;
        /// <summary>
        /// Busy indicator for the view, set true for the length of a link or delete operation;
        /// callers also raise its change explicitly after resetting it.
        /// </summary>
        public bool Showload
        {
            get { return this.showload; }
            set { SetValue(ref this.showload, value); }
        }

        #region Properties
        /// <summary>
        /// False when there is no selector or the selector is not editing; raised again whenever
        /// the selector reports an IsEditing change or is replaced.
        /// </summary>
        public bool IsEditing
        {
            get { return this.FileAttachmentSelector?.IsEditing == true; }
        }

        /// <summary>
        /// Example: with systemTooltip "Allowed: {0}" and Config.SystemFiles holding "a" and "b",
        /// the result is "Allowed: a, b".
        /// </summary>
        public string SystemToolTip
        {
            get
            {
                return string.Format(this.systemTooltip, string.Join(", ", Config.SystemFiles.ToArray()));
            }
        }

        /// <summary>
        /// A plain auto property, so OnSelectingFolderPath announces its changes itself.
        /// </summary>
        public bool CanShowAddFile { get; set; }
        /// <summary>
        /// Last writable folder the user picked, passed to the new-folder dialog; picking a file or
        /// read-only item leaves it unchanged.
        /// </summary>
        private ConnectFilesUI SelectedFolder { get; set; }

        /// <summary>
        /// Configuration for the main tree; replaced with a fully filled one at the end of each
        /// Load.
        /// </summary>
        public ConnectAttachmentConfig ProjectConnectAttachmentConfig
        {
            get { return this.projectConnectAttachmentConfig; }
            set { SetValue(ref this.projectConnectAttachmentConfig, value); }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Designer-only path: creates an editing selector but no project client, so nothing is
        /// loaded.
        /// </summary>
        [Obsolete("for designer")]
        public ConnectFilesAttachmentViewModel()
        {
            this.FileAttachmentSelector = new FileAttachmentSelector() { IsEditing = true };
        }
        /// <summary>
        /// Load is started but not awaited, so the constructor returns once Load reaches its first
        /// incomplete await and the rest finishes asynchronously.
        /// </summary>
        public ConnectFilesAttachmentViewModel(ILogger logger, IApplicationState applicationState, IAttributesClient attributesClient, 
            ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient,
            ICoordinatesApiClient coordinateAPIClient, ICombinedDataGridSerializer cdgSerializer, ITodoSync todoSync, IFileSynchronizer fileSync, 
            IFileConflictResolver fileConflictResolver, IProjectFoldersClient projectFolderClient) 
            : base(applicationState, attributesClient, logger, todoSync, fileSync, jobConverterClient, remoteJobConverterClient, fileConflictResolver, coordinateAPIClient)
        {
            this.FileAttachmentSelector = new FileAttachmentSelector(applicationState) { IsEditing = true };
            this.projectClient = projectFolderClient;
            // An empty configuration lets bindings read ProjectConnectAttachmentConfig before Load
            // has built the real one.
            this.projectConnectAttachmentConfig = new ConnectAttachmentConfig();
            this.Showload = false;
            this.Load();
        }
        #endregion

        /// <summary>
        /// Selection callback handed to the views: a writable folder becomes the static save target
        /// shared through ProjectSetupFileBaseViewModel.PathToSave. Any parameter that is not a
        /// ConnectFilesUI is ignored.
        /// </summary>
        public void OnSelectingFolderPath(object parameter)
        {
            if (parameter is ConnectFilesUI selectedPath)
            {
                if (selectedPath.IsFolder && !selectedPath.ReadOnly)
                {
                    this.CanShowAddFile = true;
                    ProjectSetupFileBaseViewModel.PathToSave = selectedPath.Path;
                    this.SelectedFolder = selectedPath;
                }
                else
                {
                    this.CanShowAddFile = false;
                    // Files and read-only folders send the save target back to the Configuration
                    // folder and hide the add-file option.
                    ProjectSetupFileBaseViewModel.PathToSave = "Configuration";
                }

                this.RaisePropertyChanged(nameof(this.CanShowAddFile));
            }
        }
        /// <summary>
        /// Rebuilds all file state in a fixed order: referenced files from attributes first, then
        /// the fetcher's split of the root folder, then the display tree, then system files, then
        /// the configuration and notifications.
        /// </summary>
        public async Task Load()
        {
            this.SystemFiles.Clear();
            this.SystemconnectFilesUI.Clear();
            this.AllProjectFiles.Clear();
            this.configurationFiles.Clear();
            // The folders must be loaded before RootFolder is read on the next lines.
            this.projectClient.LoadConnectFolders(new List<FileAttachment>());
            // Provisional display; the result of GetConnectUI below replaces it.
            this.ConnectFilesDisplay = new ConnectFilesUI(this.projectClient.RootFolder, false, false,false);
            // Must finish before droppedList and options are built, since it fills the pipeline,
            // stylesheet, template and ProjectFiles lists those steps read.
            await GetProjectReferencedFiles();
            List<FileAttachment> droppedList = new List<FileAttachment>();
            droppedList.AddRange(PipelineFiles);
            droppedList.AddRange(JobTemplateFiles);
            droppedList.AddRange(StyleSheetFiles);
            ConnectFilesDataFetcher.GetAllProjectRelatedFiles(this.projectClient.RootFolder, droppedList, out this.AllProjectFiles, out this.SystemFiles, out this.configurationFiles);
            ConnectUIOptions options = new ConnectUIOptions() { temp = this.projectClient.RootFolder, 
                ProjFiles = this.ProjectFiles, canPairMapFiles = false, canLinkAllFiles = true
            };
            List<ConnectFilesUI> supportFiles;
            this.ConnectFilesDisplay = ConnectFilesDataFetcher.GetConnectUI(options, out supportFiles);
            // Collects the names of configuration files that could not be inserted, one per line,
            // for a single dialog.
            string discardedfiles = string.Empty;
            this.configurationFiles.ForEach(f => //Insert Configuration folder files to ConnectFilesDisplay
            {
                bool isProjectFile = ProjectFiles.Any(k => k.Id == f.ID);
                // A file is listed only when it is displayable and the insertion returns false;
                // the dialog text treats these as duplicates of root-folder files. Files that fail
                // CanDisplay are skipped without a message.
                if (ConnectFilesDataFetcher.CanDisplay(f) && !ConnectFilesDisplay.InsertNewFilesOrFoldersInConnect(new string[] { }, new ConnectFilesUI(f, isProjectFile, false, false), 0, new List<FileAttachment>(), this.Host, true))
                {
                    discardedfiles += f.DisplayName + "\n";
                }
            });
            // The dialog is shown through the application dispatcher, because Load can resume
            // after its awaits on a thread other than the UI thread.
            if (!string.IsNullOrEmpty(discardedfiles))
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    this.Host?.UI.ShowMessageDialog("The below file(s) are duplicated in Configuration folder from root folder. Please clear those duplicate files in Configuration folder.\n" +
                        discardedfiles, null, null, null, null, null);
                });

            // Wraps each system file as linkable and flags it as a project file when its ID
            // matches any ProjectFiles Id.
            this.SystemFiles.ForEach(f => //Collect System Files
            {
                bool isProjectFile = this.ProjectFiles.Any(k => k.Id == f.ID);
                this.SystemconnectFilesUI.Add(new ConnectFilesUI(f, isProjectFile, false, false) { IsLinkable = true });
            });
            // The same ConnectFilesDisplay instance is both FileSet and the only item of
            // FileSetCollection.
            this.ProjectConnectAttachmentConfig = new ConnectAttachmentConfig
            {
                ConnectViewType = ConnectViewType.FolderAndFiles,
                CanShowLinks = true,
                RestrictFolders = new List<string> { "Pipelines", "Configuration" },
                FileSet = ConnectFilesDisplay,
                FileSetCollection = new ObservableCollection<ConnectFilesUI>() { ConnectFilesDisplay },
                IsJobRelated = false,
            };
            // Both parameter getters build new lists on every read, so raising these makes the
            // views fetch the new trees.
            RaisePropertyChanged(nameof(ConnectViewParameter));
            RaisePropertyChanged(nameof(SystemViewParameter));
        }

        /// <summary>
        /// Reads each tag's attribute as a comma-separated list of storage identifiers and resolves
        /// them to attachments through Load(params string[]).
        /// </summary>
        protected async Task GetProjectReferencedFiles()
        {
            string sProjRef = await GetProjectAttribute(SettingsData.ProjectReferenceFilesTag);
            string sPsplRef = await GetProjectAttribute(SettingsData.PipelinesReferenceFilesTag);
            string sStyle = await GetProjectAttribute(SettingsData.JobStyleSheets);
            // Only the template value is turned into an empty string; the other values may stay
            // null, and Load then returns an empty list for them.
            string sTemplate = await GetProjectAttribute(SettingsData.JobTemplateFileTag) ?? string.Empty;
            this.PipelineFiles = this.Load(sPsplRef?.Split(','));
            this.StyleSheetFiles = this.Load(sStyle?.Split(','));
            this.JobTemplateFiles = this.Load(sTemplate?.Split(','));
            // Pipeline references are removed from the project references, and Except also drops
            // repeats. Example: sProjRef "a,b,a,c" and sPsplRef "b" give a, c; with an empty
            // sPsplRef the full split "a,b,a,c" is kept.
            var fileDeps = string.IsNullOrEmpty(sPsplRef) ? sProjRef?.Split(',') : sProjRef?.Split(',')?.Except(sPsplRef?.Split(','));

            //Get if any tags for Data File linking to Project
            string datafile = await GetProjectAttribute(SettingsData.FeatureCodeLibrary);

            //Get if any tags of WMS Collection file for Linking to Project
            string wmsLibrary = await GetProjectAttribute(SettingsData.WebMapService);

            //Get if any tags for coordinate system file
            string coordinateSystemFiles = await GetProjectAttribute(SettingsData.CoordinateSystemFileTag);

            // Pulls remote changes before storage is read below, so the lookups see the synced
            // files.
            if (fileSync != null)
                await fileSync.PullAsync(Host, CancellationToken.None);

            // Cleared in place rather than replaced, because the field is readonly and shared with
            // the UI options.
            this.ProjectFiles.Clear();
            this.ProjectFiles.AddRange(this.Load(fileDeps?.ToArray()));
            this.ProjectFiles.AddRange(this.Load(datafile?.Split(',')));
            this.ProjectFiles.AddRange(this.Load(wmsLibrary?.Split(',')));
            this.ProjectFiles.AddRange(this.Load(coordinateSystemFiles?.Split(',')));

            // A file whose extension matches any coordinate system extension, ignoring case, is
            // hidden and cannot be unlinked. Every loaded file starts with IsLinked false.
            this.ProjectFiles.ForEach(ff =>
            {
                ff.IsHidden = Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase));
                ff.IsLinked = false;
                ff.CanUnlink = !Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase));
            } );
        }
        /// <summary>
        /// Resolves identifiers through a Storage opened on the current project path. Null or empty
        /// input returns an empty list without opening storage; blank identifiers, unknown
        /// identifiers and files with Deleted status are skipped.
        /// </summary>
        public List<FileAttachment> Load(params string[] identifiers)
        {
            var attachments = new List<FileAttachment>();
            if (identifiers != null && identifiers.Any())
            {
                using (var storage = new Storage(this.aos?.CurrentProjectPath, null))
                {
                    foreach (var identifier in identifiers)
                    {
                        if (!string.IsNullOrEmpty(identifier))
                        {
                            var file = storage.Files.Get(identifier);
                            if (file != null && file.GetStatus() != LocalFileStatus.Deleted)
                            {
                                attachments.Add(new FileAttachment(file));
                            }
                        }
                    }
                }
            }
            return attachments;
        }

        //Project Reference Files

        public async Task OnLinkingProjectFiles(object parameter)
        {
            // A link started while another is still in progress is dropped, not queued.
            if (this.showload)
            {
                return;
            }
            if (parameter is ConnectFilesUI files)
            {
                this.Showload = true;
                // The clicked item's Connect file is added to the pending list with any files
                // still left there from earlier.
                var tagToadd = new FileAttachment(files.GetConnectFiles());
                this.tagchange.Add(tagToadd);
                //If a file is selected with Geotag after deattaching the tag, datafile tag is added again to the file.
                IEnumerable<FileAttachment> dataAttachments = this.tagchange.Where(ff => ff.IsAvailable && Config.FeatureCodeExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)));
                // Pending files that are available and have a feature code extension get the
                // FeatureCodeLibrary tag.
                IEnumerable<ProjectBaseViewModel.TaggedFile> dataFiles = dataAttachments
                    ?.Select(aa => new ProjectBaseViewModel.TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new[] { new SettingsData() { ConnectTag = SettingsData.FeatureCodeLibrary, MultiFile = true } } });
                //If a file is selected with WMS tag after deattaching the tag, WMS tag is added again to the file.
                FileAttachment[] wmsFiles = this.tagchange?.Where(ff => Config.WebMapServiceExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                    ?.ToArray();
                // Pending files with a web map service extension get the WebMapService tag.
                var wmsTaggedFiles = wmsFiles.Select(aa => new ProjectBaseViewModel.TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new[] { new SettingsData() { ConnectTag = SettingsData.WebMapService, MultiFile = true } } });
                // Pending files with a coordinate system extension get the
                // CoordinateSystemFileTag.
                FileAttachment[] coordinatesystemFiles = this.tagchange?.Where(ff => Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                    ?.ToArray();
                // One shared setting instance is used for every file that falls through to the
                // generic project reference tag.
                var refTagSetting = new SettingsData() { MultiFile = true, ConnectTag = SettingsData.ProjectReferenceFilesTag };
                // Whatever is left gets the project reference tag. For example, a feature code
                // file that is not IsAvailable lands here, because only available ones were taken
                // as data files.
                var otherFiles = this.tagchange.Except(dataAttachments).Except(coordinatesystemFiles).Except(wmsFiles)?.Select(aa => new ProjectBaseViewModel.TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new[] { refTagSetting } });
                var coordFiles = coordinatesystemFiles.Select(aa => new ProjectBaseViewModel.TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new[] { new SettingsData() { ConnectTag = SettingsData.CoordinateSystemFileTag, MultiFile = true } } });
                // Lists are joined in the order data, other, coordinate system, WMS, which is the
                // order their attributes are written.
                IEnumerable<ProjectBaseViewModel.TaggedFile> taggedFiles = dataFiles.Concat(otherFiles).Concat(coordFiles).Concat(wmsTaggedFiles);
                // The continuation is awaited, so Showload is reset only after the error dialog or
                // the toggle has run.
                await UpdateProjectAttribute(taggedFiles).ContinueWith(t =>
                    {
                        // On failure the item's reference flag is left unchanged, and the error is
                        // shown and logged on the dispatcher thread.
                        if (t.IsFaulted)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.Host.UI.ShowMessageDialog("Unexpected error in attributing the file. Please try again later");
                                aot.Error("Error in Attributing file - Project Reference", t.Exception);
                            });
                            return;
                        }
                        // Flips the display flag instead of setting it, so each successful call
                        // inverts the item's current state.
                        files.IsProjectReferenced = !files.IsProjectReferenced;
                        RaisePropertyChanged(nameof(ProjectConnectAttachmentConfig));
                        RaisePropertyChanged(nameof(SystemconnectFilesUI));
                    });
                this.Showload = false;
                this.RaisePropertyChanged(nameof(this.Showload));
            }
        }

        /// <summary>
        /// Deletes after the user confirms. The dialog returns the key of the pressed button, and
        /// only "TC.Common.Delete" goes on to delete and then reload the whole view.
        /// </summary>
        public async Task OnDeletingProjectFiles(object parameter)
        {
            if (parameter is ConnectFilesUI selectedItem)
            {
                try
                {
                    List<FileAttachment> deletefiles = new List<FileAttachment>();
                    deletefiles.Add(new FileAttachment(selectedItem.GetConnectFiles()));
                    if (this.Host.UI.ShowMessageDialog(string.Format(this.Host.UI.GetLocalizedText("TC.Common.DeleteFileConfirmation"), selectedItem.DisplayName), this.Host.UI.GetLocalizedText("TC.Common.DeleteFile"), "Geometry.Alert", new string[] { "TC.Common.Delete", "TC.Common.Cancel" }, "TC.Common.Delete", "TC.Common.Cancel")
                        .Equals("TC.Common.Delete"))
                    {
                        this.Showload = true;
                        await this.DeleteFiles(deletefiles);
                        // A progress message covers the reload; the continuation logs any load
                        // error and clears the progress afterwards.
                        this.SaveProgress = new Progress();
                        this.SaveProgress.Report("Loading Project Files...");
                        await this.Load().ContinueWith(t =>
                        {
                            t.LogErrors(this.aot, "Unexpected error loading project file");
                            this.SaveProgress = null;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the dialog, the delete or the reload are reported with the
                    // exception message and logged.
                    this.Host.UI.ShowMessageDialog("There was an unexpected error deleting the file. " + ex.Message, "Unexpected Error");
                    this.aot.Error("Unable to delete the file", ex);
                }
                finally
                {
                    // Runs even when the user cancels, so the busy flag never stays set.
                    this.Showload = false;
                    this.RaisePropertyChanged(nameof(this.Showload));
                }
            }
        }

        /// <summary>
        /// Writes each tagged file's settings as project attributes, keyed by the store file's
        /// Identifier.
        /// </summary>
        private async Task UpdateProjectAttribute(IEnumerable<ProjectBaseViewModel.TaggedFile> taggedFiles)
        {
            List<SettingsData> changedSettings = new List<SettingsData>();
            using (var storage = new Storage(this.aos.CurrentProjectPath, null))
            {
                // Files without a positive local id are skipped, since they cannot be looked up in
                // storage.
                foreach (var file in taggedFiles.Where(ff => ff.StoreFileLocalId > 0L))
                {
                    var storeFile = storage.Files.Get(file.StoreFileLocalId);
                    if (storeFile != null)
                    {
                        if (Guid.TryParse(storeFile.Identifier, out _))
                        {
                            this.aot.Warn($"Skipping file add due to absence of valid Identifier. Name={storeFile.Name}, Identifier={storeFile.Identifier}");
                            continue;
                        }
                        foreach (var setting in file.Settings)
                            await this.SetProjectAttribute(setting.ConnectTag, storeFile.Identifier, setting.MultiFile, true);
                        changedSettings.AddRange(file.Settings);
                    }
                }
                // Emptying the pending list means the next link click starts from just its own
                // file.
                this.tagchange.Clear();
            }
        }

        /// <summary>
        /// Built new on each read; the positions are fixed as configuration, link callback,
        /// selection callback and delete callback, and SystemViewParameter keeps the same order.
        /// </summary>
        public List<object> ConnectViewParameter
        {
            get
            {
                return new List<object>
                {
                    this.ProjectConnectAttachmentConfig,
                    (Func<object, Task>)this.OnLinkingProjectFiles,
                    (Action<object>)this.OnSelectingFolderPath,
                    (Func<object, Task>)this.OnDeletingProjectFiles
                };
            }
        }

        /// <summary>
        /// Creates a new configuration on every read, rooted at "Configuration", whose collection
        /// is a snapshot of SystemconnectFilesUI, so later changes show only after this property is
        /// raised again.
        /// </summary>
        public List<object> SystemViewParameter
        {
            get
            {
                ConnectAttachmentConfig config = new ConnectAttachmentConfig
                {
                    ConnectViewType = ConnectViewType.FolderAndFiles,
                    CanShowLinks = true,
                    RestrictFolders = new List<string> { "Pipelines", "Configuration" },
                    RootFolderDisplay = "Configuration",
                    FileSet = this.ConnectFilesDisplay,
                    FileSetCollection = new ObservableCollection<ConnectFilesUI>(this.SystemconnectFilesUI),
                    IsJobRelated = false
                };
                return new List<object>

                {
                    config,
                    (Func<object, Task>)this.OnLinkingProjectFiles,
                    (Action<object>)this.OnSelectingFolderPath,
                    (Func<object, Task>)this.OnDeletingProjectFiles
                };
            }
        }

        #region FILE SELECTORS

        /// <summary>
        /// Detaches both handlers from the previous selector before swapping, attaches them to the
        /// new one, and always raises IsEditing.
        /// </summary>
        public IFileAttachmentSelector FileAttachmentSelector
        {
            get { return this.fileAttachmentSelector; }
            set
            {
                if (this.fileAttachmentSelector != null)
                {
                    this.fileAttachmentSelector.PropertyChanged -= this.FileAttachmentSelector_PropertyChanged;
                    this.fileAttachmentSelector.FilesChanged -= this.Files_CollectionChanged;
                }

                if (this.SetValue(ref this.fileAttachmentSelector, value))
                {
                    if (this.fileAttachmentSelector != null)
                    {
                        this.fileAttachmentSelector.FilesChanged += this.Files_CollectionChanged;
                        this.fileAttachmentSelector.PropertyChanged += this.FileAttachmentSelector_PropertyChanged;
                    }
                }

                this.RaisePropertyChanged(nameof(this.IsEditing));
            }
        }

        /// <summary>
        /// Passed to every FileAttachmentSelector.Add call; it stays null unless a caller sets it.
        /// </summary>
        public IFileAdditionHandler FileAdditionHandler { get; set; }

        /// <summary>
        /// Turns selector changes into changes of this view model's IsEditing and
        /// FileTypesDescription.
        /// </summary>
        private void FileAttachmentSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IFileAttachmentSelector.IsEditing))
            {
                this.RaisePropertyChanged(nameof(this.IsEditing));
                this.RaisePropertyChanged(nameof(this.FileTypesDescription));
            }
            else if (e.PropertyName == nameof(this.FileTypesDescription))
            {
                this.RaisePropertyChanged(nameof(this.FileTypesDescription));
            }
        }

        /// <summary>
        /// Any change to the selector's files can change whether FileTypesDescription shows a hint.
        /// </summary>
        private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(this.FileTypesDescription));
        }

        /// <summary>
        /// Empty without a selector, when files are already attached or when not editing; otherwise
        /// the selector's own description, or the default prompt when that is empty.
        /// </summary>
        public string FileTypesDescription
        {
            get
            {
                if (this.FileAttachmentSelector == null)
                    return string.Empty;

                if (this.FileAttachmentSelector.Files.Count > 0 || !this.FileAttachmentSelector.IsEditing)
                    return string.Empty; // Do not provide additional info if there are attachments already, or it is read only

                if (!string.IsNullOrEmpty(this.FileAttachmentSelector.AttachmentsDescription))
                    return this.FileAttachmentSelector.AttachmentsDescription;

                return "Drop files here, or click to browse";
            }
        }

        [CommandHandler]
        public void AddFolderInConnect()
        {
            if (this.Host.UI.ShowDialog("Jobs.NewFolderDialogue", this.SelectedFolder) != null)
            {
                this.Load();
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public void AddAttachment(object param)
        {
            if (this.initialDirectory == null)
            {
                this.initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            IEnumerable<string> pathsToAdd = null;
            try
            {
                if (param == null || param as string == this.Host.UI.GetLocalizedText("FileTree.AddFiles"))
                {
                    pathsToAdd = this.Host.UI.ShowOpenFilePickerDialog(this.Host.UI.GetLocalizedText("FileTree.AddFiles"), this.initialDirectory, null, true, this.FileAttachmentSelector.FileTypes.ToArray());
                }
                else
                {
                    var folder = this.Host.UI.ShowFolderPickerDialog(this.Host.UI.GetLocalizedText("FileTree.AddFolder"), this.initialDirectory);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        // A chosen folder contributes every file below it, in all subfolders, with
                        // no extension filter at this point.
                        pathsToAdd = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                    }
                }
            }
            catch (Exception e)
            {
                // After a picker failure the error is logged and shown, and pathsToAdd stays null,
                // so the method returns below.
                this.aot.Error("Failed to open file picker dialog", e);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    return this.Host.UI.ShowMessageDialog("There was an unexpected problem with the File Open dialog. Please try again, and if the problem persists, try dragging and dropping the file instead.", "File Open Dialog Error", "Geometry.Alert");
                });
            }

            if (pathsToAdd == null || !pathsToAdd.Any())
            {
                return;
            }

            // Stores the full path of the first chosen entry as the next picker start location.
            this.initialDirectory = Path.GetFullPath(pathsToAdd.First());

            foreach (var path in pathsToAdd)
            {
                this.DoAddWithChecks(path);
            }
        }

        /// <summary>
        /// Returns Copy when at least one dragged path qualifies. A path qualifies when the
        /// selector is editing or a file of that name is already attached (ignoring case), and its
        /// extension is allowed or no extensions are configured. Example: allowed {"csv"} and
        /// "Data.CSV" give "csv", so Copy.
        /// </summary>
        public DragDropEffects DoDragOver(System.Windows.DragEventArgs dragEventArgs)
        {
            var fileLocalIds = this.GetDropFiles(dragEventArgs?.Data);

            var validExtensions = this.FileAttachmentSelector.FileTypes.SelectMany(tt => tt.Extensions);
            var existingFileNames = this.FileAttachmentSelector.Files.Select(ff => ff.Name.ToLowerInvariant()).ToArray();
            if (!fileLocalIds.Any(filePath =>
            {
                var ext = Path.GetExtension(filePath).ToLowerInvariant().TrimStart('.');

                return (this.FileAttachmentSelector.IsEditing || existingFileNames.Contains(Path.GetFileName(filePath).ToLowerInvariant()))
                    && ext != null
                    && (validExtensions == null || !validExtensions.Any() || validExtensions.Contains(ext));
            }))
            {
                // Drag active, but ext not allowed
                return DragDropEffects.None;
            }

            return DragDropEffects.Copy;
        }

        /// <summary>
        /// Every dropped path goes through DoAddWithChecks; the checks from DoDragOver are not
        /// repeated here.
        /// </summary>
        public void DoDrop(System.Windows.DragEventArgs dragEventArgs)
        {
            if (dragEventArgs?.Data != null)
            {
                var dropFiles = this.GetDropFiles(dragEventArgs?.Data);
                foreach (var path in dropFiles)
                {
                    this.DoAddWithChecks(path);
                }
            }
        }

        /// <summary>
        /// Lazy iterator that yields FileDrop data given as one string or a string array; any other
        /// format yields nothing.
        /// </summary>
        private IEnumerable<string> GetDropFiles(System.Windows.IDataObject data)
        {
            if (data != null && data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                var drag = data.GetData(System.Windows.DataFormats.FileDrop);

                if (drag is string singleFile)
                {
                    yield return singleFile;
                }
                else if (drag is string[] multipleFile)
                {
                    foreach (var file in multipleFile)
                    {
                        yield return file;
                    }
                }
            }
        }

        /// <summary>
        /// Blank paths are ignored. A locked file (IOException) is logged and shown to the user,
        /// and any other failure is only logged, so one bad path does not stop the rest of a batch.
        /// </summary>
        private void DoAddWithChecks(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                this.FileAttachmentSelector.Add(this.FileAdditionHandler, new FileAttachment(path));
            }
            catch (IOException)
            {
                this.aot.Info("Failed to add file at '" + path + "' due to lack of permission");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    return this.Host.UI.ShowMessageDialog("Unable to add file " + Path.GetFileName(path) + " because another process has the file locked.", "File Open Dialog Error", "Geometry.Alert");
                });
            }
            catch (Exception e)
            {
                this.aot.Error("Failed to add file at '" + path + "' due to unexpected error", e);
            }
        }

        #endregion FILE SELECTORS
    }
}
