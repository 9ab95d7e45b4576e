/*
 * Edits an existing job for rework. It loads the job from the job service and shows the project's
 * Connect folder tree with the job's linked files marked. The user can link or unlink files, add
 * local files into a chosen folder, change assignees and write a comment. Initialize runs DoInit
 * in the background, which fetches the job, fills the assignees and builds the Connect view
 * through ConstructConnectConfig. SaveAndClose uploads the collected files, then SaveJob writes
 * assignees, linkedFiles and comments onto a freshly fetched copy of the job. Job must be set
 * before Initialize, because DoInit and InitAssignees read it.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.Common.JobService;
using Seltevel.Common.JobService.Response;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.ProjectSetup;
using Seltevel.Team;
using Fusion;
using Fusion.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;
using Common = Seltevel.Common;

namespace Seltevel.Jobs
{
    public class ReworkJobViewModel : JobBaseViewModel, IFileAdditionHandler
    {

        private readonly IFileConflictResolver fileConflictResolver;
        /// <summary>
        /// SaveJob reads only whether this has entries: if it does, a file pull through fileSync
        /// follows the job update.
        /// </summary>
        private readonly ConcurrentDictionary<FileAttachment, int> jobFileUpdates = new ConcurrentDictionary<FileAttachment, int>();
        /// <summary>
        /// The current link selection. ConstructConnectConfig fills it, OnLinkingConnectItem
        /// toggles items in and out, and UpdateJobLinkedFiles turns it into the list that is saved.
        /// </summary>
        private List<ConnectFilesUI> LinkedFilesUI = new List<ConnectFilesUI>();
        /// <summary>
        /// Holds the files named in the job's linkedFiles attribute while the Connect view is
        /// built. ConstructConnectConfig empties it afterwards, and UpdateJobLinkedFiles refills it
        /// from LinkedFilesUI at save time.
        /// </summary>
        private readonly List<FileAttachment> LinkedFiles = new List<FileAttachment>();
        public List<FileAttachment> jobFiles = new List<FileAttachment>();
        public List<FileAttachment> projectFiles = new List<FileAttachment>();
        private IJobServiceClient jobServiceClient;

        public IPrincipalCollection Assignees { get; set; } = new AssigneeCollection() { IsEditing = true };
        private bool isBusy;

        private readonly List<FileAttachment> ProjectRefFiles = new List<FileAttachment>();
        private List<FileAttachment> AllProjectFiles = new List<FileAttachment>();
        private JobItemResponse jobFromJS;
        private List<Seltevel.ProjectSetup.ConnectFiles> SystemFiles = new List<Seltevel.ProjectSetup.ConnectFiles>();
        private List<Seltevel.ProjectSetup.ConnectFiles> configurationFiles = new List<Seltevel.ProjectSetup.ConnectFiles>();
        /// <summary>
        /// Files picked through AddAttachment in this session; SaveAndClose merges them into the
        /// upload set.
        /// </summary>
        private readonly List<FileAttachment> NewFilesList = new List<FileAttachment>();
        /// <summary>
        /// Filled from GetRemovableFiles in ConstructConnectConfig; CanDisplay hides any
        /// configuration file whose ID appears here.
        /// </summary>
        public List<FileAttachment> RemovableFiles = new List<FileAttachment>();

        /// <summary>
        /// The assignees as loaded by InitAssignees; Principals_CollectionChanged compares the live
        /// list against it by Id.
        /// </summary>
        private List<Person> initialAssignees = new List<Person>();
        public IProjectFoldersClient projectClient1;


        [Obsolete("For xaml designer")]
        public ReworkJobViewModel()
        {
        }
        /// <summary>
        /// Subscribes to assignee changes and sets up the project file picker filters. It also
        /// decides IsAdmin from the current user's stored role. Data loading waits for Initialize.
        /// </summary>
        public ReworkJobViewModel(ILogger logger, IApplicationState applicationState, ITodoSync todoSync, IAttributesClient attributesClient, ILocalJobConverterClient jobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient, IFileSynchronizer fileSync, IFileConflictResolver fileConflictResolver, IProjectFoldersClient projectFoldersClient,
            IJobServiceClient jobServiceClient, ICoordinatesApiClient coordinatesApiClient) : base(applicationState, attributesClient, jobConverterClient, remoteJobConverterClient, logger,
                fileSync, todoSync, jobServiceClient, coordinatesApiClient)
        {
            this.fileConflictResolver = fileConflictResolver;
            this.Assignees.Principals.CollectionChanged += Principals_CollectionChanged;
            this.jobServiceClient = jobServiceClient;
            this.projectClient1 = projectFoldersClient;
            ProjectFilesSelector = new FileAttachmentSelector(applicationState) { IsEditing = true, CanDelete = false };
            // The "All" filter is the union of linked-file and map-layer extensions. Leading dots
            // are trimmed from every entry, so ".dxf" would be offered as "dxf".
            ProjectFilesSelector.FileTypes = new[]
            {
                new FileType("All", Config.LinkedFileExtensions.Concat(Config.MapLayerExtensions).Select(extn => extn.TrimStart('.')).ToArray()),
                new FileType("Linked Files", Config.LinkedFileExtensions.Select(extn => extn.TrimStart('.')).ToArray()),
                new FileType("Map Layers", Config.MapLayerExtensions.Select(extn => extn.TrimStart('.')).ToArray())
            };

            using (var dataStore = new Storage(applicationState?.CurrentProjectPath))
            {
                var currentPerson = dataStore.Persons.Get(dataStore.CurrentUserIdentifier);

                var currentRole = currentPerson?.Role;
                // A missing person or role becomes an empty string, so IsAdmin is false. Any
                // casing of ADMIN counts as admin.
                IsAdmin = (currentRole ?? string.Empty).Equals("ADMIN", StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public System.Windows.Window Window { get; set; }

        public bool IsBusy
        {
            get => isBusy;
            set => SetValue(ref isBusy, value);
        }

        public bool HasJobFiles { get; set; }
        public JobUIItem Job { get; set; }

        public string NewComment { get; set; }
        public IFileAttachmentSelector ProjectFilesSelector { get; set; }

        /// <summary>
        /// A new parameter object is built on every read, pairing the project selector with this
        /// instance as the handler for added files.
        /// </summary>
        public AttachmentListViewParam ProjectAttachmentListViewParam
        {
            get => new AttachmentListViewParam
            {
                Selector = ProjectFilesSelector, FileAdditionHandler = this
            };
        }

        public ConnectAttachmentConfig ProjectConnectAttachmentConfig { get; set; }

        /// <summary>
        /// A new three-item list is built on each read: the attachment config, the link-toggle
        /// callback and the folder-selection callback. DoInit raises a change for it once the
        /// config exists, so the view reads it again.
        /// </summary>
        public List<Object> ConnectViewParameter
        {
            get => new List<object>() { ProjectConnectAttachmentConfig, new Func<object, Task>(OnLinkingConnectItem), new Action<object>(OnSelectingFolder) };
        }

        public ConnectFilesUI SelectedFolder { get; set; }
        public bool IsAdmin { get; set; }
        public Func<object, Task> CurrentLinkedItemAction { get; set; }
        public Action<object> CurrentSelectedFolder { get; set; }
        public Action<object> AddCurrentFileAction { get; set; }
        /// <summary>
        /// Adding files needs an admin user and a selected item that is a folder. If nothing is
        /// selected, the result is false.
        /// </summary>
        public bool CanAddFiles
        {
            get {
                if (IsAdmin)
                {
                    return this.SelectedFolder?.IsFolder ?? false;
                }
                return false;
            }
        }

        /// <summary>
        /// Values that are null or not a ConnectFilesUI are ignored. Otherwise the selection is
        /// stored and forwarded to CurrentSelectedFolder, and CanAddFiles is re-raised because it
        /// depends on SelectedFolder.
        /// </summary>
        public void OnSelectingFolder(object selectedfolder)
        {
            if (selectedfolder != null)
            {
                if (selectedfolder is ConnectFilesUI connectFolder)
                {
                    this.SelectedFolder = connectFolder;
                    this.CurrentSelectedFolder?.Invoke(selectedfolder);
                    this.RaisePropertyChanged(nameof(CanAddFiles));
                }
            }
        }

        /// <summary>
        /// Toggles link membership for a file. If an equal item is already in LinkedFilesUI it is
        /// removed and marked unlinked; otherwise it is added and marked linked. Folders are never
        /// toggled, but ConnectFilesDisplay is re-raised in every case.
        /// </summary>
        private async Task OnLinkingConnectItem(object linkedConnectItem)
        {
            await Task.Run(() =>
            {
                if (linkedConnectItem is Seltevel.Attachments.ConnectFilesUI connectItem && !connectItem.IsFolder)
                {
                    Seltevel.Attachments.ConnectFilesUI found = this.LinkedFilesUI.FirstOrDefault(x => x.Equals(connectItem));

                    if (found == null)
                    {
                        this.LinkedFilesUI.Add(connectItem);
                        connectItem.IsLinked = true;
                    }
                    else
                    {
                        this.LinkedFilesUI.Remove(found);
                        connectItem.IsLinked = false;
                    }
                }
                this.RaisePropertyChanged(nameof(ConnectFilesDisplay));
            });
        }

        /// <summary>
        /// Lets an admin pick local files and stage them under the selected folder. System files go
        /// to Configuration instead. A name that matches a subfolder is refused with a message.
        /// SelectedFolder must be set, which CanAddFiles requires.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public void AddAttachment()
        {

            IEnumerable<string> files = null;
            var connectFilesUis = new List<Seltevel.Attachments.ConnectFilesUI>();
            try
            {
                files = Host.UI.ShowOpenFilePickerDialog(
                    Host.UI.GetLocalizedText("FileTree.AddFiles"),
                    null,
                    null,
                    true,
                    ProjectFilesSelector.FileTypes.ToArray());
            }
            catch(Exception e)
            {
                Logger.Error("Failed to open file picker dialog", e);
                Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("There was an unexpected problem with the File Open dialog. Please try again.", "File Open Dialog Error", "Geometry.Alert"));
            }

            // A failed or cancelled picker leaves files null or empty, so nothing is staged.
            if (files == null || !files.Any()) return;

            foreach (string file in files)
            {
                var temp = new FileAttachment(file);
                temp.ConnectPath = SelectedFolder.Path;
                // System-file extensions override the chosen folder. OnAddingNewFiles later keeps
                // these out of the tree and only queues them for upload.
                if (Config.IsSystemFile(temp.Extension)) temp.ConnectPath = "Configuration";
                // Only subfolders that are folders are checked, by exact display-name match. A
                // file and an existing file with the same name are not refused here.
                if (SelectedFolder.SubFolders.Any(f => f.DisplayName == temp.Name && f.IsFolder))
                {
                    Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog($"File name {temp.Name} already exists. Try changing the name", "File Already Available", "Geometry.Alert"));
                }
                else
                {
                    // Path.GetExtension keeps the leading dot, so "road.dxf" is checked as ".dxf"
                    // against the extension lists.
                    var ConnFilesUI = new ConnectFilesUI(temp, true) { IsLinkable = IsLinkableFile(Path.GetExtension(temp.Name)) };
                    ConnFilesUI.IsProjectReferenced = false;
                    connectFilesUis.Add(ConnFilesUI);
                }
            }

            // Only files that passed the name check are handed on; if every pick was refused,
            // nothing changes.
            if (connectFilesUis.Any())
                this.OnAddingNewFiles(connectFilesUis);
        }

        /// <summary>
        /// True when the extension matches any feature-code, linked-file or map-layer extension,
        /// ignoring case.
        /// </summary>
        private bool IsLinkableFile(string fileExtension)
        {
            return Config.FeatureCodeExtensions.Any(xx => xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase)) ||
                   Config.LinkedFileExtensions.Any(xx => xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase)) ||
                   Config.MapLayerExtensions.Any(xx => xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Saves in the background and closes the window on success. IsBusy stays true until the
        /// continuation clears it on the UI thread. The App.Busy scope ends as soon as the task is
        /// started.
        /// </summary>
        [CommandHandler]
        public void SaveAndClose(object parameter)
        {
            IsBusy = true;
            using (App.Busy())
            {
                // Only RESOLVED is moved back to IN_PROGRESS; any other status is left as it is.
                if (Job.Status == "RESOLVED") Job.Status = "IN_PROGRESS";
                Task.Run(async () =>
                {
                    // Starts from whatever LinkedFiles holds and adds each new file not already
                    // equal to one in it, so an attachment is never listed twice.
                    List<FileAttachment> AttachedFiles = new List<FileAttachment>(LinkedFiles);

                    NewFilesList.ForEach(f =>
                    {
                        if (!AttachedFiles.Any(x => x.Equals(f)))
                        {
                            AttachedFiles.Add(f);
                        }
                    });

                    // Only files marked available are passed on. The first set narrows them
                    // further to feature-code extensions, and the target folder name is
                    // Configuration.
                    await UpdateProjectFiles(new Progress(), AttachedFiles.Where(ff => ff.IsAvailable && Config.FeatureCodeExtensions.Any(xx =>
                            xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase))), AttachedFiles.Where(ff => ff.IsAvailable),
                        "Configuration");
                    await SaveJob();
                }).ContinueWith(t =>
                {
                    t.LogErrors(Logger, "Rework save failed");
                    // The continuation runs on a pool thread, so dialogs and closing the window
                    // are marshalled to the UI dispatcher. Errors are logged before the fault is
                    // reported to the user.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (t.IsFaulted)
                        {
                            Host.UI.ShowMessageDialog($"There was a problem saving {Job.Name}", "Job Save", "Geometry.Alert");
                        }
                        else
                        {
                            AnalyticsFacade.SendReworkEvent();
                            Window.SetDialogResult(true);
                            Window.Close();
                        }
                        IsBusy = false;
                    });
                });
            }
        }

        /// <summary>
        /// The busy flag is cleared in the continuation whether DoInit succeeded or faulted, so the
        /// view is never left locked. The extra property-changed raise makes sure the binding
        /// refreshes.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            IsBusy = true;
            System.Threading.Tasks.Task.Run(async () =>
            {
                await DoInit().ContinueWith(t =>
                {
                    t.LogErrors(Logger, "ReworkJobViewModel.Initialize fault");
                    IsBusy = false;
                    this.RaisePropertyChanged(nameof(this.IsBusy));
                });
            });
        }

        private async Task DoInit()
        {
            using (var store = new Storage(applicationState.CurrentProjectPath))
            {
                var project = store.Project.Get();
                // The job is fetched from the job service using the project's identifier and
                // location. GetExistingLinkedFiles later reads its attributes.
                this.jobFromJS = await jobServiceClient.GetJobDetails(Job.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));
            }

            this.InitAssignees();

            this.ConstructConnectConfig();
            this.RaisePropertyChanged(nameof(ConnectViewParameter));
        }

        public ConnectFilesUI ConnectFilesDisplay { get; set; }

        /// <summary>
        /// Rebuilds the whole Connect view from scratch. The cached lists are emptied, Connect
        /// folders are reloaded, and project files are split into general, system and configuration
        /// sets. The tree is built with existing links marked, configuration files are placed in
        /// it, and a new attachment config is published.
        /// </summary>
        public void ConstructConnectConfig()
        {
            // Clearing the config first makes the next assignment a real change, which the
            // attachment list relies on to refresh.
            ProjectConnectAttachmentConfig = null; //forces our attachment list to refresh
            LinkedFilesUI.Clear();
            LinkedFiles.Clear();
            ProjectRefFiles.Clear();
            AllProjectFiles.Clear();
            NewFilesList.Clear();
            configurationFiles.Clear();
            projectClient1.LoadConnectFolders(new List<FileAttachment>());

            // Wait blocks the calling thread until the removable files arrive, because
            // GetAllProjectRelatedFiles and CanDisplay below both need them.
            Task.Run(async () =>
            {
                RemovableFiles.Clear();
                var RemFiles = await this.GetRemovableFiles();
                this.RemovableFiles = RemFiles;
            }).Wait();

            ConnectFilesDataFetcher.GetAllProjectRelatedFiles(projectClient1.RootFolder, RemovableFiles, out AllProjectFiles, out SystemFiles,
                out configurationFiles);


            // Must run after jobFromJS is loaded by DoInit and before the UI options are built,
            // since LinkedFile takes this list.
            GetExistingLinkedFiles();

            ConnectFilesDisplay = new ConnectFilesUI(projectClient1.RootFolder, false, false, false);
            var uiOptions = new ConnectUIOptions
            {
                temp = projectClient1.RootFolder,
                ProjFiles = this.ProjectFilesSelector.Files.ToList(),
                LinkedFile = LinkedFiles,
                canPairMapFiles = true,
                canLinkAllFiles = false
            };

            // GetConnectUI also hands back the UI items for the files already linked, replacing
            // LinkedFilesUI.
            this.ConnectFilesDisplay = ConnectFilesDataFetcher.GetConnectUI(uiOptions, out LinkedFilesUI);

            //Place configuration files
            string configDuplicateFiles = "";

            this.configurationFiles.ForEach(f =>
            {
                bool isProjRef = ProjectFilesSelector.Files.Any(k => k.Id == f.ID);
                bool isLinked = LinkedFiles.Any(k => k.Id == f.ID);
                // Feature-code, coordinate-system and removable files are skipped. When the insert
                // returns false for a shown file, its name is collected as a duplicate.
                if (CanDisplay(f) && !this.ConnectFilesDisplay.InsertNewFilesOrFoldersInConnect(new string[0],
                    new ConnectFilesUI(f, isProjRef, isLinked, true), 0, new List<FileAttachment>(), Host, true))
                {
                    configDuplicateFiles += f.DisplayName + "\n";
                }
            });

            // Every duplicate is reported in one dialog on the UI thread, one name per line.
            if (!string.IsNullOrEmpty(configDuplicateFiles))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.Host?.UI.ShowMessageDialog(
                        $"The below file(s) are duplicated in Configuration folder from root folder. Please clear those duplicate files in Configuration folder.\n{configDuplicateFiles}");
                });
            }

            //Configuration files with CoordinateSysDef files
            SystemFiles.ForEach(f =>
            {
                bool isProjRef = ProjectFilesSelector.Files.Any(k => k.Id == f.ID);
                bool isLinked = LinkedFiles.Any(k => k.Id == f.ID);
                var temp = new ConnectFilesUI(f, isProjRef, isLinked, true);
                // System files are not put into the tree. Linked ones are still kept in
                // LinkedFilesUI, so saving does not drop their links.
                if (isLinked)
                {
                    LinkedFilesUI.Add(temp);
                }
            });

            // The loaded links now live in LinkedFilesUI; this list is rebuilt from it at save
            // time.
            LinkedFiles.Clear();
            // Users are kept out of the Pipelines and Configuration folders. The single tree root
            // is both the file set and the only item of the collection.
            ProjectConnectAttachmentConfig = new ConnectAttachmentConfig
            {
                ConnectViewType = ConnectViewType.FolderAndFiles,
                CanShowLinks = true,
                RestrictFolders = new List<string>() { "Pipelines", "Configuration" },
                FileSet = ConnectFilesDisplay,
                FileSetCollection = new System.Collections.ObjectModel.ObservableCollection<ConnectFilesUI>() { ConnectFilesDisplay }

            };
        }

        /// <summary>
        /// Reads the job's linkedFiles attribute, a JSON array of pointer strings, and loads each
        /// referenced file from local storage. The file id is the text after the last colon:
        /// "trn:jobs:connect-file:loc:abc" yields "abc", which matches the pointer form SaveJob
        /// writes.
        /// </summary>
        private void GetExistingLinkedFiles()
        {
            string[] linkedFiles = jobFromJS.Attributes.Keys.Contains("linkedFiles")
                ? ((JArray)jobFromJS.Attributes["linkedFiles"]).ToObject<string[]>()
                : null;
            if (linkedFiles != null)
                foreach (string connectFilePath in linkedFiles)
                {
                    using (var store = new Storage(applicationState.CurrentProjectPath))
                    {
                        // RemoveEmptyEntries drops empty pieces, so a trailing colon does not
                        // produce an empty id.
                        string fileGuid = connectFilePath.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last();
                        var file = store.Files.Get(fileGuid);
                        LinkedFiles.Add(new FileAttachment(file));
                    }
                }
        }

        /// <summary>
        /// Queues each added file for upload and inserts it into the displayed tree at its folder
        /// path. The attachment config is then re-raised so the view redraws.
        /// </summary>
        private void OnAddingNewFiles(object listOfFiles)
        {
            if (listOfFiles != null)
            {
                if (listOfFiles is List<ConnectFilesUI> fileList)
                {
                    foreach (ConnectFilesUI fileUI in fileList)
                    {
                        NewFilesList.Add(new FileAttachment(fileUI.GetConnectFiles()));
                        // A path such as "Designs\Roads" becomes the segments Designs and Roads,
                        // which tell the insert which folders to descend.
                        string[] path = fileUI.Path.Split(new char[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
                        // Files whose path is exactly Configuration stay out of the tree but
                        // remain in NewFilesList for upload.
                        if (!fileUI.Path.Equals("Configuration"))
                        {
                            ConnectFilesDisplay.InsertNewFilesOrFoldersInConnect(path, fileUI, 0, NewFilesList, Host, false);
                        }
                    }
                }

            }
            this.RaisePropertyChanged(nameof(ProjectConnectAttachmentConfig));
        }

        public XDocument JobXML
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds the editable assignee list from the job's assignees, skipping any person id not
        /// found in local storage. The same people are recorded as the baseline for change
        /// detection.
        /// </summary>
        private void InitAssignees()
        {
            Assignees.Principals.Clear();
            using (var dataStore = new Storage(applicationState.CurrentProjectPath))
            {
                Job.Assignees.ForEach(aa =>
                {
                    var assignee = dataStore.Persons.Get(aa.Id);
                    if (assignee != null)
                    {
                        Assignees.Principals.Add(assignee);
                        initialAssignees.Add(assignee);
                    }
                });
            }
        }

        /// <summary>
        /// Hides feature-code and coordinate-system files, using case-sensitive suffix checks on
        /// the display name, along with any file listed as removable.
        /// </summary>
        private bool CanDisplay(ProjectSetup.ConnectFiles file)
        {
            if (Config.FeatureCodeExtensions.Any(f => file.DisplayName.EndsWith(f))) return false;
            if (Config.CoordinateSystemFileExtensions.Any(f => file.DisplayName.EndsWith(f))) return false;
            return !RemovableFiles.Any(i => i.Id == file.ID);
        }

        /// <summary>
        /// Rewrites Job.Assignees only when the set of assignee ids differs from the baseline. For
        /// example, a baseline of A and B with a current list of A and C differs in both
        /// directions, so Job.Assignees becomes A and C.
        /// </summary>
        private void Principals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset notifications are ignored, so clearing the list alone does not touch
            // Job.Assignees.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }
            using (var store = new Storage(this.applicationState.CurrentProjectPath))
            {
                var existing = this.initialAssignees.Select(pp => pp.Id).ToList();
                var current = this.Assignees.Principals.Select(pp => pp.Id).ToList();

                var inInital = existing.Where(id => !current.Contains(id));
                var inSelectedList = current.Where(id => !existing.Contains(id));

                // In InitAssignees each person is added to Principals before being added to the
                // baseline, so that add can already show up here as a difference.
                if (inInital.Any() || inSelectedList.Any())
                {
                    // Each current principal is looked up again in storage and turned into a
                    // job-service person, with the name made from first and last name.
                    Job.Assignees = Assignees.Principals.Select(pp =>
                    {
                        var person = store.Persons.Get(pp.Id);
                        return new JobAPIPersonResponse
                        {
                            ConnectUserId = person.Identifier,
                            Name = person.FirstName + " " + person.LastName,
                            Email = person.Email,
                            Id = person.Identifier
                        };
                    }).ToList();
                }
            }
        }

        /// <summary>
        /// Rebuilds LinkedFiles from the current UI links, then adds any paired files. A paired
        /// file already present with the same Connect path and name is skipped.
        /// </summary>
        private void UpdateJobLinkedFiles()
        {
            LinkedFiles.Clear();

            foreach (var linkedFilesUi in LinkedFilesUI)
            {
                LinkedFiles.Add(new FileAttachment(linkedFilesUi.GetConnectFiles()));

                if (linkedFilesUi.PairedFiles != null && linkedFilesUi.PairedFiles.Any())
                {
                    foreach (var file in linkedFilesUi.PairedFiles)
                    {
                        if (!LinkedFiles.Any(i => i.ConnectPath == file.Path && i.Name == file.DisplayName))
                            LinkedFiles.Add(new FileAttachment(file.GetConnectFiles()));
                    }
                }
            }
        }

        /// <summary>
        /// Changes are written onto a freshly fetched copy of the job, not the one loaded at start.
        /// That copy carries the current attributes and the ETag the update is sent with.
        /// </summary>
        private async Task SaveJob()
        {
            using (var store = new Storage(this.applicationState.CurrentProjectPath))
            {
                var project = store.Project.Get();

                var response = await this.jobServiceClient.GetJobDetails(this.Job.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));
                response.Attributes["assignees"] = JToken.FromObject(Job.Assignees);

                // The attribute is rewritten when there are links now or there were links before.
                // Unlinking everything therefore saves an empty list rather than leaving the old
                // links in place.
                if (LinkedFilesUI.Any() || response.Attributes.ContainsKey("linkedFiles"))
                {
                    UpdateJobLinkedFiles();
                    // Each file identifier becomes a pointer of the form
                    // trn:jobs:connect-file:{location}:{id}, the form GetExistingLinkedFiles
                    // parses back.
                    List<string> connectPointersListPerson = GetIdentifiersForAttachedFiles(string.Empty, LinkedFiles.ToArray())
                        .Select(f => $"trn:jobs:connect-file:{project.Location}:{f}").ToList();

                    if (!response.Attributes.ContainsKey("linkedFiles"))
                    {
                        response.Attributes.Add("linkedFiles", connectPointersListPerson);
                    }
                    else
                    {
                        response.Attributes["linkedFiles"] = JToken.FromObject(connectPointersListPerson);
                    }
                }

                // A blank comment adds nothing. Otherwise it is stamped with UTC time and the
                // current user, then either starts a new comments array or is appended to the
                // existing one.
                if (!string.IsNullOrEmpty(NewComment))
                {
                    // Handle attributes - comments added
                    var newComment = new JobApiComment()
                    {
                        CreatedDateTime = DateTime.UtcNow,
                        CreatedByTidTrn = "trn:tid:user:" + applicationState.CurrentTIDUser.UniqueId,
                        Comment = this.NewComment
                    };
                    if (!response.Attributes.ContainsKey("comments"))
                    {
                        response.Attributes.Add("comments", new JobApiComment[] { newComment });
                    }
                    else
                    {
                        (response.Attributes["comments"] as JArray).Add(JToken.FromObject(newComment));
                    }
                }

                response.RootDataFile = null;
                await jobServiceClient.UpdateJob(Job.JobId, jobServiceClient.GetProjectTrnId(project.Identifier, project.Location), response.ETag, response);

                // The pull runs only after the job update has completed.
                if (jobFileUpdates.Any()) await fileSync.PullAsync(Host, CancellationToken.None);
            }
        }

        /// <summary>
        /// Handles a file dropped onto the project selector. Nothing happens when no project is
        /// open; otherwise the conflict resolver is pointed at this host and selector, then does
        /// the add. Failures are logged, not thrown.
        /// </summary>
        public async Task HandleAddAsync(IFileAttachmentSelector receivingAttachmentSelector, FileAttachment fileAttachment)
        {
            if (!ProjectIsOpen)
            {
                return;
            }

            this.fileConflictResolver.Host = Host;
            this.fileConflictResolver.ProjectFileAttachmentSelector = ProjectFilesSelector;

            await
                this.fileConflictResolver.AddWithConflictResolution(fileAttachment, receivingAttachmentSelector, true, false).ContinueWith(t => t.LogErrors(Logger, "Problem handling job addition"));
        }
    }

}
