using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.Common.JobService;
using Seltevel.Common.JobService.Response;
using Seltevel.ConnectAPI;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.OtherAPIs;
using Seltevel.ProjectSetup;
using Seltevel.Properties;
using Seltevel.Team;
using Seltevel.Utils;
using Fusion;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Jobs
{
    public partial class CreateJobViewModel : JobBaseViewModel, IFileAdditionHandler, IDisposable
    {
        /// <summary>
        /// Backslash used to test whether folder locations start or end with a separator.
        /// JobFolderLocationIsValid treats a location equal to this string alone as the root, an
        /// empty path.
        /// </summary>
        private readonly string DirectorySeparatorString = "\\";
        /// <summary>
        /// Files picked for upload in the Connect tree during this session. OnAddingNewFiles
        /// appends to it, CreateOrUpdateJob merges it with LinkedFiles into the set sent to
        /// UpdateProjectFiles, and ConstructConnectConfig empties it.
        /// </summary>
        private readonly List<FileAttachment> NewFilesList = new List<FileAttachment>();
        /// <summary>
        /// Attachments to link to the job. SetProjectFileLinks fills it from the JXL's
        /// AssociatedFiles. ConstructConnectConfig uses it for the tree's linked flags and then
        /// clears it, and UpdateJobLinkedFiles rebuilds it from LinkedFilesUI at save time.
        /// </summary>
        private readonly List<FileAttachment> LinkedFiles = new List<FileAttachment>();
        /// <summary>
        /// Tree entries currently toggled as linked. OnLinkingConnectItem adds and removes entries,
        /// and ConstructConnectConfig replaces the whole list through GetConnectUI's out parameter.
        /// </summary>
        List<ConnectFilesUI> LinkedFilesUI = new List<ConnectFilesUI>();
        private readonly List<FileAttachment> ProjectRefFiles = new List<FileAttachment>();
        /// <summary>
        /// All project files returned by GetAllProjectRelatedFiles. SetProjectFileLinks sets each
        /// one's IsLinked flag from the JXL.
        /// </summary>
        private List<FileAttachment> AllProjectFiles = new List<FileAttachment>();
        /// <summary>
        /// System files returned by GetAllProjectRelatedFiles. OnAddingSystemFiles refuses a new
        /// file whose display name is already here, and entries that are already linked are added
        /// to LinkedFilesUI.
        /// </summary>
        private List<ConnectFiles> SystemFiles = new List<ConnectFiles>();
        /// <summary>
        /// Configuration files returned by GetAllProjectRelatedFiles. Any that cannot be inserted
        /// into the tree are reported to the user as duplicates.
        /// </summary>
        private List<ConnectFiles> configurationFiles = new List<ConnectFiles>();
        /// <summary>
        /// Replaced by the result of GetRemovableFiles in ConstructConnectConfig. CanDisplay hides
        /// any file whose Id appears here.
        /// </summary>
        public List<FileAttachment> RemovableFiles = new List<FileAttachment>();

        /// <summary>
        /// Maps a key to the ids to detach for it. HandleAddAsync merges entries into it without
        /// duplicates, the files view receives the same instance as Shares, UpdateJobAttachments
        /// passes each key to DetachJobFiles, and ClearPage empties it.
        /// </summary>
        private readonly Dictionary<long, List<long>> unlinks = new Dictionary<long, List<long>>();

        private readonly ICombinedDataGridSerializer cdgSerializer;
        private readonly IFileConflictResolver fileConflictResolver;
        private readonly IJobFoldersClient jobFoldersClient;
        private readonly IJobServiceClient jobServiceClient;
        /// <summary>
        /// Initial count of one, so RespondToEnvironmentChange runs one coordinate-system reload at
        /// a time even when ticks overlap an earlier await.
        /// </summary>
        private readonly SemaphoreSlim environmentChangeMutex = new SemaphoreSlim(1);
        private DispatcherTimer debounceTimer = null;
        /// <summary>
        /// Written by the Initialize continuation on a pool thread and polled by SpinWait in the
        /// Set methods; volatile makes the write visible to those threads.
        /// </summary>
        private volatile bool isInitialized;
        /// <summary>
        /// Supplies RootFolder, the base of the Connect tree built in ConstructConnectConfig.
        /// </summary>
        public IProjectFoldersClient projectClient1;
        /// <summary>
        /// Paths of the coordinate-system files applied last. ApplyJobCoordinateSystemFiles
        /// compares their file names with those the CoordinateSystem element needs and skips
        /// downloading when the two sets match. ClearPage and SetCoordinateSystems reset it to
        /// empty, which forces the next pass to download again.
        /// </summary>
        private IEnumerable<string> lastCsPaths = Array.Empty<string>();
        /// <summary>
        /// Coordinate-system paths added to LinkedFilesUI on the previous pass, kept so
        /// UpdateProjectFilesSelector can remove those entries before adding the new set.
        /// </summary>
        private List<string> cslocalfile = new List<string>();
        private string todoRemoteId;
        private bool disposedValue;

        /// <summary>
        /// Designer support
        /// </summary>
        [Obsolete("Designer support")]
        public CreateJobViewModel()
        {
            // Sample values only, so the designer has something to bind; none of the injected
            // clients or selectors are created in this constructor.
            JobToDo = new Todo
            {
                Identifier = Guid.NewGuid().ToString(),
                CreatedBy = new Person { FirstName = "Mr", LastName = "Designer" },
                AssignedTo = new[] { new Person { FirstName = "Lucky", LastName = "Punter" } },
                Priority = "NORMAL",
                Status = "NEW",
                Title = "Designer job name000000000000001",
                Type = "Survey",
                Text = "Designer description00000000001"
            };
            referenceNumber = "PJL-123-56.1";
            Assignees.Principals.AddRange(JobToDo.AssignedTo);
        }

        public CreateJobViewModel(ILogger logger, IApplicationState applicationState, IAttributesClient attributesClient,
            ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinateAPIClient, ICombinedDataGridSerializer cdgSerializer,
            ITodoSync todoSync, IFileSynchronizer fileSync, IFileConflictResolver fileConflictResolver, IJobServiceClient jobServiceClient, IJobFoldersClient jobFoldersClient,
            ProjectSetup.IProjectFoldersClient projectClient) : base(applicationState, attributesClient,
            jobConverterClient, remoteJobConverterClient, logger, fileSync, todoSync, jobServiceClient, coordinateAPIClient)
        {
            this.cdgSerializer = cdgSerializer;
            this.fileConflictResolver = fileConflictResolver;
            this.jobFoldersClient = jobFoldersClient;
            projectClient1 = projectClient;
            this.jobServiceClient = jobServiceClient;
            // Every change to the assignee collection except a Reset is copied into
            // JobToDo.AssignedTo by Principals_CollectionChanged.
            Assignees.Principals.CollectionChanged += Principals_CollectionChanged;

            JobFilesSelector = new FileAttachmentSelector(applicationState)
            {
                IsEditing = true
            };
            // Even though there are file type filters set here, we enable all files to be added
            // (incase users do not change the filter) and the filtering is then handled when the
            // selection changes. The files are added regardless, but they're marked as hidden.
            // Code that reads the files (saving job) should check to see if they're hidden.
            JobFilesSelector.FileTypes = new[]
            {
                new FileType("All",
                    Config.LinkedFileExtensions
                        .Concat(Config.MapLayerExtensions).Select(extn => extn.TrimStart(new[] { '.' })).ToArray()),
                new FileType("Linked Files",
                    Config.LinkedFileExtensions.Select(extn => extn.TrimStart(new[] { '.' })).ToArray()),
                new FileType("Map Layers",
                    Config.MapLayerExtensions.Select(extn => extn.TrimStart(new[] { '.' })).ToArray())
            };
            // Add and remove events hook or unhook per-file PropertyChanged, so any change on a
            // job file makes CanSave re-evaluate.
            JobFilesSelector.FilesChanged += JobFiles_CollectionChanged;

            // Project files cannot be deleted from this selector. ProjectFiles_CollectionChanged
            // also inserts newly added shared files into the Connect tree.
            ProjectFilesSelector = new FileAttachmentSelector(applicationState)
            {
                IsEditing = true,
                CanDelete = false
            };
            ProjectFilesSelector.FilesChanged += ProjectFiles_CollectionChanged;
            // JobToDo is still null at this point, so InitializeJobTodo generates a unique title
            // and clears the folder location.
            InitializeJobTodo();

            jobFolderLocation = string.Empty;

            // Create a dispatcher timer used for debounce logical inside our environment property changed handler
            debounceTimer = new DispatcherTimer(
                TimeSpan.FromMilliseconds(700), DispatcherPriority.Normal,
                RespondToEnvironmentChange, Dispatcher.CurrentDispatcher);
            // The four-argument DispatcherTimer constructor attaches RespondToEnvironmentChange
            // and starts the timer. This extra Tick handler stops the timer after each tick, so it
            // fires once per Start, and the Stop below keeps it idle until an environment change
            // restarts it. Every Stop/Start pair restarts the 700 ms wait, so a burst of edits
            // results in a single reload.
            debounceTimer.Tick += (sender, args) => (sender as DispatcherTimer).Stop();
            debounceTimer.Stop();
        }

        /// <summary>
        /// Toggles a file of the Connect tree on a pool thread. A file not yet in LinkedFilesUI
        /// (matched by Equals) is added and flagged linked; a listed one is removed and flagged
        /// unlinked. Folders and other argument types are ignored, but the tree change is raised
        /// either way so the view refreshes.
        /// </summary>
        private async Task OnLinkingConnectItem(object linkedConnectItem)
        {
            await Task.Run(() =>
            {
                if (linkedConnectItem is ConnectFilesUI connectItem)
                {
                    if (!connectItem.IsFolder)
                    {
                        var file = LinkedFilesUI.FirstOrDefault(x => x.Equals(connectItem));
                        if (file is null)
                        {
                            LinkedFilesUI.Add(connectItem);
                            connectItem.IsLinked = true;
                        }
                        else
                        {
                            LinkedFilesUI.Remove(file);
                            connectItem.IsLinked = false;
                        }
                    }
                }
                RaisePropertyChanged(nameof(ConnectFilesDisplay));
           });
        }
        /// <summary>
        /// Receives the files chosen in the files view. Each file is queued in NewFilesList. A file
        /// whose Path is exactly "Configuration" goes to OnAddingSystemFiles; the rest are inserted
        /// into the tree at their split path, for example "Data\Roads" becomes ["Data","Roads"]. An
        /// argument that is not a List&lt;ConnectFilesUI&gt; adds nothing, though the config change
        /// is still raised.
        /// </summary>
        private void OnAddingNewFiles(object listoffiles)
        {
            if (listoffiles != null)
            {
                if (listoffiles is List<ConnectFilesUI> connectlistoffiles)
                {

                    foreach (var file in connectlistoffiles)
                    {
                        NewFilesList.Add(new FileAttachment(file.GetConnectFiles()));
                        string[] path = file.Path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                        if (file.Path.Equals("Configuration"))
                        {
                            OnAddingSystemFiles(file);
                        }
                        else
                        {
                            ConnectFilesDisplay.InsertNewFilesOrFoldersInConnect(path, file, 0, NewFilesList, Host, false);
                        }
                    }
                }
            }

            RaisePropertyChanged(nameof(ProjectConnectAttachmentConfig));
        }

        /// <summary>
        /// Refuses a file whose display name matches one in SystemFiles and shows the dialog on the
        /// UI thread. An accepted .fxl file (extension compared case-sensitively) joins the
        /// FxlFiles list, which is re-sorted by name, and becomes the selected library. The
        /// previous selection is flagged unlinked so only one library stays linked.
        /// </summary>
        private void OnAddingSystemFiles(ConnectFilesUI file)
        {
            if (SystemFiles.Any(k => k.DisplayName == file.DisplayName))
            {
                Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog($"File name {file.DisplayName} already exists. Try changing the name", "File Already Available",
                            "Geometry.Alert"));
                return;
            }
            SystemFiles.Add(file.GetConnectFiles());

            // Set selected fxl file as not linked.
            if (Path.GetExtension(file.DisplayName).Equals(".fxl"))
            {
                FxlSelection.FxlFiles.Add(file);
                // Sort the fxl names
                FxlSelection.FxlFiles = FxlSelection.FxlFiles.OrderBy(f => f.DisplayName).ToList();

                if (FxlSelection.SelectedFxlFile != null)
                {
                    FxlSelection.SelectedFxlFile.IsLinked = false;
                }

                // Set newly selected fxl file as linked.
                FxlSelection.SelectedFxlFile = file;
                FxlSelection.SelectedFxlFile.IsLinked = true;
                RaisePropertyChanged(nameof(FxlSelection.SelectedFxlFile), nameof(FxlSelection.FxlFiles));
            }
        }
        public bool IsVisible { get; set; }

        private string currentProjectPath;
        /// <summary>
        /// Exposes the physical folder location of the current/active project.
        /// </summary>
        public string CurrentProjectPath
        {
            get => currentProjectPath;
            set => SetValue(ref currentProjectPath, value);
        }

        public ConnectFilesUI ConnectFilesDisplay { get; set; }

        /// <summary>
        /// Feature code library choices. The selected file is added to LinkedFilesUI by
        /// UpdateJobLinkedFiles when the job is saved.
        /// </summary>
        private FxlParam fxlSelection = new FxlParam();
        public FxlParam FxlSelection
        {
            get => fxlSelection;
            set => SetValue(ref fxlSelection, value);
        }

        private Progress progress;
        /// <summary>
        /// A non-null Progress blocks CanSave, so the setter also raises CanSave.
        /// </summary>
        public Progress Progress
        {
            get => progress;
            set
            {
                SetValue(ref progress, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public Manifest Manifest { get; private set; }
        /// <summary>
        /// A new dictionary is built on every read. SaveUnitSystemSettings passes it to GetSetting
        /// to read the job's DistanceUnits entry.
        /// </summary>
        public Dictionary<distUnitsType, string> DistanceUnits
        {
            get
            {
                return new Dictionary<distUnitsType, string>
                {
                    { distUnitsType.Metres, "Meters" },
                    { distUnitsType.InternationalFeet, "International Feet" },
                    { distUnitsType.USSurveyFeet, "US Survey Feet" },
                };
            }
        }
        public void SetManifest(Manifest source)
        {
            // Blocks the caller until Initialize's continuation has run, because JobXML and the
            // selectors are prepared there.
            SpinWait.SpinUntil(() => isInitialized);
            ClearPage();

            Manifest = source;
            RaisePropertyChanged(nameof(Manifest));

            if (Manifest != null)
            {
                if (!IsVisible)
					InitializeJobTodo();

                UpdateJobXml(Manifest, IsVisible);
                UpdateFileSelectors(Manifest);
                SetProjectFileLinks(ProjectFilesSelector, JobXML?.XPathSelectElement("JOBFile/Environment"));
                ConstructConnectConfig();
                RaiseJXLChanged();
            }
        }

        public XDocument JobXML { get; private set; }
        public XDocument JobXML_CRS { get; set; }
        /// <summary>
        /// Replaces the job document. A null source starts from the embedded default template. When
        /// an older JobXML exists, its coordinate system (the project CRS version if one was
        /// fetched), display settings and job settings move into the new template, so a reset keeps
        /// the user's environment. LINQ to XML attaches a copy when the added element already has a
        /// parent, and adding a null JobSettings is ignored.
        /// </summary>
        public void SetJobXML(XDocument source, bool initJobTodo = true)
        {
            SpinWait.SpinUntil(() => isInitialized);
            ClearPage();
            if (initJobTodo)
				InitializeJobTodo();

            if (source == null)
            {
                using (var defaultTemplateStream = typeof(CreateJobViewModel).Assembly.GetManifestResourceStream("Seltevel.Jobs.DefaultTemplate.jxl"))
                {
                    source = XDocument.Load(defaultTemplateStream);
                }
                // remove CoordinateSystem and replace with CoordinateSystem from CRS (if it exists).
                if (JobXML != null)
                {
                    source.XPathSelectElement("JOBFile/Environment/CoordinateSystem")?.Remove();
                    if (JobXML_CRS != null)
                    {
                        source.XPathSelectElement("JOBFile/Environment").Add(CoordinateSystem_CRS);
                    }
                    else { source.XPathSelectElement("JOBFile/Environment").Add(CoordinateSystemElement); }
                    source.XPathSelectElement("JOBFile/Environment/DisplaySettings")?.Remove();
                    source.XPathSelectElement("JOBFile/Environment").Add(DisplaySettingsElement);

                    source.XPathSelectElement("JOBFile/Environment/JobSettings")?.Remove();
                    source.XPathSelectElement("JOBFile/Environment").Add(JobXML?.XPathSelectElement("JOBFile/Environment/JobSettings"));
                }

            }

            try
            {
                // The Changed handler moves from the old Environment element to the new one, so
                // edits to a discarded document no longer restart the timer.
                if (JobXML != null)
                {
                    JobXML.XPathSelectElement("JOBFile/Environment").Changed -= EnvironmentElement_Changed;
                }
                JobXML = source;
                RaisePropertyChanged(nameof(JobXML));

                // Drops a previously loaded manifest. Because the source is null, SetManifest
                // returns after clearing and does not touch JobXML.
                if (Manifest != null)
                {
                    SetManifest(null);
                }
                // InitFromJobXML and SaveJob read JobProperties and AssociatedFiles, so these
                // elements are created first when the document lacks them.
                ProvisionJobXMLMandatoryProperties();
                // Set task/job properties from job XML (for an edit scenario).
                InitFromJobXML();
                // Restarting the timer makes RespondToEnvironmentChange run once for the new
                // document, loading its coordinate-system files even if nothing is edited
                // afterwards.
                debounceTimer.Stop();
                debounceTimer.Start();

                RaiseJXLChanged();

                JobXML.XPathSelectElement("JOBFile/Environment").Changed += EnvironmentElement_Changed;
            }
            catch (Exception ex)
            {
                aot.Error("Unable to init from JobXML", ex);
            }
        }

        private uint validationErrorCount;
        public uint ValidationErrorCount
        {
            get => validationErrorCount;
            set
            {
                SetValue(ref validationErrorCount, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        /// <summary>
        /// Saving needs all of the following: initialization finished, no Progress, no validation
        /// errors, and in both selectors no file being renamed, no file with its own Progress, and
        /// no linked file with Id 0 that is unavailable. For example, a linked local file whose
        /// source is gone (IsLinked true, Id 0, IsAvailable false) keeps Save disabled.
        /// </summary>
        public bool CanSave => isInitialized
            && Progress is null
            && ValidationErrorCount == 0
            && !JobFilesSelector.Files.Any(ff => ff.Renaming)
            && !ProjectFilesSelector.Files.Any(ff => ff.Renaming)
            && !JobFilesSelector.Files.Any(ff => ff.IsLinked == true && ff.Id == 0 && !ff.IsAvailable)
            && !ProjectFilesSelector.Files.Any(ff => ff.IsLinked == true && ff.Id == 0 && !ff.IsAvailable)
            && !JobFilesSelector.Files.Any(ff => ff.Progress != null)
            && !ProjectFilesSelector.Files.Any(ff => ff.Progress != null);


        private bool loadingInProgress;
        public bool LoadingInProgress
        {
            get => loadingInProgress;
            set
            {
                SetValue(ref loadingInProgress, value);
            }
        }

        public bool IsEditMode => JobToDo?.Id > 0;
        /// <summary>
        /// Only leading spaces are trimmed while typing; OnSaveJob and SaveJob trim both ends. The
        /// new name also goes through Host to a JobFilesView_JobNamedChanged handler.
        /// </summary>
        public string JobName
        {
            get => JobToDo?.Title;
            set
            {
                var trimmed = value.TrimStart();
                // Probably don't need this test, but just in case...
                if (JobToDo != null)
                {
                    JobToDo.Title = trimmed;
                    RaisePropertyChanged(nameof(JobName));
                }

                Host?.Invoke((JobFilesView_JobNamedChanged m) => m(trimmed));
            }
        }

        public Todo JobToDo { get; private set; }
        public void SetJobToDo(Todo source)
        {
            SpinWait.SpinUntil(() => isInitialized);
            ClearPage();

            if (JobToDo != source)
            {
                JobToDo = source;
                JobToDo.Text = JobToDo.GetJobDescription();
                RaisePropertyChanged(nameof(JobToDo), nameof(JobName), nameof(IsEditMode));
                if (IsEditMode)
                {
                    Task.Run(async () =>
                    {
                        var jobXdoc = await GetCurrentJobXML(JobToDo);

                        if (jobXdoc != null)
                        {
                            WriteJobPropertiesInJXL(jobXdoc);
                            SetJobXML(jobXdoc, false);
                        }
                        else
                        {
                            SetJobXML(null, false);
                        }

                        JobFolderLocation = jobFoldersClient.GetJobFolderLocation(JobToDo.Identifier);
                    });
                }
            }
        }

        void WriteJobPropertiesInJXL(XDocument jxlDoc)
        {
            if (!string.IsNullOrEmpty(JobToDo?.Title))
            {
                jxlDoc.Element("JOBFile").SetAttributeValue("jobName", JobToDo.Title);
            }
            if (!string.IsNullOrEmpty(JobToDo?.Text))
            {
                jxlDoc.XPathSelectElement("JOBFile/Environment/JobProperties")?.SetSetting("Description", JobToDo.Text);
            }
            if (JobToDo?.AssignedTo?.Any() == true)
            {
                var empName = JobToDo.AssignedTo.First().GetName();
                jxlDoc.XPathSelectElement("JOBFile/Environment/JobProperties")?.SetSetting("Operator", empName);
            }
        }

        /// <summary>
        /// The setter stores a copy sorted by DisplayName; assigning null stores null.
        /// </summary>
        public List<JobFolders> FolderLocationCollection
        {
            get => folderLocationCollection;
            set => SetValue(ref folderLocationCollection, value?.OrderBy(x => x.DisplayName).ToList());
        }

        private List<JobFolders> folderLocationCollection = new List<JobFolders>();

        private string jobFolderLocation = string.Empty;

        /// <summary>
        /// Folder built up by ShowCreateFolder. New segments are appended to its Path through
        /// AddFolderLocationPath.
        /// </summary>
        private JobFolders currentFolder = new JobFolders();
        public string JobFolderLocation
        {
            get => jobFolderLocation;
            set => SetValue(ref jobFolderLocation, value);
        }

        public IPrincipalCollection Assignees { get; set; } = new AssigneeCollection();

        private bool isEnableFolderUp;

        public bool IsEnableFolderUp
        {
            get => isEnableFolderUp;
            set => SetValue(ref isEnableFolderUp, value);
        }

        private string referenceNumber;
        public string ReferenceNumber
        {
            get => referenceNumber;
            set => SetValue(ref referenceNumber, value);
        }

        /// <summary>
        /// Looked up on every read, so it follows a DisplaySettings element replaced by
        /// SetCoordinateSystems or SetJobXML.
        /// </summary>
        public XElement DisplaySettingsElement
        {
            get => JobXML?.XPathSelectElement("JOBFile/Environment/DisplaySettings");
        }

        public IFileAttachmentSelector JobFilesSelector { get; set; }
        public IFileAttachmentSelector ProjectFilesSelector { get; set; }
        public ConnectAttachmentConfig ProjectConnectAttachmentConfig { get; set; }

        private JobFilesViewParameter jobFilesViewParameter;
        /// <summary>
        /// Built once and cached. It gives the files view the selectors, the Connect config, the
        /// toggle and new-file callbacks, and the unlinks dictionary itself, so changes made in the
        /// view reach this class. Setting the field to null makes the next read build a fresh one.
        /// </summary>
        public JobFilesViewParameter JobFilesViewParameter
        {
            get
            {
                if (jobFilesViewParameter is null)
                {
                    jobFilesViewParameter = new JobFilesViewParameter
                    {
                        JobName = JobToDo?.Title,
                        JobFilesSelector = JobFilesSelector,
                        ProjectFilesSelector = ProjectFilesSelector,
                        ProjectConnectAttachmentConfig = ProjectConnectAttachmentConfig,
                        CurrentLinkedItemAction = OnLinkingConnectItem,
                        NewlyAddedFileList = OnAddingNewFiles,
                        Shares = unlinks
                    };
                }
                return jobFilesViewParameter;
            }
        }

        private JobEnvironmentData jobEnvironmentViewParameter;
        /// <summary>
        /// Built anew on every read around the current Environment element, so raising its change
        /// after JobXML is replaced hands views the new element.
        /// </summary>
        public JobEnvironmentData JobEnvironmentViewParameter
        {
            get
            {
                jobEnvironmentViewParameter = new JobEnvironmentData
                {
                    EnvironmentElement = JobXML?.XPathSelectElement("JOBFile/Environment"),
                    IsReadOnly = false
                };
                return jobEnvironmentViewParameter;
            }
        }
        private JobPointsViewParameter jobPointsViewParameter;
        /// <summary>
        /// Rebuilt on every read like the environment parameter, wrapping the current Reductions
        /// and DisplaySettings elements.
        /// </summary>
        public JobPointsViewParameter JobPointsViewParameter
        {
            get
            {
                jobPointsViewParameter = new JobPointsViewParameter
                {
                    ReductionsElement = JobXML?.XPathSelectElement("JOBFile/Reductions"),
                    DisplaySettingsElement = DisplaySettingsElement,
                    Label = "Job points",
                    IsReadOnly = false
                };
                return jobPointsViewParameter;
            }
        }
        /// <summary>
        /// Rebuilds the Connect file tree and all link lists from the project and JobXML. The order
        /// matters. Lists are cleared, removable files are fetched, project files are gathered, and
        /// links are read from AssociatedFiles into LinkedFiles. Only then is the tree built,
        /// because GetConnectUI reads LinkedFiles to set linked flags.
        /// </summary>
        public void ConstructConnectConfig()
        {
            // Dropping the config and raising the change first lets the view release the old tree
            // before it is rebuilt.
            ProjectConnectAttachmentConfig = null;
            jobFilesViewParameter.ProjectConnectAttachmentConfig = null;
            RaisePropertyChanged(nameof(JobFilesViewParameter));
            //Clearing the fxl files
            {
                // Reloads the libraries with nothing selected; SetFxlProjectFileLinks, reached
                // through SetProjectFileLinks below, re-selects the one linked in the JXL.
                FxlSelection.SelectedFxlFile = null;
                FxlSelection.FxlFiles = LoadFxlFiles();
                RaisePropertyChanged(nameof(FxlSelection));
            }
            LinkedFilesUI.Clear();
            LinkedFiles.Clear();
            SystemFiles.Clear();
            ProjectRefFiles.Clear();
            AllProjectFiles.Clear();
            NewFilesList.Clear();
            configurationFiles.Clear();

            //create new connect folder
            projectClient1.LoadConnectFolders(new List<FileAttachment>());

            //Getting Removable files
            Task.Run(async () =>
            {
                RemovableFiles.Clear();
                var removableFiles = await GetRemovableFiles();
                RemovableFiles = removableFiles;
            }).Wait();

            ConnectFilesDataFetcher.GetAllProjectRelatedFiles(projectClient1.RootFolder, RemovableFiles, out AllProjectFiles, out SystemFiles, out configurationFiles);


            // Provision job properties we might need to write into.
            SetProjectFileLinks(JobXML?.XPathSelectElement("JOBFile/Environment"));

            ConnectFilesDisplay = new ConnectFilesUI(projectClient1.RootFolder, false, false, false);

            var connectOptions = new ConnectUIOptions()
            {
                temp = projectClient1.RootFolder,
                ProjFiles = ProjectFilesSelector.Files.ToList(),
                LinkedFile = LinkedFiles,
                canPairMapFiles = true,
                canLinkAllFiles = false
            };

            ConnectFilesDisplay = ConnectFilesDataFetcher.GetConnectUI(connectOptions, out LinkedFilesUI);

            {
                // Configuration files that CanDisplay accepts but that cannot be inserted at the
                // tree's root (the insert returns false) are collected one name per line and shown
                // in a single dialog. Feature code, coordinate-system and removable files are
                // skipped without a message.
                string configduplicatefiles = "";
                configurationFiles.ForEach(f =>
                {
                    var projectFilesCheck = ProjectFilesSelector.Files.Any(k => k.Id == f.ID);
                    var linkedFilesCheck = LinkedFiles.Any(k => k.Id == f.ID);
                    if (CanDisplay(f) && !ConnectFilesDisplay.InsertNewFilesOrFoldersInConnect(new string[0], new ConnectFilesUI(f, projectFilesCheck, linkedFilesCheck, true), 0, new List<FileAttachment>(), Host, true))
                    {
                        configduplicatefiles = configduplicatefiles + f.DisplayName + "\n";
                    }
                });

                if (!string.IsNullOrEmpty(configduplicatefiles))
                {
                    Application.Current.Dispatcher.Invoke(() => Host?.UI.ShowMessageDialog(
                        $@"The below file(s) are duplicated in Configuration folder from root folder. Please clear those duplicate files in Configuration folder." + "\n" +
                        configduplicatefiles
                        , null, null));
                }
            }

            // System files already linked in the JXL get entries in LinkedFilesUI so they stay
            // linked on save. Unlinked system files are not added here.
            SystemFiles.ForEach(f =>
            {
                var projectFilesCheck = ProjectFilesSelector.Files.Any(k => k.Id == f.ID);
                var linkedFilesCheck = LinkedFiles.Any(k => k.Id == f.ID);
                var file = new ConnectFilesUI(f, projectFilesCheck, linkedFilesCheck, true);
                if (linkedFilesCheck)
                    LinkedFilesUI.Add(file);
            });


            // LinkedFiles has served its purpose for the tree and is emptied; UpdateJobLinkedFiles
            // rebuilds it from LinkedFilesUI at save time. The Pipelines and Configuration folders
            // are passed as restricted.
            LinkedFiles.Clear();
            ProjectConnectAttachmentConfig = new ConnectAttachmentConfig
            {
                ConnectViewType = ConnectViewType.FolderAndFiles,
                CanShowLinks = true,
                RestrictFolders = new List<string>() { "Pipelines", "Configuration" },
                FileSet = ConnectFilesDisplay,
                FileSetCollection = new ObservableCollection<ConnectFilesUI>() { ConnectFilesDisplay }
            };

            // Reading the property creates the parameter if needed. Nulling the field then makes
            // the next read build another one, whose initializer already carries the new config
            // before the assignment sets it again.
            if (this.JobFilesViewParameter != null)
            {
                jobFilesViewParameter = null;
                this.JobFilesViewParameter.ProjectConnectAttachmentConfig = ProjectConnectAttachmentConfig;
            }
        }
        public void ChangeProject()
        {
            // Asks Host to switch to the project list view.
            Host.Invoke((SeltevelDesktop_ChangeView m) => m(MainWindowViewModel.ListProjects, null));
        }

        /// <summary>
        /// Delegate signatures passed to Host.Invoke to reach the view-change and job-name
        /// handlers.
        /// </summary>
        private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);
        private delegate void JobFilesView_JobNamedChanged(string newName);

        [CommandHandler]
        public async Task OnSaveJob(object parameter)
        {
            Stopwatch watch = new Stopwatch();
            try
            {
                watch.Start();
                if (!JobNameIsValid())
                {
                    Host.UI.ShowMessageDialog($"Please provide a valid Job name. The name cannot contain any of the following characters: $\"*/:<>?\\|", $"Job Name Collision");
                    JobName = "";
                    return;
                }
                // && binds tighter than ||, so this reads as (new job and name taken) or (name
                // empty); JobNameIsUnique is only awaited for new jobs.
                if (!IsEditMode && !await JobNameIsUnique() || string.IsNullOrEmpty(JobName))
                {
                    Host.UI.ShowMessageDialog("Please provide a unique Job name", "Job Name Collision");
                    JobName = JobToDo.Title.TrimStart().TrimEnd();
                    return;
                }
                if (ProjectHeightNeeded)
                {
                    var result = Host.UI.ShowMessageDialog("There is no project height specified. Continue?", "Project Height", null, new[] { "Yes", "No" });
                    if ("No" == result)
                    {
                        return;
                    }
                }
                if (!JobFolderLocationIsValid())
                {
                    Host.UI.ShowMessageDialog("TC.CreateJob.InvalidFolder", "TC.CreateJob.InvalidFolder.MsgBoxCaption");
                    return;
                }

                IEnumerable<string> failedFiles = null;
                // The using blocks dispose Progress when CreateOrUpdateJob returns, and finally
                // sets it to null so CanSave can become true again.
                using (Fusion.App.Busy())
                using (Progress = new Progress())
                {
                    Progress.Report(IsEditMode ? "Updating job..." : "Creating job...");
                    failedFiles = await CreateOrUpdateJob();
                }
                if (failedFiles == null || !failedFiles.Any())
                {
                    SaveUnitSystemSettings();
                    using (var store = new Storage(aos.CurrentProjectPath))
                    {
                        var project = store.Project.Get();
                        await jobServiceClient.SyncSingleJob(jobServiceClient.GetJobTrnId(todoRemoteId), jobServiceClient.GetProjectTrnId(project.Identifier, project.Location));
                    }
                    await todoSync.PullAsync(Host);
                    Host.Invoke((SeltevelDesktop_ChangeView m) => m(MainWindowViewModel.ProjectContent, null));
                }
                else
                {
                    var failedNames = string.Join(", ", failedFiles);
                    // For example, two failed files "a.dxf" and "b.csv" give the message "The
                    // files 'a.dxf, b.csv' failed to be uploaded…".
                    var suffix = failedFiles.Count() > 1 ? "s" : string.Empty;
                    Host.UI.ShowMessageDialog($"There was a problem saving the job. The file{suffix} '{failedNames}' failed to be uploaded with the job. Please review the file attachments and make sure all of the linked files are available.", "Job Save Error");
                }
                watch.Stop();
                AnalyticsFacade.SendJobCreateEvent(watch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // An error caused by a deleted project is logged but shows no dialog.
                if (!ExceptionExtension.isProjectDeleted(ex))
                {
                    Host.UI.ShowMessageDialog("There was an unexpected error saving the job. Please refresh the project and try again.", "Unexpected Error");
                }
                aot.Error("Failed to save job", ex);
            }
            finally
            {
                Progress = null;
            }
        }

        /// <summary>
        /// Stores the job's distance unit as the user default; DoInit writes this default into the
        /// template for the next job. Any key other than the three known ones is stored as Metres.
        /// Failures are only passed to aot.Error.
        /// </summary>
        private void SaveUnitSystemSettings()
        {
            try
            {
                var distUnits = DisplaySettingsElement.GetSetting(DistanceUnits, "DistanceUnits");
                switch (distUnits.Key)
                {
                    case distUnitsType.Metres:
                        Settings.Default.JobUnitSystem = LengthUnit.Metres;
                        break;
                    case distUnitsType.InternationalFeet:
                        Settings.Default.JobUnitSystem = LengthUnit.InternationalFoot;
                        break;
                    case distUnitsType.USSurveyFeet:
                        Settings.Default.JobUnitSystem = LengthUnit.USSurveyFoot;
                        break;
                    default:
                        // All other distance units are stored as metres.
                        Settings.Default.JobUnitSystem = LengthUnit.Metres;
                        break;
                }
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                aot.Error("Problem in saving the unit system settings", ex);
            }
        }
        /// <summary>
        /// Extends currentFolder by the part of JobFolderLocation beyond currentFolder.Path. For
        /// example, "Jobs\North" is first prefixed to "\Jobs\North"; with currentFolder.Path
        /// "\Jobs", the remainder "\North" is added.
        /// </summary>
        private void SetJobCurrentFolderLocation()
        {
            if (JobFolderLocation.Length >= 1)
            {
                var subString = JobFolderLocation.StartsWith(DirectorySeparatorString, StringComparison.InvariantCultureIgnoreCase)
                    ? JobFolderLocation
                    : Path.DirectorySeparatorChar + JobFolderLocation;

                var matchingPartPath = subString.Substring(currentFolder.Path.Length);
                if (matchingPartPath.Length > 0)
                {
                    currentFolder = currentFolder.AddFolderLocationPath(matchingPartPath.ReplaceFrontSlash());
                }
            }
        }

        [CommandHandler]
        public void OnCancel(object parameter)
        {
            try
            {
                Host.Invoke((SeltevelDesktop_ChangeView m) => m(MainWindowViewModel.ProjectContent, null));
            }
            catch (Exception ex)
            {
                aot.Error("Failed to cancel", ex);
            }
            finally
            {
                Progress = null;
            }
        }

        /// <summary>
        /// Appends the name returned by the new-folder dialog to JobFolderLocation. For example,
        /// "\Jobs" and "Area1" give "\Jobs\Area1". The part beyond currentFolder.Path is added to
        /// currentFolder, whose Path becomes the new location. A null dialog result leaves
        /// everything unchanged.
        /// </summary>
        [CommandHandler]
        public void ShowCreateFolder()
        {
            try
            {
                var newFolder = Host.UI.ShowDialog("Jobs.NewFolderDialogue", null);
                if (newFolder != null)
                {
                    var newFolderName = JobFolderLocation.EndsWith(DirectorySeparatorString, StringComparison.InvariantCulture)
                    ? JobFolderLocation : JobFolderLocation + Path.DirectorySeparatorChar;
                    newFolderName = newFolderName.ReplaceFrontSlash() + newFolder;

                    currentFolder = currentFolder.AddFolderLocationPath(newFolderName.Substring(currentFolder.Path.Length));
                    JobFolderLocation = currentFolder.Path;
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to show create folder", ex);
            }
        }

        /// <summary>
        /// The folder dialog returns the chosen location along with files. The location becomes
        /// JobFolderLocation and each file is inserted into the tree at its split path, without
        /// being queued in NewFilesList.
        /// </summary>
        [CommandHandler]
        public void OnSelectFolderCommand()
        {
            try
            {
                var folderSelected = (Host.UI.ShowDialog("ProjectSetup.ConnectFolderWindow", null)) as Tuple<string, List<ConnectFilesUI>>;
                if (folderSelected != null)
                {
                    JobFolderLocation = folderSelected.Item1;
                    foreach (var files in folderSelected.Item2)
                    {
                        string[] path = files.Path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        ConnectFilesDisplay.InsertNewFilesOrFoldersInConnect(path, files, 0, new List<FileAttachment>(), Host, false);
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error("Failed to select connect folder", ex);
            }
        }

        [PublishedMethod(InvokeIn.UIThread)]
        public void ToDoSync_Pulled(string todoIdentifier)
        {
            try
            {
                if (!string.IsNullOrEmpty(todoIdentifier) && IsEditMode)
                {
                    _ = JobToDo.Identifier == todoIdentifier;
                }
            }
            catch (Exception ex)
            {
                aot.Warn("ToDoSync_Pulled DoRefresh problem", ex);
            }
        }

        /// <summary>
        /// Keeps feature code and coordinate-system files out of the tree (suffix match,
        /// case-sensitive), as well as any file whose Id is in RemovableFiles.
        /// </summary>
        private bool CanDisplay(ConnectFiles file)
        {
            if (Config.FeatureCodeExtensions.Any(f => file.DisplayName.EndsWith(f)))
            {
                return false;
            }

            if (Config.CoordinateSystemFileExtensions.Any(f => file.DisplayName.EndsWith(f)))
            {
                return false;
            }

            return !RemovableFiles.Any(i => i.Id == file.ID);
        }

        /// <summary>
        /// Sets a three-state IsLinked on each project file. The value is null when the extension
        /// belongs to none of the four known sets. Otherwise it is true when a LinkedFiles/File or
        /// ActiveMapFiles/File node names the file, and false when none does. When AssociatedFiles
        /// is missing, the null-conditional chain also yields null. Files that end up true are
        /// collected in LinkedFiles.
        /// </summary>
        protected void SetProjectFileLinks(XElement environmentElement)
        {
            if (environmentElement == null)
                return;

            LinkedFiles.Clear();
            var associatedFiles = environmentElement.XPathSelectElement("AssociatedFiles");
            var fileNodes = associatedFiles?.XPathSelectElements("LinkedFiles/File | ActiveMapFiles/File");

            AllProjectFiles.ForEach(file =>
            {
                // Names match case-insensitively, and a ".job" node also matches the same base
                // name: a node "site.job" links a project file "site.jxl". A node "roads.dxf"
                // links only "roads.dxf".
                file.IsLinked = Config.FeatureCodeExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                                 Config.LinkedFileExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                                 Config.MapLayerExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase)) ||
                                 Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(file.Extension, StringComparison.InvariantCultureIgnoreCase))
                                 ? fileNodes?.Where(node => node.Value != null && (node.Value.Equals(file.Name, StringComparison.InvariantCultureIgnoreCase)
                                                 || (Path.GetExtension(node.Value).Equals(".job", StringComparison.InvariantCultureIgnoreCase)
                                                 && node.Value.Equals(Path.ChangeExtension(file.Name, "job"), StringComparison.InvariantCultureIgnoreCase))))
                                                 .Any()
                                 : (bool?)null;
                if (file.IsLinked == true)
                {
                    LinkedFiles.Add(file);
                }
            });
            SetFxlProjectFileLinks(associatedFiles);
        }
        /// <summary>
        /// FeatureCodeLibrary nodes name the linked libraries. Every matching fxl is flagged linked
        /// and made the selection, so the last match wins; without AssociatedFiles every library is
        /// flagged unlinked.
        /// </summary>
        private void SetFxlProjectFileLinks(XElement associatedFiles)
        {
            var fxllinks = associatedFiles?.XPathSelectElements("FeatureCodeLibrary");

            FxlSelection.FxlFiles.ForEach(fxl =>
            {
                fxl.IsLinked = fxllinks?.Any(node => node.Value != null && (node.Value.Equals(fxl.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                                        || (Path.GetExtension(node.Value).Equals(".job", StringComparison.InvariantCultureIgnoreCase)
                                        && node.Value.Equals(Path.ChangeExtension(fxl.DisplayName, "job"), StringComparison.InvariantCultureIgnoreCase)))) ?? false;
                if (fxl.IsLinked)
                {
                    FxlSelection.SelectedFxlFile = fxl;
                    RaisePropertyChanged(nameof(FxlSelection.SelectedFxlFile), nameof(FxlSelection));
                }
            });
        }
        /// <summary>
        /// DoInit runs on a pool thread. The continuation runs whether DoInit succeeded or faulted,
        /// so isInitialized becomes true either way and the waiting Set methods proceed.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            Task.Run(async () =>
            {
                await DoInit().ContinueWith(t =>
                {
                    t.LogErrors(aot, $"{nameof(CreateJobViewModel)}.Init");
                    isInitialized = true;
                    RaisePropertyChanged(nameof(CanSave));
                });
            });
        }

        string ProjectCustomerReference {  get; set; }

        /// <summary>
        /// Opening a project drops the Connect config so the view clears it, then reloads project
        /// data.
        /// </summary>
        protected override async Task DoProjectSelected()
        {
            if (ProjectIsOpen)
            {
                ProjectConnectAttachmentConfig = null;
                jobFilesViewParameter.ProjectConnectAttachmentConfig = null;
                RaisePropertyChanged(nameof(JobFilesViewParameter));
                await DoProjectInit();
            }
        }
        /// <summary>
        /// Replaces ReferenceNumber with the project's customer reference attribute, overwriting
        /// any typed value.
        /// </summary>
        protected override async Task DoProjectUpdated()
        {
            ProjectCustomerReference = await GetProjectAttribute(SettingsData.CustomerReferenceTag);
            ReferenceNumber = ProjectCustomerReference;
        }

        /// <summary>
        /// Loads the default template first, because DoProjectInit reads JobXML. It then writes the
        /// user's unit preference into DistanceUnits; any preference other than US survey feet or
        /// metres becomes international feet.
        /// </summary>
        private async Task DoInit()
        {
            using (var defaultTemplateStream = typeof(CreateJobViewModel).Assembly.GetManifestResourceStream("Seltevel.Jobs.DefaultTemplate.jxl"))
            {
                JobXML = XDocument.Load(defaultTemplateStream);
            }

            await DoProjectInit();
            // Sets the mapping of the DistanceUnits value in the JXL to the JobUnitMode value in the application user settings.
            if (JobXML != null)
            {
                var DisplaySettingsElement = JobXML?.XPathSelectElement("JOBFile/Environment/DisplaySettings");
                if (Properties.Settings.Default.JobUnitSystem == LengthUnit.USSurveyFoot)
                {
                    DisplaySettingsElement.SetSetting("DistanceUnits", distUnitsType.USSurveyFeet);
                }
                else if (Properties.Settings.Default.JobUnitSystem == LengthUnit.Metres)
                {
                    DisplaySettingsElement.SetSetting("DistanceUnits", distUnitsType.Metres);
                }
                else
                {
                    DisplaySettingsElement.SetSetting("DistanceUnits", distUnitsType.InternationalFeet);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Dispatcher.Invoke returns the async lambda's Task, and awaiting
        /// it means the caller resumes only after every step has finished. The project's CSIB
        /// string is converted into a coordinate JXL and kept in JobXML_CRS for SetJobXML to use on
        /// reset; an empty string leaves JobXML_CRS null.
        /// </summary>
        private async Task DoProjectInit()
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                var csibString = await attributesClient.GetCsib64FromProject();
                JobXML_CRS = !(string.IsNullOrEmpty(csibString)) ? await coordinatesAPIClient.GetCoordinateJxlFromID(csibString) : null;

                var customerRef = await GetProjectAttribute(SettingsData.CustomerReferenceTag);
                ProjectCustomerReference = customerRef;
                ReferenceNumber = ProjectCustomerReference;
                await GetRemovableFiles();

                await LoadProjectFiles(ProjectFilesSelector);
                RaisePropertyChanged(nameof(FxlSelection.FxlFiles), nameof(FxlSelection));
                // Set linked state from dataset.
                SetProjectFileLinks(ProjectFilesSelector, JobXML?.XPathSelectElement("JOBFile/Environment"));

                using (var store = new Storage(aos.CurrentProjectPath))
                {
                    // The job's creator is the current user as recorded in the local project
                    // store.
                    JobToDo.CreatedBy = store.Persons.Get(store.CurrentUserIdentifier);
                }
            });
        }

        XElement CoordinateSystemElement => JobXML?.XPathSelectElement("JOBFile/Environment/CoordinateSystem");
        XElement CoordinateSystem_CRS => JobXML_CRS?.XPathSelectElement("JOBFile/Environment/CoordinateSystem");
        private XElement JobPropertiesElement => JobXML?.XPathSelectElement("JOBFile/Environment/JobProperties");

        private void InitFromJobXML()
        {
            try
            {
                // Reference number.
                if (!String.IsNullOrEmpty(JobPropertiesElement?.GetSetting("Reference")))
                {
                    ReferenceNumber = JobPropertiesElement?.GetSetting("Reference");
                }
                // Description
                JobToDo.Text = JobPropertiesElement?.GetSetting("Description");
                RaisePropertyChanged(nameof(JobToDo));

                // Assignees
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Assignees.IsEditing = true;
                    Assignees.Principals.Clear();
                    Assignees.Principals.AddRange(JobToDo.AssignedTo);
                }, DispatcherPriority.Background);

                SetFormatters(DisplaySettingsElement);
                LoadJobFiles(JobFilesSelector, this, JobToDo);

                // Pending additions are dropped once LoadJobFiles has filled the job selector,
                // before links and the tree are rebuilt.
                this.JobFilesViewParameter.JobFileAdditions.Clear();
                SetProjectFileLinks(ProjectFilesSelector, JobXML?.XPathSelectElement("JOBFile/Environment"));
                ConstructConnectConfig();
            }
            catch (Exception ex)
            {
                aot.Error($"InitFromJobXML task faulted for job {JobToDo.Title}", ex);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return Host.UI.ShowMessageDialog("Failed to open the job for editing. Please exit the application and try again.");
                });
            }
        }

        private void InitializeJobTodo()
        {
            var newJobTodo = new Todo
            {
                Identifier = Guid.NewGuid().ToString(),
                Priority = "NORMAL",
                Status = "NEW",
                Type = "Survey",
                Title = JobToDo?.Title == null ? GetUniqueJobTitle() : JobToDo.Title,
                AssignedTo = new List<Principal>()
            };
            JobFolderLocation = JobToDo?.Title == null ? string.Empty : JobFolderLocation;
            //Reference Number
            ReferenceNumber = string.IsNullOrEmpty(ReferenceNumber) ? ProjectCustomerReference : ReferenceNumber;

            JobToDo = newJobTodo;
            RaisePropertyChanged(nameof(JobName));
        }
        /// <summary>
        /// Adds any missing Reductions, AssociatedFiles with LinkedFiles and ActiveMapFiles,
        /// CoordinateSystem and JobProperties elements, so later XPath reads find them. It expects
        /// JOBFile/Environment to be present.
        /// </summary>
        private void ProvisionJobXMLMandatoryProperties()
        {
            if (JobXML.XPathSelectElement("JOBFile/Reductions") == null)
            {
                JobXML.XPathSelectElement("JOBFile")?.Add(new XElement("Reductions"));
            }
            if (JobXML.XPathSelectElement("JOBFile/Environment/AssociatedFiles") == null)
            {
                JobXML.XPathSelectElement("JOBFile/Environment").Add(new XElement("AssociatedFiles"));
            }
            var associatedFiles = JobXML.XPathSelectElement("JOBFile/Environment/AssociatedFiles");
            if (associatedFiles.Element("LinkedFiles") == null)
            {
                associatedFiles.Add(new XElement("LinkedFiles"));
            }
            if (associatedFiles.Element("ActiveMapFiles") == null)
            {
                associatedFiles.Add(new XElement("ActiveMapFiles"));
            }
            if (JobXML.XPathSelectElement("JOBFile/Environment/CoordinateSystem") == null)
            {
                JobXML.XPathSelectElement("JOBFile/Environment").Add(new XElement("CoordinateSystem"));
            }
            if (JobXML.XPathSelectElement("JOBFile/Environment/JobProperties") == null)
            {
                JobXML.XPathSelectElement("JOBFile/Environment").Add(new XElement("JobProperties"));
            }
        }
        private string GetUniqueJobTitle()
        {
            IEnumerable<string> allTitles = null;
            var title = DefaultTitle;
            if (ProjectIsOpen)
            {
                using (var store = new Brimeto.Connect.Data.Storage(aos.CurrentProjectPath))
                {
                    var allTodos = store.Todos.Where(tt => tt.Type == "Survey").ToList();
                    if (allTodos.Any())
                    {
                        allTitles = allTodos.OrderBy(tt => tt.Created).Select(tt => tt.Title).ToArray();
                        title = allTodos.OrderBy(tt => tt.Created).Select(tt => tt.Title).Last().TrimStart().TrimEnd();
                    }
                }
            }

            // Only used as-is when the title neither starts with a date nor ends with a digit;
            // that title is cut to 29 characters first.
            var uniqueTitle = title.Substring(0, Math.Min(title.Length, 29));
            try
            {
                // Only the first space-separated word is parsed, in either day order, so
                // "05-03-2024 extra" counts as dated.
                if (DateTime.TryParseExact(title.Split(' ').FirstOrDefault(), new[] { "MM-dd-yyyy", "dd-MM-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                {
                    title = DefaultTitle;
                    uniqueTitle = title;
                }
                else if (char.IsDigit(title[title.Length - 1]))
                {
                    // The format string of zeros keeps leading zeros: "09" becomes "10" and "099"
                    // becomes "100". A digit run too long for a long throws, and the catch keeps
                    // whatever uniqueTitle held.
                    uniqueTitle = Regex.Replace(title, @"\d+\z",
                        m => (long.Parse(m.Value, CultureInfo.InvariantCulture) + 1).ToString(new string('0', m.Value.Length), CultureInfo.InvariantCulture));
                }

                int suffix = 2;
                while (allTitles != null && allTitles.Any(tt => tt.Equals(uniqueTitle, StringComparison.InvariantCultureIgnoreCase)))
                    uniqueTitle = title + " " + (suffix++).ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                aot.Warn("Failed to auto-increment job title", ex);
            }

            // Generated titles never exceed 32 characters.
            return uniqueTitle.Substring(0, Math.Min(uniqueTitle.Length, 32));
        }
        private bool JobNameIsValid()
        {
            string invalidChars = "$\"*/:<>?\\|";
            // The same characters that OnSaveJob's dialog lists as forbidden.
            return !JobToDo.Title.Any(c => invalidChars.Contains(c));
        }

        /// <summary>
        /// Asks the job service for the project's jobs and compares their names with the trimmed
        /// title, exactly and case-sensitively.
        /// </summary>
        private async Task<bool> JobNameIsUnique()
        {
            using (var store = new Brimeto.Connect.Data.Storage(aos.CurrentProjectPath))
            {
                var project = store.Project.Get();
                var projIdentifier = jobServiceClient.GetProjectTrnId(project.Identifier, project.Location);
                return !(await jobServiceClient.GetJobsList(projIdentifier)).Any(td => td.Name == JobToDo.Title.TrimStart().TrimEnd());
            }
        }
        private bool JobFolderLocationIsValid()
        {
            try
            {
                // A lone separator means the project root and is validated as an empty path; any
                // exception counts as invalid.
                return Validator.JobPathName(jobFolderLocation == DirectorySeparatorString ? string.Empty : jobFolderLocation, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Today's date, month first under en-US and day first under any other culture, with
        /// invariant digits.
        /// </summary>
        private string DefaultTitle
        {
            get
            {
                if (!CultureInfo.CurrentCulture.Equals(CultureInfo.CreateSpecificCulture("en-US")))
                    return DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
                return DateTime.Now.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Applies a manifest to JobXML. The Changed handler is detached while the coordinate
        /// system is replaced, so those replacements do not each restart the timer. The timer is
        /// then restarted explicitly once. Embedded points are merged, and the feature code library
        /// (only if it exists on disk) plus each linked data path are written into AssociatedFiles.
        /// </summary>
        private void UpdateJobXml(Manifest manifest, bool isVisible = false)
        {
            try
            {
                if (manifest != null)
                {
                    JobXML.XPathSelectElement("JOBFile/Environment").Changed -= EnvironmentElement_Changed;
                    SetCoordinateSystems(manifest.CoordinateSystemAndUnits);
                    debounceTimer.Stop();
                    debounceTimer.Start();
                    JobXML.XPathSelectElement("JOBFile/Environment").Changed += EnvironmentElement_Changed;

                    WriteEmbeddedDataPoints(manifest, isVisible);

                    var files = new List<FileAttachment>();
                    // Didn't seem to make sense to link point cloud in field app...   
                    if (!string.IsNullOrEmpty(manifest.FeatureCodeLibrary) && File.Exists(manifest.FeatureCodeLibrary))
                    {
                        files.Add(new FileAttachment(Path.GetFileName(manifest.FeatureCodeLibrary), manifest.FeatureCodeLibrary));
                    }
                    files.AddRange(manifest.LinkedData.Select(l => new FileAttachment(Path.GetFileName(l.DataPath), l.DataPath)));
                    var associatedFiles = JobXML.XPathSelectElement("JOBFile/Environment/AssociatedFiles");
                    if (associatedFiles == null)
                    {
                        ProvisionJobXMLMandatoryProperties();
                        associatedFiles = JobXML.XPathSelectElement("JOBFile/Environment/AssociatedFiles");
                    }
                    UpdateAssociatedFilesElement(files, associatedFiles);
                }
            }
            catch (Exception ex)
            {
                aot.Error("Problem updating Job JXL from manifest", ex);
            }
        }

        /// <summary>
        /// After the manifest's points are merged into Reductions, duplicates sharing Name, ID and
        /// Code are removed, keeping the first of each group. For example, two points "1"/"10"/"CP"
        /// leave one behind.
        /// </summary>
        private void WriteEmbeddedDataPoints(Manifest manifest, bool toAppend)
        {
            //Fetch Points from dtm and append to reduction part of jxl.
            if (manifest.EmbeddedData != null && manifest.EmbeddedData.Any())
            {
                if (JobXML.Element("JOBFile").Element("Reductions") == null)
                {
                    JobXML.Element("JOBFile").Add(new XElement("Reductions"));
                }
                GetReductionElements(manifest, toAppend).Elements("Point").GroupBy(g => new { Name = g.Element("Name").Value, Id = g.Element("ID").Value, Code = g.Element("Code").Value }).SelectMany(m => m.Skip(1)).Remove();
            }
        }

        /// <summary>
        /// fetch points xml element from .dtm file and return the combined reductions element for job
        /// </summary>
        /// <param name="manifest"> model to fetch </param>
        private XElement GetReductionElements(Manifest manifest, bool toAppend)
        {
            var jxlJobFile = JobXML.Element("JOBFile");
            var embedReductions = jxlJobFile.Element("Reductions");
            var points = new List<XElement>();
            foreach (var jsonData in manifest.EmbeddedData)
            {
                if (File.Exists(jsonData.DataPath))
                {
                    var xdata = XDocumentHelper.LoadUsingStream(jsonData.DataPath);
                    var fetchedPoints = xdata.XPathSelectElements("JOBFile/Reductions/Point");
                    if (fetchedPoints != null && fetchedPoints.Any())
                        points.AddRange(fetchedPoints);
                }
            }
            // When not appending, existing points are cleared first so the manifest's points
            // replace them. The fetched points already belong to their files' documents, so Add
            // stores copies.
            if (!toAppend)
                embedReductions.Elements("Point").Remove();
            if (points.Any())
                embedReductions.Add(points);
            return embedReductions;
        }

        /// <summary>
        /// Reset is skipped because InitFromJobXML clears and refills the collection. Every other
        /// change overwrites AssignedTo with a copy of the current principals.
        /// </summary>
        private void Principals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset) return;

            JobToDo.AssignedTo = new List<Principal>(Assignees.Principals);
            RaisePropertyChanged(nameof(JobToDo));
        }

        /// <summary>
        /// Rebuilds LinkedFiles from LinkedFilesUI plus the selected feature code library. A paired
        /// file is added only when no entry with the same ConnectPath and Name exists.
        /// </summary>
        private void UpdateJobLinkedFiles()
        {
            LinkedFiles.Clear();
            if (FxlSelection.SelectedFxlFile != null)
                LinkedFilesUI.Add(FxlSelection.SelectedFxlFile);
            foreach (var file in LinkedFilesUI)
            {
                LinkedFiles.Add(new FileAttachment(file.GetConnectFiles()));
                if (file.PairedFiles != null && file.PairedFiles.Any())
                    foreach (var f in file.PairedFiles)
                    {
                        if (!LinkedFiles.Any(i => i.ConnectPath == f.Path && i.Name == f.DisplayName))
                            LinkedFiles.Add(new FileAttachment(f.GetConnectFiles()));
                    }
            }
        }

        /// <summary>
        /// Collects the files to list in AssociatedFiles and writes them to JobXML. It then uploads
        /// the available linked and new files to the project root, with feature code files passed
        /// separately. If any upload fails, their names are returned and the job is not saved.
        /// </summary>
        private async Task<IEnumerable<string>> CreateOrUpdateJob()
        {
            #region Update Linked files

            UpdateJobLinkedFiles();

            #endregion Update Linked files
            var filesToLink = new List<FileAttachment>();

            // IsLinked is three-state. Job files flagged true are taken, those flagged false are
            // skipped, and null ones are taken unless their extension is a world file extension.
            if (JobFilesSelector.Files.Where(ff => ff.IsLinked ?? true).Any())
            {
                filesToLink.AddRange(JobFilesSelector.Files.Where(ff => ff.IsLinked ?? !Config.AllWorldFileExtensions.Contains(Path.GetExtension(ff.Name))).ToArray());
            }

            LinkedFiles.Where(i => !Config.AllWorldFileExtensions.Contains(Path.GetExtension(i.Name))).ForEach(i => filesToLink.Add(i));

            UpdateAssociatedFilesElement(filesToLink, JobXML?.XPathSelectElement("JOBFile/Environment/AssociatedFiles"));

            // New uploads are merged into the linked set, skipping any that are Equal to one
            // already present.
            var AttachedFiles = new List<FileAttachment>(LinkedFiles);
            NewFilesList.ForEach(f =>
            {
                if (!AttachedFiles.Any(x => x.Equals(f)))
                    AttachedFiles.Add(f);
            });
            //1.Update Project Files 
            var projectUpdateResult = await UpdateProjectFiles(Progress, AttachedFiles.Where(ff => ff.IsAvailable && Config.FeatureCodeExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase))), AttachedFiles.Where(ff => ff.IsAvailable), "/");
            // A non-empty list stops the save here and is shown to the user by OnSaveJob.
            var failedFiles = projectUpdateResult.FailedFiles;
            if (!failedFiles.Any())
            {
                return await SaveJob();
            }
            return failedFiles;
        }

        /// <summary>
        /// Copies DisplaySettings and CoordinateSystem from the referenced JXL file into JobXML,
        /// when that file exists. lastCsPaths is reset so the next ApplyJobCoordinateSystemFiles
        /// downloads the files for the new system.
        /// </summary>
        public void SetCoordinateSystems(string coordinateSystemAndUnits)
        {
            try
            {
                if (!string.IsNullOrEmpty(coordinateSystemAndUnits) && File.Exists(coordinateSystemAndUnits))
                {
                    var referenceDoc = XDocumentHelper.LoadUsingStream(coordinateSystemAndUnits);
                    DisplaySettingsElement.ReplaceWith(referenceDoc.XPathSelectElement("JOBFile/Environment/DisplaySettings"));
                    lastCsPaths = Array.Empty<string>();
					CoordinateSystemElement.ReplaceWith(referenceDoc.XPathSelectElement("JOBFile/Environment/CoordinateSystem"));
                }
                RaiseJXLChanged();
            }
            catch (Exception ex)
            {
                aot.Error("Problem in updating manifest coordinate system", ex);
            }
        }
        private async Task<IEnumerable<string>> SaveJob()
        {
            Progress?.Report("Saving job...");
            JobToDo.Title = JobToDo.Title.TrimStart().TrimEnd();
            JobXML.Element("JOBFile").SetAttributeValue("jobName", JobToDo.Title);
            JobPropertiesElement.SetSetting("Reference", ReferenceNumber);
            JobPropertiesElement.SetSetting("Description", JobToDo.Text);
            var jobUser = string.Empty;
            if (JobToDo.AssignedTo.Any())
            {
                jobUser = JobToDo.AssignedTo.First().GetName();
            }
            JobPropertiesElement.SetSetting("Operator", jobUser);

            if (string.IsNullOrEmpty(JobToDo.Text))
            {
                JobToDo.Text = "Job assignment";
            }

			// Remove datum shift grid file references. The combined grid file is found by
            // matching the datum name.
            CoordinateSystemElement.XPathSelectElement("Datum/LatitudeShiftGridFileName")?.Remove();
            CoordinateSystemElement.XPathSelectElement("Datum/LongitudeShiftGridFileName")?.Remove();
            CoordinateSystemElement.XPathSelectElement("Datum/HeightShiftGridFileName")?.Remove();

            AttachmentDescriptor jobXMLDescriptor = null;
            var jobRemoteId = JobToDo.Identifier;
            var jobName = await GetJobFileName(JobToDo);
            var jobFileName = jobName + ".jxl";

            Todo jobTodo;
            using (var store = new Storage(aos.CurrentProjectPath))
            {
                if (IsEditMode)
                {
                    ClearInvalidAssignees(store, JobToDo);
                    jobTodo = store.Todos.Update(JobToDo);
                }
                else
                {
                    jobTodo = store.Todos.Insert(JobToDo);
                }
                jobXMLDescriptor = GetAttachmentDescriptor(JobToDo, jobFileName);
                var jobXMLStreamBytes = Encoding.UTF8.GetBytes(JobXML.ToString());
                using (var jobXMLStream = new MemoryStream(jobXMLStreamBytes))
                {
                    if (jobXMLDescriptor == null)
                    {
                        var embedFile = await store.Attachments.EmbedFileAsync(jobTodo.Id, jobFileName, jobXMLStream);
                    }
                    else
                    {
                        // The stored file is unlinked, rewritten with the new JXL bytes and linked
                        // again.
                        var storeFile = store.Files.Get(jobXMLDescriptor.EntityDescriptor.Id);
                        store.Attachments.Unlink(JobToDo, storeFile);
                        await storeFile.UpdateFileAsync(jobXMLStream);
                        store.Attachments.Link(JobToDo, storeFile);
                    }
                }

                // A new Progress is created for each phase to show its message.
                Progress = new Progress();
                Progress.Report("Syncing...");
                await todoSync.PushAsync(Host, CancellationToken.None);
                Progress = new Progress();
                Progress.Report("Syncing ...");
                await todoSync.PullAsync(Host);
                await fileSync.PullAsync(Host, CancellationToken.None);

                Progress = new Progress();
                Progress.Report("Updating Tags for TODO files...");

                // The identifier is read back after push and pull, and used for every attribute
                // call that follows.
                var todoForTask = store.Todos.Get(jobTodo.Id);
                todoRemoteId = jobRemoteId = todoForTask?.Identifier;
            }
            await UploadJobFolderLocation(jobRemoteId);
            var failedAttachments = await UpdateJobAttachments().ConfigureAwait(false);
            if (jobXMLDescriptor == null)
            {
                // The job name attribute is only written when the JXL was embedded new in this
                // call.
                var jobNameAttribute = await attributesClient.GetToDoAttributeAsync(jobRemoteId, SettingsData.JobAttachmentNameTag);
                if (jobNameAttribute != null)
                {
                    await attributesClient.SetToDoAttributeValueAsync(jobRemoteId, jobNameAttribute?.Id, jobName);
                }
            }

            if (Manifest?.TBCProjectId != null)
            {
                var geoIdAttribute = await attributesClient.GetToDoAttributeAsync(jobRemoteId, SettingsData.TBCProjectId);
                if (geoIdAttribute != null)
                {
                    await attributesClient.SetToDoAttributeValueAsync(jobRemoteId, geoIdAttribute?.Id, Manifest.TBCProjectId.ToString());
                }
            }

            await SaveAssociatedFilesAttribute(jobRemoteId, JobXML.XPathSelectElement("JOBFile/Environment/AssociatedFiles")?.ToString());
            // Reductions are emptied in memory after AssociatedFiles is saved as an attribute; the
            // uploaded JXL already contains the points.
            JobXML.Element("JOBFile").Element("Reductions").RemoveNodes();

            var fileNames = new List<string>();
            var mapLayers = new List<string>();

            var attachedFiles = new List<FileAttachment>();

            // Job files flagged true or left null are sorted by extension into linked files and
            // map layers. LinkedFiles is then processed the same way, with false instead of true
            // as the last argument.
            if (JobFilesSelector.Files.Where(ff => ff.IsLinked ?? true).Any())
            {
                attachedFiles.AddRange(JobFilesSelector.Files
                    .Where(ff => ff.IsLinked ?? true)
                    .ToArray());
            }

            var linkedFilesByExtension = attachedFiles
                .Where(ff => Config.LinkedFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                .ToArray();

            fileNames.AddRange(GetIdentifiersForAttachedFiles(jobRemoteId, linkedFilesByExtension, true));

            var mapLayersByExtensions = attachedFiles
                .Where(ff => Config.MapLayerExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                .ToArray();

            mapLayers.AddRange(GetIdentifiersForAttachedFiles(jobRemoteId, mapLayersByExtensions, true));

            linkedFilesByExtension = LinkedFiles
                .Where(ff => Config.LinkedFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                .ToArray();
            fileNames.AddRange(GetIdentifiersForAttachedFiles(jobRemoteId, linkedFilesByExtension, false));

            mapLayersByExtensions = LinkedFiles
                .Where(ff => Config.MapLayerExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)))
                .ToArray();

            mapLayers.AddRange(GetIdentifiersForAttachedFiles(jobRemoteId, mapLayersByExtensions, false));

            await UpdateAttributeForJob(jobRemoteId, SettingsData.LinkedFilesTag, fileNames).ConfigureAwait(false);
            await UpdateAttributeForJob(jobRemoteId, SettingsData.ActiveMapFilesTag, mapLayers).ConfigureAwait(false);

            return failedAttachments;
        }

        private async Task<ConnectAttribute> UpdateAttributeForJob(string jobRemoteId, string Tagname, IEnumerable<string> tagslist)
        {
            var tempids = string.Join(",", tagslist.Where(s => !string.IsNullOrEmpty(s)));

            ConnectAttribute updateFileLinkAttribute = await attributesClient.GetToDoAttributeAsync(jobRemoteId, Tagname);
            ConnectAttribute attributeResult = null;
            if (updateFileLinkAttribute != null)
            {
                if (SettingsData.IsTodoFileAttribute(Tagname))
                    tempids = attributesClient.GetValidFileTags(tempids, jobRemoteId);
                attributeResult = await attributesClient.SetToDoAttributeValueAsync(jobRemoteId, updateFileLinkAttribute?.Id, tempids);
            }
            else
            {
                aot.Error("TODO Connect Attribute " + Tagname + " not initialised for the project");
            }
            return attributeResult;
        }

        private async Task UploadJobFolderLocation(string jobRemoteId)
        {
            if (!string.IsNullOrEmpty(JobFolderLocation))
            {
                var jobFolderLocAttr = await attributesClient.GetToDoAttributeAsync(jobRemoteId, SettingsData.JobFolderLocation);
                if (jobFolderLocAttr != null)
                {
                    await attributesClient.SetToDoAttributeValueAsync(
                        jobRemoteId, jobFolderLocAttr?.Id, JobFolderLocation);
                }
            }
            using (var store = new Storage(aos.CurrentProjectPath))
            {
                store.SetProperty(JobToDo, jobRemoteId, JobFolderLocation);
            }

            // Run pull of latest todo info...
            await todoSync.PullAsync(Host);

        }

        /// <summary>
        /// Order of work: detaches from unlinks first, then unlinks deleted files and pushes and
        /// pulls if there were deletions, then embeds additions and refreshes changed files in
        /// parallel. A final push runs if any additions or updates were pending, and the lists are
        /// then cleared. Returns the names of additions that could not be embedded.
        /// </summary>
        private async Task<IEnumerable<string>> UpdateJobAttachments()
        {
            var problems = new List<string>();

            if (JobToDo != null)
            {
                await Task.WhenAll(unlinks.Select(uu => DetachJobFiles(uu.Key, uu.Value)));

                // Remove
                JobFilesViewParameter.JobFileDeletions.ForEach(deleted =>
                {
                    try
                    {
                        using (var store = new Brimeto.Connect.Data.Storage(aos.CurrentProjectPath))
                        {
                            LocalFile file = store.Files.Get(deleted.Id);
                            if (file != null)
                            {
                                store.Attachments.Unlink(JobToDo, file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        aot.Error($"Failed to detach file attachment {deleted.Name} from job", ex);
                    }
                });
                if (JobFilesViewParameter.JobFileDeletions.Any())
                {
                    JobFilesViewParameter.JobFileDeletions.Clear();
                    await todoSync.PushAsync(Host).ConfigureAwait(false);
                    await todoSync.PullAsync(Host, JobToDo.Identifier).ConfigureAwait(false);
                }

                // Add new ones
                await Task.WhenAll(JobFilesViewParameter.JobFileAdditions.Select(aa => AttachJobFile(aa, problems)));

                // Update
                await Task.WhenAll(JobFilesViewParameter.JobFileUpdates.Select(aa => UpdateJobAttachment(aa.Key)));

                // Push changes if there are some
                if (JobFilesViewParameter.JobFileAdditions.Any() || JobFilesViewParameter.JobFileUpdates.Any())
                {
                    await todoSync.PushAsync(Host);
                    if (JobFilesViewParameter.JobFileUpdates.Any())
                    {
                        await todoSync.PullAsync(Host, JobToDo.Identifier).ConfigureAwait(false);
                        await fileSync.PullAsync(Host).ConfigureAwait(false);
                    }
                    JobFilesViewParameter.JobFileAdditions.Clear();
                    JobFilesViewParameter.JobFileUpdates.Clear();
                }
            }

            return problems;
        }

        /// <summary>
        /// A file counts as added only when it is available and exists on disk. Otherwise, or on an
        /// exception, its name is recorded in problems.
        /// </summary>
        private async Task AttachJobFile(FileAttachment newOne, IList<string> problems)
        {
            bool added = false;
            try
            {
                using (var store = new Brimeto.Connect.Data.Storage(aos.CurrentProjectPath))
                {
                    if (newOne.IsAvailable && File.Exists(newOne.Path))
                    {
                        using (var stream = newOne.GetStream())
                        {
                            await store.Attachments.EmbedFileAsync(JobToDo, newOne.Name, stream);
                            added = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error($"Failed to add file attachment {newOne.Name} to job", ex);
            }
            if (!added)
            {
                problems.Add(newOne.Name);
            }
        }

        /// <summary>
        /// Re-uploads only when the stored hash differs (case-insensitive). The link is restored in
        /// finally so the file stays attached to the job even if the upload throws.
        /// </summary>
        private async Task UpdateJobAttachment(FileAttachment updatee)
        {
            try
            {
                using (var store = new Brimeto.Connect.Data.Storage(aos.CurrentProjectPath))
                {
                    var storeFile = store.Files.Get(updatee.Id);
                    if (storeFile != null && !storeFile.Hash.Equals(updatee.Hash, StringComparison.InvariantCultureIgnoreCase))
                    {
                        store.Attachments.Unlink(JobToDo, storeFile);
                        try
                        {
                            using (var stream = updatee.GetStream())
                            {
                                await storeFile.UpdateFileAsync(stream);
                            }
                        }
                        finally
                        {
                            store.Attachments.Link(JobToDo, storeFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                aot.Error($"Failed to update file attachment {updatee.Name} to job", ex);
            }
        }

        private bool HasScaleOnlyCoordinateSystem
        {
            get
            {
                var projType = CoordinateSystemElement.GetSetting("Projection/Type");
                return !String.IsNullOrEmpty(projType) && projType == "ScaleOnly";
            }
        }

        private bool HasSnakeGridCoordinateSystem
        {
            get
            {
                var projType = CoordinateSystemElement.GetSetting("Projection/Type");
                return !String.IsNullOrEmpty(projType) && projType == "SnakeGrid";
            }
        }

        /// <summary>
        /// A project height is required unless the projection is ScaleOnly or SnakeGrid; a missing
        /// or non-numeric ProjectLocationHeight then counts as absent.
        /// </summary>
        private bool ProjectHeightNeeded
        {
            get
            {
                var projLocationHeight = CoordinateSystemElement.GetSetting("LocalSite/ProjectLocationHeight");
                return !HasScaleOnlyCoordinateSystem && !HasSnakeGridCoordinateSystem && (String.IsNullOrEmpty(projLocationHeight) || !InvariantCulture.TryParseDouble(projLocationHeight, out _));
            }
        }

        /// <summary>
        /// Every change inside Environment restarts the debounce wait; nothing happens before a
        /// Host is set.
        /// </summary>
        private void EnvironmentElement_Changed(object sender, XObjectChangeEventArgs e)
        {
            if (Host == null)
                return;
            debounceTimer.Stop();
            debounceTimer.Start();
        }
        /// <summary>
        /// async void timer callback. The semaphore makes a second tick wait until the first reload
        /// finishes, so formatters and coordinate files are applied one pass at a time.
        /// </summary>
        private async void RespondToEnvironmentChange(object sender, EventArgs e)
        {
            if (!ProjectIsOpen) return;

            // The following is put in place to ensure we don't end up looping this method
            // while files are loading, or job coordinate system is being changed by the user.
            await environmentChangeMutex.WaitAsync();
            try
            {
                SetFormatters((JobXML?.XPathSelectElement("JOBFile/Environment/DisplaySettings")));
                await ApplyJobCoordinateSystemFiles();
                RaisePropertyChanged(nameof(DisplaySettingsElement));
            }
            catch (Exception ex)
            {
                aot.Error(ex.Message);
            }
            finally
            {
                environmentChangeMutex.Release();
            }
        }

        /// <summary>
        /// Replaces the job files with the manifest's linked data, added as linked and not
        /// unlinkable. Its feature code library is flagged linked when the project selector already
        /// has a file of that name; otherwise it is added there as linked and unlinkable.
        /// </summary>
        private void UpdateFileSelectors(Manifest manifest)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                JobFilesSelector.Clear();
            });

            if (manifest?.LinkedData != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var fileAttachments = manifest.LinkedData.Select(ss => new FileAttachment(Path.GetFileName(ss.DataPath), ss.DataPath) { IsLinked = true, CanUnlink = false });
                    if (fileAttachments.Any())
                    {
                        JobFilesSelector.Add(this, fileAttachments.ToArray());
                    }
                    if (!string.IsNullOrEmpty(manifest.FeatureCodeLibrary))
                    {
                        var fileName = Path.GetFileName(manifest.FeatureCodeLibrary);
                        var file = ProjectFilesSelector.Files.SingleOrDefault(ff => ff.Name.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
                        if (file == null)
                        {
                            var newOne = new FileAttachment(fileName, manifest.FeatureCodeLibrary)
                            {
                                IsLinked = true,
                                CanUnlink = true
                            };
                            ProjectFilesSelector.Add(this, newOne);
                        }
                        else
                        {
                            file.IsLinked = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// While Progress is set, CanSave is false. Files are downloaded only when the required
        /// file names differ from lastCsPaths. A combined datum grid found or built replaces the
        /// individual latitude, longitude and height grid files in the list. Errors are logged, and
        /// finally Progress is cleared and CanSave raised.
        /// </summary>
        private async Task ApplyJobCoordinateSystemFiles()
        {
            try
            {
                using (Progress = new Progress())
                {
                    RaisePropertyChanged(nameof(CanSave));
                    Progress.Report("Loading Coordinate System files...");

                    var csElement = CoordinateSystemElement;

                    var csFilePaths = GetCoordinateSystemFileNames(csElement);

                    var currentCsFilePaths = lastCsPaths.Select(pp => Path.GetFileName(pp));

                    // Set comparison both ways: needed {"a.cal","b.ggf"} against last {"a.cal"}
                    // differs, so files are fetched, while identical sets skip the download.
                    if (csFilePaths.Except(currentCsFilePaths).Any() || currentCsFilePaths.Except(csFilePaths).Any())
                    {
                        var downloadedCsFilePaths = await DownloadMissingCoordinateSystemFiles(csFilePaths, csElement);

                        var cdgPath = GetCombinedDatumShiftGridPath(csElement.Element("Datum"));
                        var cdgLatFile = csElement.XPathSelectElement("Datum/LatitudeShiftGridFileName")?.Value;
                        var cdgLonFile = csElement.XPathSelectElement("Datum/LongitudeShiftGridFileName")?.Value;
                        var cdgHtFile = csElement.XPathSelectElement("Datum/HeightShiftGridFileName")?.Value;
                        if (File.Exists(cdgPath) || CombineDatumShiftGridFiles(cdgPath, cdgLatFile, cdgLonFile, cdgHtFile))
                        {
                            downloadedCsFilePaths.Add(cdgPath);
                        }
                        if (!string.IsNullOrEmpty(cdgLatFile))
                        {
                            // Single needs exactly one matching path; otherwise it throws, the
                            // catch runs, and lastCsPaths keeps its old value.
                            downloadedCsFilePaths.Remove(downloadedCsFilePaths.Single(ff => Path.GetFileName(ff).Equals(cdgLatFile, StringComparison.InvariantCultureIgnoreCase)));
                        }
                        if (!string.IsNullOrEmpty(cdgLonFile))
                        {
                            downloadedCsFilePaths.Remove(downloadedCsFilePaths.Single(ff => Path.GetFileName(ff).Equals(cdgLonFile, StringComparison.InvariantCultureIgnoreCase)));
                        }
                        if (!string.IsNullOrEmpty(cdgHtFile))
                        {
                            downloadedCsFilePaths.Remove(downloadedCsFilePaths.Single(ff => Path.GetFileName(ff).Equals(cdgHtFile, StringComparison.InvariantCultureIgnoreCase)));
                        }
                        lastCsPaths = downloadedCsFilePaths.ToArray();
                    }

                    UpdateProjectFilesSelector(lastCsPaths);
                }
            }
            catch (Exception ex)
            {
                aot.Error($"Unexpected error in Applying coordinate files " + ex.Message);
            }
            finally
            {
                Progress = null;
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        /// <summary>
        /// On the UI thread, the previous pass's entries are removed from LinkedFilesUI and the new
        /// paths not already present are added as linked, unlinkable entries. In the project
        /// selector, coordinate-system files not in the set are hidden and unlinked, and those in
        /// it are shown and linked.
        /// </summary>
        private void UpdateProjectFilesSelector(IEnumerable<string> csFilePaths)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                LinkedFilesUI.RemoveAll(f => cslocalfile.Any(xx => xx.Contains(f.DisplayName)));
                cslocalfile = new List<string>(csFilePaths);

                csFilePaths.Where(path => !LinkedFilesUI.Any(ff => ff.Path.Equals(path, StringComparison.InvariantCultureIgnoreCase))).ToArray().ForEach(path =>
                {
                    var displayfile = new ConnectFilesUI(new FileAttachment(Path.GetFileName(path), path) { IsLinked = true, CanUnlink = false }, true);
                    displayfile.IsLinked = true;
                    displayfile.IsLinkable = true;
                    var obj = displayfile;
                    LinkedFilesUI.Add(obj);
                });

                ProjectFilesSelector.Files.Where(ff => Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase))).ForEach(aa =>
                {
                    var chosen = csFilePaths.Any(pp => Path.GetFileName(pp).Equals(aa.Name, StringComparison.InvariantCultureIgnoreCase));
                    aa.IsHidden = !chosen;
                    aa.IsLinked = chosen;
                });

                ProjectConnectAttachmentConfig?.SystemFilesCollection.Clear();
                RaisePropertyChanged(nameof(JobFilesViewParameter));
            });
        }

        /// <summary>
        /// For GridName "Grid1" the result is "Grid1.cdg" in the geodata folder; an empty or
        /// missing GridName yields an empty string.
        /// </summary>
        private string GetCombinedDatumShiftGridPath(XElement datumElement)
        {
            string path = string.Empty;
            if (!string.IsNullOrEmpty(datumElement?.Element("GridName")?.Value))
            {
                path = Path.Combine(aos.GeodataFolder, datumElement.Element("GridName").Value + ".cdg");
            }
            return path;
        }

        /// <summary>
        /// Needs a target path plus latitude and longitude grids; the height grid is optional. The
        /// file is rewritten when missing or older than the latitude grid, and true is returned
        /// whenever the inputs are present and no exception occurs, even if nothing was rewritten.
        /// </summary>
        private bool CombineDatumShiftGridFiles(string cdgPath, string latFile, string lonFile, string htFile)
        {
            bool combinedDatumGridFileAvailable = false;
            try
            {
                if (!string.IsNullOrEmpty(cdgPath) && !string.IsNullOrEmpty(latFile) && !string.IsNullOrEmpty(lonFile))
                {
                    var latPath = Path.Combine(aos.GeodataFolder, latFile);
                    var lonPath = Path.Combine(aos.GeodataFolder, lonFile);
                    var htPath = string.IsNullOrEmpty(htFile) ? string.Empty : Path.Combine(aos.GeodataFolder, htFile);

                    if (!File.Exists(cdgPath) || new FileInfo(cdgPath).LastWriteTimeUtc < new FileInfo(latPath).LastWriteTimeUtc)
                    {
                        var earthRadiusStr = CoordinateSystemElement?.Element("Ellipsoid")?.Element("EarthRadius")?.Value;
                        var flatteningStr = CoordinateSystemElement?.Element("Ellipsoid")?.Element("Flattening")?.Value;

                        double earthRadius = !string.IsNullOrEmpty(earthRadiusStr) ? InvariantCulture.ParseDouble(earthRadiusStr) : 0;
                        // The stored value is inverted before use, so "300" gives 1/300, about
                        // 0.00333; a missing value gives 0.
                        double flattening = !string.IsNullOrEmpty(flatteningStr) ? (double)(1 / InvariantCulture.ParseDouble(flatteningStr)) : 0;

                        cdgSerializer.Write(cdgPath, latPath, lonPath, htPath, earthRadius, flattening);
                    }
                    combinedDatumGridFileAvailable = true;
                }
            }
            catch (Exception ex)
            {
                aot.Error("Unexpected error generating combined datum shift grid file", ex);
            }
            return combinedDatumGridFileAvailable;
        }
        /// <summary>
        /// These parameters are rebuilt on read, so raising their names hands views elements from
        /// the current JobXML.
        /// </summary>
        private void RaiseJXLChanged()
        {
            RaisePropertyChanged(
                nameof(JobEnvironmentViewParameter),
                nameof(JobPointsViewParameter),
                nameof(DisplaySettingsElement)
            );
        }

        /// <summary>
        /// Drops pending file deletions, additions, updates and unlinks. lastCsPaths is emptied so
        /// the next environment pass fetches coordinate-system files again.
        /// </summary>
        private void ClearPage()
        {
            if (this.JobFilesViewParameter != null)
            {
                this.JobFilesViewParameter.JobName = JobName;
                this.JobFilesViewParameter.JobFileDeletions.Clear();
                this.JobFilesViewParameter.JobFileAdditions.Clear();
                this.JobFilesViewParameter.JobFileUpdates.Clear();
            }

            unlinks.Clear();
            lastCsPaths = Array.Empty<string>();
        }

        public void OnUnloadPage()
        {
            // A null title makes the next InitializeJobTodo generate a fresh unique title and
            // clear the folder location.
            JobToDo.Title = null;
            ReferenceNumber = string.Empty;
        }

        /// <summary>
        /// Attachments added to or removed from the job selector gain or lose the handler that
        /// re-raises CanSave.
        /// </summary>
        private void JobFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e.NewItems.Cast<FileAttachment>().ToArray().ForEach(aa =>
                        aa.PropertyChanged += AttachmentPropertyChanged);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.Cast<FileAttachment>().ToArray().ForEach(da =>
                        da.PropertyChanged -= AttachmentPropertyChanged);
                    break;
            }
            RaisePropertyChanged(nameof(CanSave));
        }

        /// <summary>
        /// New project files also get the CanSave handler. A shared file not yet in the tree (by
        /// name, and with an Id other than -1) is added to it and passed to OnLinkingConnectItem,
        /// which adds it to LinkedFilesUI unless it is already there.
        /// </summary>
        private void ProjectFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var newItems = e.NewItems == null ? new FileAttachment[] { } : e.NewItems.Cast<FileAttachment>().ToArray();
                    newItems.ForEach(aa => aa.PropertyChanged += AttachmentPropertyChanged);

                    if (ProjectConnectAttachmentConfig?.FileSet != null)
                    {
                        foreach (var i in newItems)
                        {
                            if (i.IsSharedFile && ProjectConnectAttachmentConfig.FileSet.SubFolders.FirstOrDefault(x => x.DisplayName == i.Name) == null && i.Id != -1)
                            {
                                ProjectConnectAttachmentConfig.FileSet.SubFolders.Add(new ConnectFilesUI(i, true));
                                RaisePropertyChanged(nameof(ProjectConnectAttachmentConfig.FileSetCollection));
                                Task.Run(async () => await OnLinkingConnectItem(ProjectConnectAttachmentConfig.FileSet.SubFolders.FirstOrDefault(ff => ff.DisplayName == i.Name)))
                                        .ContinueWith(t =>
                                        {
                                            t.LogErrors(aot, "Linking the file as referenced issue");
                                            RaisePropertyChanged(nameof(ProjectConnectAttachmentConfig.FileSet));
                                        });
                            }
                        }
                    }
                    break;
            }
            RaisePropertyChanged(nameof(CanSave));
        }

        private void AttachmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(CanSave));
        }

        /// <summary>
        /// Hands the current Host and selectors to the conflict resolver and waits for the
        /// addition. The resolver's returned map of ids to detach is merged into unlinks, creating
        /// missing keys and skipping ids already listed.
        /// </summary>
        public async Task HandleAddAsync(IFileAttachmentSelector receivingAttachmentSelector, FileAttachment fileAttachment)
        {
            if (!ProjectIsOpen) return;

            fileConflictResolver.Host = Host;
            fileConflictResolver.JobFileAttachmentSelector = JobFilesSelector;
            fileConflictResolver.ProjectFileAttachmentSelector = ProjectFilesSelector;

            RaisePropertyChanged(nameof(CanSave));

            await fileConflictResolver.AddWithConflictResolution(fileAttachment, receivingAttachmentSelector, true, false)
                .ContinueWith(t =>
                {
                    t.LogErrors(aot, "Problem handling file addition");
                    Dictionary<long, List<long>> unlinkedFiles = t.Result;

                    // Increment the unlinks dictionary if necessary 
                    if (unlinkedFiles != null && unlinkedFiles.Any())
                        unlinkedFiles.ForEach((k, v) =>
                        {
                            if (!unlinks.ContainsKey(k))
                                unlinks.Add(k, new List<long>());
                            v.ForEach(val =>
                            {
                                if (!unlinks[k].Any(vv => vv == val))
                                    unlinks[k].Add(val);
                            });
                        });

                    RaisePropertyChanged(nameof(CanSave));
                });
        }

        /// <summary>
        /// Only the semaphore is released here; the disposedValue flag makes repeated calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    environmentChangeMutex.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
