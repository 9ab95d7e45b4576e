/*
 * Drives the pipeline setup page. It lists a project's pipelines from the pipelines service, loads
 * the selected pipeline's job settings XML, options and joints, and turns the chosen feature
 * library file into checkable joint and weld attribute lists. It saves all of this back to the
 * service and then uploads and tags the supporting files. The view reads the option objects,
 * JobXML and the attribute lists through ViewParam properties that build a new wrapper on each
 * read, so edits reach the UI only through RaisePropertyChanged. Construction installs a default
 * XML template and default options, and Initialize loads the library list before the pipelines so
 * a loaded pipeline can find its library by name. A save runs in a fixed order: the pipeline
 * record, then options and joints, coordinate system files, option files, tally master files, the
 * job template and finally report style sheets.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.OtherAPIs;
using Seltevel.ProjectsFeature;
using Seltevel.Utils;
using Fusion;
using Fusion.Formatting;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using FenraLor.Pipelines.API;

#pragma warning disable CA1416 // This call site is reachable on all platforms. '...' is unsupported on...

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// Holds the editing state for one selected pipeline at a time. Selecting a pipeline replaces
    /// that state, and each save writes it back.
    /// </summary>
    public class ProjectSetupPipelinesViewModel : ProjectBaseViewModel, IDisposable
    {
        /// <summary>
        /// Used for listing, loading, saving and deleting pipelines, for their options, joints and
        /// joint mappings, and for downloading the files generated for a pipeline.
        /// </summary>
        private readonly IPipelinesServiceClient pipelinesSvcClient;
        /// <summary>
        /// Used only to fetch and download the default tally report style sheets.
        /// </summary>
        private readonly IDriveViewerClient driveViewerClient;
        /// <summary>
        /// InitPipelineOptions replaces these option objects as a whole. The ViewParam properties
        /// pass these same instances to the child views, so edits made there change them, and
        /// DoSavePipeline sends them to the service.
        /// </summary>
        private TallyingOptionsX TallyingOptions { get; set; }
        private AttributeLinkingOptions AttributeLinkingOptions { get; set; }
        private MappingOptions JointMappingOptions { get; set; }
        private AlignmentOptionsX AlignmentOptions { get; set; }
        private ComputeCoverOptionsX ComputeCoverOptions { get; set; }
        private ExclusionZoneOptionsX ExclusionZoneOptions { get; set; }

        /// <summary>
        /// Tally rows for the current pipeline. They come from the create dialog or from
        /// LoadPipeline, and are uploaded only when DoSavePipeline is called with saveJoints set,
        /// which happens on creation.
        /// </summary>
        private IList<Joint> Joints { get; set; }
        /// <summary>
        /// The selected pipeline's job settings document. Its Environment element carries the
        /// EnvironmentElement_Changed handler, so the handler must be detached before this property
        /// is given a new document.
        /// </summary>
        private XDocument JobXML { get; set; }
        /// <summary>
        /// A one-shot debounce of 700 ms that turns bursts of edits to the environment XML into a
        /// single property refresh.
        /// </summary>
        private DispatcherTimer debounceTimer;
        private Pipeline pipelineSelection;
        /// <summary>
        /// Changing the selection to a non-null pipeline starts a background load of that pipeline.
        /// CreatePipeline writes the backing field directly so that a pipeline not yet stored on
        /// the server is never loaded.
        /// </summary>
        public Pipeline PipelineSelection
        {
            get => pipelineSelection;
            set
            {
                if (SetValue(ref pipelineSelection, value) 
                    && pipelineSelection != null)
                {
                    LoadPipeline(pipelineSelection.ID);
                }
            }
        }

        /// <summary>
        /// Depends on TallyingOptions being non-null; the constructor guarantees this by calling
        /// InitPipelineOptions.
        /// </summary>
        public bool IsNewPipeline => TallyingOptions.IsNewPipeline;

        /// <summary>
        /// Starts with one placeholder entry with ID -1 so the drop-down shows loading text.
        /// LoadPipelines clears it, and CreatePipeline removes it if it is still present.
        /// </summary>
        public ObservableCollection<Pipeline> Pipelines { get; }
            = new ObservableCollection<Pipeline>() { new Pipeline { ID=-1, Name="Loading..."} };
        
        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                SetValue(ref isLoading, value);
            }
        }

        private string loadingStatus;
        /// <summary>
        /// A non-empty status turns IsLoading on and an empty one turns it off. Finishing code sets
        /// IsLoading to false directly, so the last status text remains until the next assignment.
        /// </summary>
        public string LoadingStatus
        {
            get => loadingStatus;
            set
            {
                SetValue(ref loadingStatus, value);
                IsLoading = !string.IsNullOrEmpty(loadingStatus);
            }
        }

        private JobEnvironmentData coordinateSystemViewParameter;
        /// <summary>
        /// While JobXML exists, each read builds a new editable wrapper around the current
        /// Environment element. Otherwise the value from the last read is returned.
        /// </summary>
        public JobEnvironmentData CoordinateSystemViewParameter
        {
            get
            {
                if (JobXML != null)
                {
                    coordinateSystemViewParameter = new JobEnvironmentData
                    {
                        EnvironmentElement = JobXML?.XPathSelectElement("JOBFile/Environment"),
                        IsReadOnly = false
                    };
                }
                return coordinateSystemViewParameter;
            }
        }
        public XElement DisplaySettingsElement => JobXML?.XPathSelectElement("JOBFile/Environment/DisplaySettings");
        /// <summary>
        /// Builds a new object on every read. The distance formatter it carries reflects the
        /// DistanceUnits setting in the XML at the time of the read.
        /// </summary>
        public TallyingOptionsViewParam TallyingOptionsViewParam => new TallyingOptionsViewParam
        {
            Options = TallyingOptions,
            Joints = Joints,
            DistanceFormatter = DistanceFormatter
        };

        /// <summary>
        /// Bend and weld custom fields are locked only when both conditions hold. For example, two
        /// custom bend fields with HasJointMappings true gives IsEnableBend false, while no custom
        /// fields or no joint mappings leaves it true. A null field list compares as false and so
        /// enables editing.
        /// </summary>
        public JointMappingOptionsViewParam JointMappingOptionsViewParam => new JointMappingOptionsViewParam
        {
            Options = JointMappingOptions,
            AttributeLinkingOptions = AttributeLinkingOptions,
            FeatureDefinitions = FxlFeatureDefinitions,
            IsEnableBend = !(JointMappingOptions.CustomBendFields?.Count() > 0 && TallyingOptions.HasJointMappings),
            IsEnableWeld = !(JointMappingOptions.CustomWeldFields?.Count() > 0 && TallyingOptions.HasJointMappings),
        };

        public PipelineOptionsViewParameter PipelineOptionsViewParam => new PipelineOptionsViewParameter
        {
            AlignmentOptions = AlignmentOptions,
            ComputeCoverOptions = ComputeCoverOptions,
            ExclusionZoneOptions = ExclusionZoneOptions,
            DistanceFormatter = DistanceFormatter,
            FeatureCodes = FeatureCodes
        };

        /// <summary>
        /// The feature library files attached to the project. InitializeFxlList fills it from the
        /// project attribute, and BrowseFXLFile adds to it.
        /// </summary>
        public ObservableCollection<FileAttachment> FxlFiles { get; set; } = new ObservableCollection<FileAttachment>();
        private FileAttachment selectedFxlFile;
        /// <summary>
        /// A change replaces AttributeLinkingOptions with a new object that holds only the library
        /// name, which drops any previous ahead, behind, joint and weld choices, and then reloads
        /// the definitions. LoadPipeline writes the backing field instead, so that linking options
        /// loaded from the service survive.
        /// </summary>
        public FileAttachment SelectedFxlFile
        {
            get => selectedFxlFile;
            set
            {
                if (SetValue(ref selectedFxlFile, value))
                {
                    AttributeLinkingOptions = new AttributeLinkingOptions { FeatureCodeLibraryName = value?.Name };
                    LoadFeatureDefinitions(value?.Path);
                }
            }
        }

        private IList<FxlFeatureDefinition> fxlFeatureDefinitions;
        /// <summary>
        /// Each change rebuilds both selectable attribute lists from the new definitions and the
        /// current linking options, then refreshes every property derived from them.
        /// </summary>
        public IList<FxlFeatureDefinition> FxlFeatureDefinitions
        {
            get => fxlFeatureDefinitions;
            set
            {
                if (SetValue(ref fxlFeatureDefinitions, value))
                {
                    InitJointLinkedAttributes();
                    InitWeldLinkedAttributes();
                    RaisePropertyChanged(nameof(FeatureCodedAttributes), nameof(SelectedJointAhead), nameof(SelectedJointBehind), nameof(JointMappingOptionsViewParam));
                }
            }
        }

        private IDictionary<string, string> featureCodes;
        /// <summary>
        /// Maps feature codes to feature names for the pipeline options view.
        /// LoadFeatureDefinitions sets it after the definitions.
        /// </summary>
        public IDictionary<string, string> FeatureCodes
        {
            get => featureCodes;
            set
            {
                if (SetValue(ref featureCodes, value))
                {
                    RaisePropertyChanged(nameof(FeatureCodes), nameof(PipelineOptionsViewParam));
                }
            }
        }

        /// <summary>
        /// A new collection is created on each rebuild. Its CollectionChanged handler attaches
        /// FxlSelectable_PropertyChanged to every item added, so that ticking an item updates the
        /// linking options.
        /// </summary>
        private ObservableCollection<FxlSelectable> jointLinkedAttributes;
        public IEnumerable<FxlSelectable> JointLinkedAttributes => jointLinkedAttributes;
        /// <summary>
        /// Joins the display names of the selected items. For example, selected Heat and Wall give
        /// "Heat; Wall", and no selection or no list gives the prompt text.
        /// </summary>
        public string JointLinkedAttributesDescription =>
            JointLinkedAttributes?.Any(ja => ja.IsSelected) == true ? string.Join("; ", JointLinkedAttributes.Where(ja => ja.IsSelected).Select(ja => ja.DisplayName).ToArray()) : "Select attributes to link";

        private ObservableCollection<FxlSelectable> weldLinkedAttributes;
        public IEnumerable<FxlSelectable> WeldLinkedAttributes => weldLinkedAttributes;
        public string WeldLinkedAttributesDescription =>
            WeldLinkedAttributes?.Any(ja => ja.IsSelected) == true ? string.Join("; ", WeldLinkedAttributes.Where(ja => ja.IsSelected).Select(ja => ja.DisplayName).ToArray()) : "Select attributes to link";

        /// <summary>
        /// Keyed by each definition's Code. After LoadFeatureDefinitions, each Code is an attribute
        /// name from one GroupBy key, so the keys do not repeat.
        /// </summary>
        public IDictionary<string, string> FeatureCodedAttributes => FxlFeatureDefinitions == null ?
                new Dictionary<string, string>() : FxlFeatureDefinitions.ToDictionary(ks => ks.Code, vs => vs.DisplayName);

        /// <summary>
        /// The getter returns the default pair, with a null key, when no attribute matches the
        /// stored name. The setter stores only the key, so assigning the default pair clears the
        /// link. It relies on AttributeLinkingOptions being non-null.
        /// </summary>
        public KeyValuePair<string, string> SelectedJointAhead
        {
            get => FeatureCodedAttributes.SingleOrDefault(fc => fc.Key == AttributeLinkingOptions?.AttributeLinkedToJointAhead);
            set
            {
                if (AttributeLinkingOptions.AttributeLinkedToJointAhead != value.Key)
                {
                    AttributeLinkingOptions.AttributeLinkedToJointAhead = value.Key;
                    RaisePropertyChanged(nameof(SelectedJointAhead));
                }
            }
        }

        /// <summary>
        /// Mirrors SelectedJointAhead for the attribute linked to the joint behind.
        /// </summary>
        public KeyValuePair<string, string> SelectedJointBehind
        {
            get => FeatureCodedAttributes.SingleOrDefault(fc => fc.Key == AttributeLinkingOptions?.AttributeLinkedToJointBehind);
            set
            {
                if (AttributeLinkingOptions.AttributeLinkedToJointBehind != value.Key)
                {
                    AttributeLinkingOptions.AttributeLinkedToJointBehind = value.Key;
                    RaisePropertyChanged(nameof(SelectedJointBehind));
                }
            }
        }

        /// <summary>
        /// These delegate types give Host.Invoke the signatures of the methods this view model
        /// calls elsewhere: changing the view, handling a deleted project, refreshing project state
        /// and announcing created or deleted pipelines.
        /// </summary>
        private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);
        private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);
        private delegate Task<ProjectState> ProjectsFeature_GetProjectState(string projectPath);
        private delegate Task Pipelines_PipelineCreated(long pipelineID);
        private delegate Task Pipelines_PipelineDeleted(long pipelineID);

        public ProjectSetupPipelinesViewModel(
            ILogger logger, 
            IApplicationState applicationState, 
            IAttributesClient attributesClient, 
            ITodoSync todoSync, 
            IFileSynchronizer fileSync, 
            ILocalJobConverterClient localJobConverterClient, 
            IRemoteJobConverterClient remoteJobConverterClient, 
            ICoordinatesApiClient coordinatesAPIClient,
            IPipelinesServiceClient pipelinesSvcClient,
            IDriveViewerClient driveViewerClient) :
            base(
                applicationState, 
                attributesClient, 
                logger, 
                todoSync, 
                fileSync, 
                localJobConverterClient,
                remoteJobConverterClient,
                coordinatesAPIClient)
        {
            this.pipelinesSvcClient = pipelinesSvcClient;
            this.driveViewerClient = driveViewerClient;
            // JobXML must exist before anything reads DisplaySettingsElement, because
            // DistanceFormatter dereferences it without a null check.
            InitJXL();
            InitPipelineOptions();
            // This DispatcherTimer constructor starts the timer at once, which is why Stop
            // follows. The timer is tied to the dispatcher of the constructing thread, so
            // RespondToEnvironmentChange runs there.
            debounceTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(700),
                DispatcherPriority.Normal,
                RespondToEnvironmentChange,
                Dispatcher.CurrentDispatcher);
            // Stopping the timer on each tick makes it fire once per restart. Because
            // EnvironmentElement_Changed restarts it, a burst of XML edits produces one refresh
            // 700 ms after the last edit.
            debounceTimer.Tick += (sender, args) => (sender as DispatcherTimer).Stop();
            debounceTimer.Stop();
        }

        /// <summary>
        /// Asks for confirmation, deletes the pipeline on the server, removes it from the list,
        /// cleans up its attributes and files, and announces the deletion. The finally block runs
        /// on every path, including a declined confirmation or a failed delete. It then selects the
        /// last remaining pipeline, which may trigger a load, or resets the options and the library
        /// when the list is empty.
        /// </summary>
        [CommandHandler]
        public async Task DeletePipeline(object parameter)
        {
            try
            {
                if (PipelineSelection != null && "Yes" == Host.UI.ShowMessageDialog($"Are you sure you want to delete '{PipelineSelection.Name}'?", "Confirmation", "Geometry.Alert", new[] { "Yes", "No" }, "No"))
                {
                    using (App.Busy())
                    {
                        if (await pipelinesSvcClient.Delete(PipelineSelection))
                        {
                            // The name and ID are copied before the item leaves the collection, so
                            // the cleanup and the notification do not depend on PipelineSelection
                            // afterwards.
                            string doomedPipelineName = PipelineSelection.Name;
                            var pipelineID = PipelineSelection.ID;
                            Pipelines.Remove(PipelineSelection);
                            await DeletePipelineFootprint(pipelineID, doomedPipelineName);

                            // The deletion notification is started but not awaited.
                            Host.Invoke<Pipelines_PipelineDeleted>(m => m.Invoke(pipelineID));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Pipeline Setup: Failed to delete pipeline", ex);
            }
            finally
            {
                if (Pipelines?.Any() == true)
                {
                    PipelineSelection = Pipelines.LastOrDefault();
                }
                else
                {
                    // With no pipelines left, the page returns to default options, and clearing
                    // the library empties the attribute lists.
                    InitPipelineOptions();
                    SelectedFxlFile = null;
                }
            }

        }

        /// <summary>
        /// The create dialog receives the existing pipeline names. It returns the tally settings
        /// when confirmed; any other result leaves everything unchanged. The new pipeline takes the
        /// tally file name without its extension, so "C:\data\Line7.csv" becomes "Line7", and it
        /// starts with the current JobXML as its settings.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async Task CreatePipeline(object parameter)
        {
            try
            {
                if (Host.UI.ShowDialog("Pipelines.CreatePipeline", Pipelines?.Select(pp => pp.Name).ToArray()) is TallyingOptionsX tallyOptions)
                {
                    var pipeline = new Pipeline
                    {
                        ProjectId = CurrentProject.Identifier,
                        Name = Path.GetFileNameWithoutExtension(tallyOptions.InitialTallyFileName),
                        Description = string.Empty,
                        SettingsJXL = JobXML.ToString()
                    };

                    // The dialog values are copied into the existing TallyingOptions instead of
                    // replacing it, so the other tallying settings are kept. The tally rows move
                    // into Joints and are removed from the options object.
                    TallyingOptions.ColumnHeaders = tallyOptions.ColumnHeaders;
                    TallyingOptions.InitialTallyFileName = tallyOptions.InitialTallyFileName;
                    TallyingOptions.UniqueIdColumn = tallyOptions.UniqueIdColumn;
                    TallyingOptions.IsNewPipeline = true;
                    TallyingOptions.HasJointMappings = false;
                    Joints = tallyOptions.TallyFileContent;
                    TallyingOptions.TallyFileContent = null;
                    RaisePropertyChanged(nameof(TallyingOptionsViewParam));

                    //New pipeline has been created.  Add it to the drop-down of available pipelines.
                    var defaultPipeline = Pipelines.FirstOrDefault(p => p.ID == -1);
                    if (defaultPipeline != null) Pipelines.Remove(defaultPipeline);
                    Pipelines.Add(pipeline);
                    // The backing field is set and the change raised by hand, which skips the
                    // setter's LoadPipeline call for a pipeline the server does not have yet.
                    pipelineSelection = pipeline;
                    RaisePropertyChanged(nameof(PipelineSelection));
                    RaisePropertyChanged(nameof(IsNewPipeline));

                    // Only creation saves joints. DoSavePipeline returns the ID of the object the
                    // service saved, or the original object's ID if it failed before that point.
                    var savedID = await DoSavePipeline(pipeline, true);
                    // An unchanged ID ends creation here, before the pipeline is recorded in the
                    // project settings attribute or announced.
                    if (savedID == pipeline.ID)
                        return;
                    pipelineSelection.ID = savedID;
                    RaisePropertyChanged(nameof(JointMappingOptionsViewParam));

                    //Save pipeline setting in Drive
                    await SetProjectAttribute(SettingsData.Pipelines, pipeline.ID.ToString(CultureInfo.InvariantCulture), true, false);
                    Host.Invoke<Pipelines_PipelineCreated>(m => m.Invoke(pipeline.ID));
                }

            }
            catch (Exception ex)
            {
                // If the project was deleted while this ran, the desktop is told so with the
                // exception flag set. All errors are logged.
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
                logger.Error("Pipeline Setup: Failed to create pipeline", ex);
            }
        }

        /// <summary>
        /// Lets the user pick a library file. A file whose name is new, compared without regard to
        /// case (so "Lib.fxl" matches "LIB.FXL"), is added and selected. A file whose name is
        /// already listed does not change the selection. Either way the file is then uploaded and
        /// tagged as a feature code library.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async Task BrowseFXLFile(object parameter)
        {
            string path = null;
            try
            {
                path = Host.UI.ShowOpenFilePickerDialog("Fxl file selection", lastFolder, null, false,
                    new[] { new FileType("Feature library", "fxl") }
                    ).FirstOrDefault();
                if (!string.IsNullOrEmpty(path))
                {
                    // Stored and passed as the starting location the next time the picker opens.
                    lastFolder = Path.GetFullPath(path);
                    if (!FxlFiles.Any(aa => aa.Name.Equals(Path.GetFileName(path), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var newFxlFile = new FileAttachment(path);
                        FxlFiles.Add(newFxlFile);
                        SelectedFxlFile = newFxlFile;
                    }

                    this.LoadingStatus = "Adding fxl file to project...";
                    using (Progress p = new Progress())
                    {
                        await AddOrUpdateAndTagFiles(p, new[] {
                            new TaggedFile
                            {
                                Name = Path.GetFileName(path),
                                FilePath = path,
                                Settings = new SettingsData[] { new SettingsData { ConnectTag = SettingsData.FeatureCodeLibrary, MultiFile = true } }
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Failed to load fxl file", ex);
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
                else
                {
                    var res = Application.Current.Dispatcher
                    .Invoke(() => Host.UI.ShowMessageDialog(
                    "There was an unexpected problem saving the pipeline settings. Please try again, and if the problem persists, contact support.",
                    "Save Pipeline Settings Error",
                    "Geometry.Alert"));
                }
            }
            finally
            {
                // Runs after success or failure, so the busy state set by the status message never
                // stays on.
                IsLoading = false;
            }

        }

        /// <summary>
        /// For an existing pipeline, the user first confirms a localized warning that has the
        /// pipeline name formatted into it; the dialog returns the chosen button key, and Cancel
        /// stops the save. DoSavePipeline handles its own errors, so the flag reset and the move to
        /// project content happen after a failed save as well.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async Task SavePipeline(object parameter)
        {
            try
            {
                if (!TallyingOptions.IsNewPipeline)
                {
                    var ans = Host.UI.ShowMessageDialog(string.Format(Host.UI.GetLocalizedText("TC.Common.PipelineSaveWarningMessage"), this.pipelineSelection.Name), "TC.Common.PipelineSaveAlert", "Geometry.Alert",
                        new[] {
                            "TC.Common.Ok",
                            "TC.Common.Cancel"
                        }, null, null);
                    if (ans == "TC.Common.Cancel")
                        return;

                }
                await DoSavePipeline(PipelineSelection);
                IsLoading = false;
                TallyingOptions.IsNewPipeline = false;
                Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.ProjectContent, null));
            }
            catch (Exception ex)
            {
                // Only a deleted project is handled here; the desktop is told so it can react.
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
            }
        }

        /// <summary>
        /// Published and run on the main thread. It ignores the lists of changed IDs and rebuilds
        /// the whole library list. If the previously selected library's name is no longer listed,
        /// the first library, or none, becomes selected. A name that is still listed keeps the old
        /// selection object, even though FxlFiles now holds new instances.
        /// </summary>
        [PublishedMethod(InvokeIn.MainThread)]
        public async void ProjectSetup_ProjectReferenceFilesChanged(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates)
        {
            var priorFxl = SelectedFxlFile?.Path;
            await InitializeFxlList();

            if (!string.IsNullOrEmpty(priorFxl))
            {
                //The fxl that was selected no longer exists, maybe it got deleted?  Select the first fxl now that all the fxl's are back.
                if (!FxlFiles.Any(aa => aa.Name == Path.GetFileName(priorFxl)))
                {
                    SelectedFxlFile = FxlFiles.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Called when attempting to navigate away from the page, you can cancel navigation
        /// </summary>
        /// <returns></returns>
        [PublishedMethod(InvokeIn.MainThread)]
        public bool GoBackBlocked()
        {
            if (IsLoading)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The data load runs on a thread pool task and is not awaited. Its faults are logged by
        /// the continuation, and the UI-bound work inside marshals to the dispatcher.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            Task.Run(async () => await DoInit().ContinueWith(
                t => t.LogErrors(logger, $"{nameof(ProjectSetupPipelinesViewModel)}.Initialize fault")));
        }

        /// <summary>
        /// Reloads libraries and pipelines each time an open project becomes the current one.
        /// </summary>
        protected override async Task DoProjectSelected()
        {
            await base.DoProjectSelected();

            if (ProjectIsOpen)
            {
                await InitializeFxlList();
                await LoadPipelines();
            }
        }

        /// <summary>
        /// Libraries load first so that LoadPipeline can find the selected pipeline's library by
        /// name in FxlFiles.
        /// </summary>
        private async Task DoInit()
        {
            await InitializeFxlList();

            await LoadPipelines();
        }

        /// <summary>
        /// Lists the pipelines and rebuilds the drop-down on the UI thread. The previously selected
        /// ID is selected again if it is still present, otherwise the last pipeline is. For
        /// example, a selection of 12 with [5, 12, 20] returned selects 12 again, and if 12 is
        /// gone, 20 is selected.
        /// </summary>
        private async Task LoadPipelines()
        {
            try
            {
                var currentSelectionID = PipelineSelection?.ID;
                this.LoadingStatus = "Loading pipelines...";
                var pipelines = await pipelinesSvcClient.List();

                //This will run on the UI thread, so this will be okay.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Pipelines.Clear();
                    if (pipelines?.Any() == true)
                    {
                        Pipelines.AddRange(pipelines);
                    }

                    // A new instance with the same ID goes through the setter, which starts a
                    // fresh load when SetValue reports a change. Single throws if the service
                    // lists the same ID twice.
                    if (currentSelectionID != null && Pipelines.Any(p => p.ID == currentSelectionID))
                    {
                        PipelineSelection = Pipelines.Single(p => p.ID == currentSelectionID);
                    }
                    else
                    {
                        PipelineSelection = Pipelines.LastOrDefault();
                    }

                    // With no pipelines, the options and the attribute lists return to their
                    // defaults.
                    if (PipelineSelection == null)
                    {
                        InitPipelineOptions();
                        InitJointLinkedAttributes();
                        InitWeldLinkedAttributes();
                    }
                }
                );
            }
            catch (Exception ex)
            {
                logger.Error("Pipeline Setup: LoadPipelines exception", ex);
                Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("There was an unexpected problem loading the pipelines. Please try again, and if the problem persists, contact support.", "Pipelines Loading Error", "Geometry.Alert"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Loads on a background task. loadPipelineMutex runs overlapping requests one at a time,
        /// and a request whose pipeline is no longer selected when it gets the lock quits. For
        /// example, picking A and then B quickly leaves A's late task to return without changes.
        /// </summary>
        private void LoadPipeline(long pipelineID)
        {
            Task.Run(async () =>
            {                    
                await loadPipelineMutex.WaitAsync();
                try
                {
                    if (PipelineSelection?.ID != pipelineID) return;
                    LoadingStatus = $"Loading {PipelineSelection?.Name}...";
                    // The handler is moved from the old Environment element to the new one, so
                    // edits to a discarded document no longer restart the debounce timer.
                    if (JobXML!=null) JobXML.XPathSelectElement("JOBFile/Environment").Changed -= EnvironmentElement_Changed;
                    var pipeline = await pipelinesSvcClient.Get(pipelineID);
                    if (pipeline != null)
                    {
                        if (!string.IsNullOrEmpty(pipeline.SettingsJXL))
                        {
                            JobXML = XDocument.Parse(pipeline.SettingsJXL);
                        }
                        else
                        {
                            // A pipeline saved without settings XML gets a fresh copy of the
                            // embedded template.
                            JobXML = DefaultJXL;
                        }
                        JobXML.XPathSelectElement("JOBFile/Environment").Changed += EnvironmentElement_Changed;
                        RaisePropertyChanged(nameof(CoordinateSystemViewParameter), nameof(DisplaySettingsElement));

                        Options options = null;
                        IEnumerable<Joint> joints = null;

                        //Pull down pipeline options and joints in parallel
                        await Task.WhenAll( new List<Task>(){
                            Task.Run(async () => options = await pipelinesSvcClient.GetOptions(pipelineID)),
                            Task.Run(async () => joints = await pipelinesSvcClient.ListJoints(pipelineID, 100))
                        });
                        
                        // When the service returns no options, the option objects already in
                        // memory are kept.
                        if (options != null) {
                            InitPipelineOptions(options);
                        }

                        // Writing the field skips the setter, which would otherwise replace the
                        // linking options just loaded. The lookup runs on the dispatcher because
                        // FxlFiles is bound to the UI, and matches the stored library name without
                        // regard to case.
                        selectedFxlFile = Application.Current.Dispatcher.Invoke(() => FxlFiles.SingleOrDefault(ff => ff.Name.Equals(options?.AttributeLinkingOptions?.FeatureCodeLibraryName, StringComparison.InvariantCultureIgnoreCase)));
                        // Rebuilding the definitions also rebuilds both attribute lists, with
                        // ticks taken from the loaded linking options.
                        LoadFeatureDefinitions(SelectedFxlFile?.Path);

                        // Applies the stored joint and weld codes to the rebuilt lists once more.
                        // Any tick that changes fires FxlSelectable_PropertyChanged, which
                        // rewrites both arrays from the lists.
                        JointLinkedAttributes.ForEach(
                            ja => ja.IsSelected = AttributeLinkingOptions.AttributesLinkedToJointID?.Contains(ja.Code) == true);

                        WeldLinkedAttributes.ForEach(
                            wa => wa.IsSelected = AttributeLinkingOptions.AttributesLinkedToWeldID?.Contains(wa.Code) == true);

                        // Sets HasJointMappings before the refresh below, since IsEnableBend and
                        // IsEnableWeld depend on it.
                        await CheckJointMappingsExists();

                        RaisePropertyChanged(nameof(IsNewPipeline));

                        RaisePropertyChanged(nameof(TallyingOptionsViewParam), nameof(JointMappingOptionsViewParam), nameof(PipelineOptionsViewParam),
                            nameof(SelectedFxlFile), nameof(SelectedJointAhead), nameof(SelectedJointBehind), nameof(JointLinkedAttributes), nameof(JointLinkedAttributesDescription),
                            nameof(WeldLinkedAttributes), nameof(WeldLinkedAttributesDescription));
                        // The joints are copied into a list, or set to null when the service
                        // returned none.
                        Joints = joints?.ToList();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error($"Problem loading pipeline {PipelineSelection?.Name}", ex);
                    Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("There was an unexpected problem loading the pipeline. Please try again, and if the problem persists, contact support.", "Pipeline Loading Error", "Geometry.Alert"));
                }
                finally
                {
                    IsLoading = false;
                    // The lock is released in finally so that a failed load cannot block later
                    // selections.
                    loadPipelineMutex.Release();
                }
            }
            );
        }

        /// <summary>
        /// With no argument, every option group gets its defaults. Linking and mapping options from
        /// the service are used as they are, and the other groups are wrapped in their editable X
        /// types. Joints is reset to an empty list, so callers that have joints must assign them
        /// afterwards, as LoadPipeline does.
        /// </summary>
        private void InitPipelineOptions(Options incoming = null)
        {
            //Tallying
            TallyingOptions = new TallyingOptionsX(incoming?.TallyingOptions ?? new TallyingOptions());
            AttributeLinkingOptions = incoming?.AttributeLinkingOptions ?? new AttributeLinkingOptions();
            JointMappingOptions = incoming?.MappingOptions ?? new MappingOptions
            {
                WarnIfJointMissing = false,
                DefaultNextJointID = false,
                DisplayOrder = MappingDisplayOrder.JointIdAscending,
                IDGeneration = MappingIDGeneration._1YYMM_Based
            };

            AlignmentOptions = new AlignmentOptionsX(incoming?.AlignmentOptions ?? new AlignmentOptions
            {
                UseSlopeStationing = true,
                CorridorLimits = CorridorLimits.FromAllCorridors,
                UseAlignment = true
            });

            ComputeCoverOptions = new ComputeCoverOptionsX(incoming?.ComputeCoverOptions ?? new ComputeCoverOptions
            {
                ComputeCover = false,
                Method = ComputeCoverMethod.ComputeCoverLine2,
                UseLastMeasuredGroundPoint = true,
                MinimumCoverDefinitionMethod = MinimumCoverDefinitionMethod.UseLegalDefinition
            });

            ExclusionZoneOptions = new ExclusionZoneOptionsX(incoming?.ExclusionZoneOptions ?? new ExclusionZoneOptions
            {
                UseExclusionZone = true,
                RecordZoneEntryAndExit = false
            });

            Joints = new List<Joint>();

            RaisePropertyChanged(nameof(TallyingOptionsViewParam), nameof(JointMappingOptionsViewParam), nameof(PipelineOptionsViewParam), nameof(SelectedJointAhead), nameof(SelectedJointBehind));
        }

        /// <summary>
        /// Reads a feature library XML file. It builds a code-to-name map of its features, then
        /// inverts the feature-to-attribute relation into one entry per attribute name, naming the
        /// features that carry it. For example, PIPE with Heat and Wall plus BEND with Heat gives
        /// Heat as "PIPE, BEND" and Wall as "PIPE". A null or empty path gives empty collections.
        /// Errors from opening the file are outside the try and reach the caller.
        /// </summary>
        private void LoadFeatureDefinitions(string fxlPath)
        {
            IList<FxlFeatureDefinition> fxlFeatureDefinitions = new List<FxlFeatureDefinition>();
            IDictionary<string, string> featureCodes = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(fxlPath))
            {
                var reference = XDocumentHelper.LoadUsingStream(fxlPath);
                try
                {
                    XNamespace fxl = "http://brimeto.com/schema/fxl";

                    var fd = reference?.Element(fxl + "FeatureCodingDefinitions")?.Element(fxl + "FeatureDefinitions")?.Elements();
                    // A repeated Code makes ToDictionary throw. The catch then logs the error and
                    // leaves both results empty, because neither local has been reassigned yet.
                    featureCodes = fd.ToDictionary(ks => ks.Attribute("Code").Value, vs => vs.Attribute("Name").Value);
                    fxlFeatureDefinitions = fd.Select(dd => new FxlFeatureDefinition
                    {
                        Code = dd.Attribute("Code").Value,
                        Name = dd.Attribute("Name").Value,
                        AttributeNames = dd.Elements(fxl + "Attributes")?.Elements()?.Where(me => !string.IsNullOrEmpty(me.Name.LocalName))?.Select(me => me.Attribute("Name")?.Value).ToList()
                    })
                        .SelectMany(p => p.AttributeNames.Select(c => new { Parent = p, Child = c }))
                        .GroupBy(x => x.Child)
                        .Select(g => new FxlFeatureDefinition
                        {
                            Code = g.Key,
                            Name = string.Join(", ", g.Select(x => x.Parent.Code))
                        }).OrderBy(field => field.DisplayName, new SortingComparer()).ToList();
                }
                catch (Exception ex)
                {
                    logger.Error($"Pipeline Setup: Failed to load feature coding information from fxl file: {SelectedFxlFile?.Name}", ex);
                }
            }

            // Assigning null first means the setter runs twice: once clearing the attribute lists,
            // then rebuilding them from the new definitions.
            FxlFeatureDefinitions = null;
            FxlFeatureDefinitions = fxlFeatureDefinitions;
            FeatureCodes = featureCodes;
        }

        /// <summary>
        /// Keeps exactly one PropertyChanged subscription on each item currently in a joint or weld
        /// list.
        /// </summary>
        private void FxlSelectable_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                   ((FxlSelectable)item).PropertyChanged -= FxlSelectable_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((FxlSelectable)item).PropertyChanged += FxlSelectable_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// On any tick change, both the joint and the weld code arrays are rebuilt from the lists,
        /// so the linking options always match what is ticked.
        /// </summary>
        private void FxlSelectable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FxlSelectable.IsSelected))
            {
                AttributeLinkingOptions.AttributesLinkedToJointID = JointLinkedAttributes.Where(ja => ja.IsSelected).Select(ja => ja.Code).ToArray();
                AttributeLinkingOptions.AttributesLinkedToWeldID = WeldLinkedAttributes.Where(ja => ja.IsSelected).Select(ja => ja.Code).ToArray();

                RaisePropertyChanged(nameof(JointLinkedAttributesDescription), nameof(WeldLinkedAttributesDescription), nameof(JointMappingOptionsViewParam));
            }
        }

        /// <summary>
        /// Replaces the joint list with new selectables, one per definition, pre-ticked when their
        /// code is in AttributesLinkedToJointID. For example, stored codes ["Heat"] tick only Heat.
        /// Without definitions, the list is empty.
        /// </summary>
        private void InitJointLinkedAttributes()
        {
            if (jointLinkedAttributes != null)
            {
                jointLinkedAttributes.CollectionChanged -= FxlSelectable_CollectionChanged;
            }
            jointLinkedAttributes = new ObservableCollection<FxlSelectable>();
            jointLinkedAttributes.CollectionChanged += FxlSelectable_CollectionChanged;

            var linkedAttributes = FxlFeatureDefinitions?.Select(fd => new FxlSelectable
                {
                    DisplayName = fd.DisplayName,
                    Code = fd.Code,
                    IsSelected = AttributeLinkingOptions.AttributesLinkedToJointID?.Any(a => a == fd.Code) == true
                }) ?? Array.Empty<FxlSelectable>();

            jointLinkedAttributes.AddRange(linkedAttributes);
            RaisePropertyChanged(nameof(JointLinkedAttributes), nameof(JointLinkedAttributesDescription));
        }

        /// <summary>
        /// Same as InitJointLinkedAttributes, for the weld list and AttributesLinkedToWeldID.
        /// </summary>
        private void InitWeldLinkedAttributes()
        {
            if (weldLinkedAttributes != null)
            {
                weldLinkedAttributes.CollectionChanged -= FxlSelectable_CollectionChanged;
            }
            weldLinkedAttributes = new ObservableCollection<FxlSelectable>();
            weldLinkedAttributes.CollectionChanged += FxlSelectable_CollectionChanged;

            var linkedAttributes = FxlFeatureDefinitions?.Select(fd => new FxlSelectable
                {
                    DisplayName = fd.DisplayName,
                    Code = fd.Code,
                    IsSelected = AttributeLinkingOptions.AttributesLinkedToWeldID?.Any(a => a == fd.Code) == true
                }) ?? Array.Empty<FxlSelectable>();

            weldLinkedAttributes.AddRange(linkedAttributes);
            RaisePropertyChanged(nameof(WeldLinkedAttributes), nameof(WeldLinkedAttributesDescription));
        }

        /// <summary>
        /// Removes the pipeline's settings entry, then removes each comma-separated reference file
        /// ID from both reference tags. It pulls the latest files, deletes this pipeline's files
        /// from the inbox and tally folders, and syncs. Errors are logged and not rethrown, so the
        /// deletion itself still completes.
        /// </summary>
        private async Task DeletePipelineFootprint(long pipelineID, string doomedPipelineName)
        {
            try
            {
                await RemoveProjectAttribute(SettingsData.Pipelines, pipelineID.ToString(CultureInfo.InvariantCulture));
                (await GetProjectAttribute(SettingsData.PipelinesReferenceFilesTag))?
                    .Split(',').ForEach(RemoveReferenceFileAttributes);

                //Sync data
                await fileSync.PullAsync(Host);

                // Only the first and last segments of the folder path are used as parent and
                // folder names. For example, "A/B/C" gives parent "A" and folder "C".
                var folderChain = $@"{SettingsData.PipelineInbox}".Split('/').ToArray();
                await DeletePipelineFiles(folderChain.First(), folderChain.Last(), doomedPipelineName);

                folderChain = $@"{SettingsData.PipelineTallyFileFolder}".Split('/').ToArray();
                await DeletePipelineFiles(folderChain.First(), folderChain.Last(), doomedPipelineName);

                using (Progress progress = new Progress())
                {
                    await fileSync.SyncFolders(Host, progress);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Pipeline Setup: Problem deleting pipeline files upon pipeline deletion", ex);
            }
        }

        /// <summary>
        /// Finds the folder by its own name and its parent's name, then deletes every file in it
        /// whose name starts with the prefix, without regard to case. It pushes each deletion
        /// separately. Because it matches by prefix, the prefix "Line7" also matches "Line70.csv".
        /// </summary>
        private async Task DeletePipelineFiles(string parentFolder, string containingFolder, string filePrefix)
        {
            using (var store = new Storage(applicationState.CurrentProjectPath))
            {
                var folder = store.Files.SingleOrDefault(ff => ff.IsFolder && !ff.IsDeleted && ff.Name == containingFolder && ff.ParentFolder.Name == parentFolder);
                var filesToDelete = store.Files.Where(f => f.Parent.Identifier == folder?.Identifier && f.Type == "File" && f.Name.StartsWith(filePrefix, StringComparison.InvariantCultureIgnoreCase)).ToArray();
                foreach (var file in filesToDelete)
                {
                    file.Delete();
                    using (var progress = new Progress())
                    {
                        await fileSync.PushAsync(Host, file.Id, progress);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the settings XML with the pipeline record, then the options and, if requested, the
        /// joints. It then stores the coordinate system, option and master files, the job template
        /// and the report style sheets, in that order. It returns the ID of the record the service
        /// returned, or the input's ID if saving failed before then.
        /// </summary>
        private async Task<long> DoSavePipeline(Pipeline pipeline, bool saveJoints = false)
        {
            try
            {
                using (App.Busy())
                {
                    LoadingStatus = "Saving " + pipeline.Name + "...";

                    //I think this is a way to flush out the ProjectState in the event the server timed-out.  What's happening is the Pipelines server is saving the 
                    //Project level attributes via the Attributes Service (like the path to the optin files, JOT & JXL).  When I added that code, I had to use the ProjectState
                    //object to get the necessary server URL.  If this is executed later, then the ProjectState is not current and the JXL for instance may not get saved with
                    //the correct path.
                    await Host.Invoke<ProjectsFeature_GetProjectState, ProjectState>(m => m.Invoke(applicationState.CurrentProjectPath));

                    // The settings XML is written into the record at every save, so edits to the
                    // environment are persisted with it.
                    pipeline.SettingsJXL = JobXML.ToString();
                    // The service returns the saved record; its ID is the one used by all later
                    // steps.
                    pipeline = await pipelinesSvcClient.Save(pipeline);

                    var options = new Options
                    {
                        TallyingOptions = TallyingOptions,
                        AttributeLinkingOptions = AttributeLinkingOptions,
                        MappingOptions = JointMappingOptions,
                        AlignmentOptions = AlignmentOptions,
                        ComputeCoverOptions = ComputeCoverOptions,
                        ExclusionZoneOptions = ExclusionZoneOptions
                    };
                    // options.AttributeLinkingOptions is the same instance as the field, so these
                    // arrays also update the in-memory linking options.
                    options.AttributeLinkingOptions.AttributesLinkedToJointID = JointLinkedAttributes.Where(ja => ja.IsSelected).Select(ja => ja.Code).ToArray();
                    options.AttributeLinkingOptions.AttributesLinkedToWeldID = WeldLinkedAttributes.Where(ja => ja.IsSelected).Select(ja => ja.Code).ToArray();

                    //Save the Options and Joints
                    var saveTasks = new List<Task> { Task.Run(async () => await pipelinesSvcClient.SaveOptions(pipeline.ID, options)) };
                    if (saveJoints && Joints?.Any() == true)
                    {
                        saveTasks.Add(Task.Run(async () => await pipelinesSvcClient.SaveJoints(pipeline.ID, Joints)));
                    }
                    //Wait until the saveTask(s) are done
                    await Task.WhenAll(saveTasks).ContinueWith(t =>
                    {
                        t.LogErrors(logger, $"Fault saving pipeline setup, pipeline={pipeline.ID}");
                        if (t.IsFaulted)
                        {
                            Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("There was an unexpected problem saving the pipeline settings. Please try again, and if the problem persists, contact support.", "Save Pipeline Settings Error", "Geometry.Alert"));
                        }
                    });

                    //Save the CS and Tag it with the Project Attribute
                    //Save XSL files and tag with the Project Attribute
                    await AddCoordinateSystemFilesToProject();
                    await StoreOptionsFiles(pipeline);

                    //Upload master files for pipeline, and tag with project and pipeline attributes
                    //We do this before the default XSL files are configured because some of these master files are needed for configuring the default reports (XSL files)
                    await GenerateAndStoreMasterFiles(pipeline);

                    //Upload the job template for making tally book jobs
                    await GenerateAndStoreTallyJobTemplate(pipeline);

                    //Configure the default XSL files based upon the pipeline
                    await ConfigureTallyReportStyleSheets(pipeline);

                    //Send an analytics event if this is a new pipeline
                    if (TallyingOptions.IsNewPipeline)
                        AnalyticsFacade.SendPipelineCreatedEvent();
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Problem saving pipeline", ex);
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
                else
                {
                    var res = Application.Current.Dispatcher
                   .Invoke(() => Host.UI.ShowMessageDialog(
                   "There was an unexpected problem saving the pipeline settings. Please try again, and if the problem persists, contact support.",
                   "Save Pipeline Settings Error",
                   "Geometry.Alert"));
                }
            }
            finally
            {
                IsLoading = false;
            }
            return pipeline.ID;
        }

        /// <summary>
        /// Reads the coordinate system element from JobXML, gets the file names it references,
        /// downloads any that are missing locally, and uploads or updates them tagged as coordinate
        /// system files. When there are no local files, nothing is uploaded.
        /// </summary>
        private async Task AddCoordinateSystemFilesToProject()
        {
            //Extract the Coordinate System elements.
            XElement csElement = JobXML.XPathSelectElement("JOBFile/Environment/CoordinateSystem");
            //Get the names of the CS files they reference.
            IEnumerable<string> csFileNames = GetCoordinateSystemFileNames(csElement);
            //See which CS files are missing from the app data folder, download the matching ones
            List<string> localCSFilePaths = await DownloadMissingCoordinateSystemFiles(csFileNames, csElement);
            //Form TaggedFile's from the CS files
            List<TaggedFile> csTaggedFiles = new List<TaggedFile>();
            SettingsData[] projReferenceTagSetting = {
                    new SettingsData { ConnectTag = SettingsData.CoordinateSystemFileTag, MultiFile = true }
                };
            foreach (var csf in localCSFilePaths)
            {
                TaggedFile tf = new TaggedFile
                {
                    Name = Path.GetFileName(csf),
                    FilePath = csf,
                    Settings = projReferenceTagSetting
                };
                csTaggedFiles.Add(tf);
            }
            //Upload the CS files, or checks to see if they're already there (in Common Files RTCs folder), and update Project level attributes appropriately
            if (csTaggedFiles.Any())
            {
                this.LoadingStatus = "Uploading coordinate system files...";
                using (Progress p = new Progress())
                {
                    //This performs a "PULL" to ensure all the files are there, and also performs a "PUSH" if local changes are detected.
                    await AddOrUpdateAndTagFiles(p, csTaggedFiles.ToArray());
                }
            }
        }

        /// <summary>
        /// Collects each option file path that is set, uploads it tagged as a project and pipeline
        /// reference file, then clears the paths. SaveOptions ran earlier with the paths still set,
        /// so clearing changes only the in-memory options, which a later save would send without
        /// them. Errors are logged and swallowed.
        /// </summary>
        private async Task StoreOptionsFiles(Pipeline pipeline)
        {
            try
            {
                //Form TaggedFile's from the options files
                List<TaggedFile> taggedFiles = new List<TaggedFile>();
                SettingsData[] tagSettings = {
                    new SettingsData { ConnectTag = SettingsData.ProjectReferenceFilesTag, MultiFile = true },
                    new SettingsData { ConnectTag = SettingsData.PipelinesReferenceFilesTag, MultiFile = true }
                };

                //Add the option files if they exist
                if (!string.IsNullOrEmpty(TallyingOptions?.MillManifestPath))
                    taggedFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(TallyingOptions.MillManifestPath),
                        FilePath = TallyingOptions.MillManifestPath,
                        Settings = tagSettings
                    });

                if (!string.IsNullOrEmpty(AlignmentOptions?.AlignmentFilePath))
                    taggedFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(AlignmentOptions.AlignmentFilePath),
                        FilePath = AlignmentOptions.AlignmentFilePath,
                        Settings = tagSettings
                    });

                if (!string.IsNullOrEmpty(AlignmentOptions?.CorridorFilePath))
                    taggedFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(AlignmentOptions.CorridorFilePath),
                        FilePath = AlignmentOptions.CorridorFilePath,
                        Settings = tagSettings
                    });

                if (!string.IsNullOrEmpty(ComputeCoverOptions?.CoverFilePath))
                    taggedFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(ComputeCoverOptions.CoverFilePath),
                        FilePath = ComputeCoverOptions.CoverFilePath,
                        Settings = tagSettings
                    });

                if (!string.IsNullOrEmpty(ComputeCoverOptions?.SurfaceFilePath))
                    taggedFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(ComputeCoverOptions.SurfaceFilePath),
                        FilePath = ComputeCoverOptions.SurfaceFilePath,
                        Settings = tagSettings
                    });

                if (!string.IsNullOrEmpty(ExclusionZoneOptions?.ExclusionZoneFilePath))
                    taggedFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(ExclusionZoneOptions.ExclusionZoneFilePath),
                        FilePath = ExclusionZoneOptions.ExclusionZoneFilePath,
                        Settings = tagSettings
                    });

                //Upload the options files, or checks to see if they're already there (in Common Files RTCs folder), and update Project level attributes appropriately
                if (taggedFiles.Any())
                {
                    this.LoadingStatus = "Uploading options files...";
                    using (Progress p = new Progress())
                    {
                        //This performs a "PULL" to ensure all the files are there, and also performs a "PUSH" if local changes are detected.
                        await AddOrUpdateAndTagFiles(p, taggedFiles.ToArray());
                    }

                    //Disassociate these files here from the Pipeline Setup, we don't want them to appear in the options UI anymore. They will stay in RTC's and in the UI after a Sync.
                    TallyingOptions.MillManifestPath = null;
                    AlignmentOptions.AlignmentFilePath = null;
                    AlignmentOptions.CorridorFilePath = null;
                    ComputeCoverOptions.CoverFilePath = null;
                    ComputeCoverOptions.SurfaceFilePath = null;
                    ExclusionZoneOptions.ExclusionZoneFilePath= null;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Problem storing pipeline options files", ex);
            }
        }

        /// <summary>
        /// Downloads four generated files named after the pipeline into the app data folder at the
        /// same time. For "Line7" these are Line7.dfn, .idx, .csv and .map. It uploads whichever
        /// arrived and then deletes the local copies. Download faults are logged and shown, but any
        /// file that arrived is still uploaded.
        /// </summary>
        private async Task GenerateAndStoreMasterFiles(Pipeline pipeline)
        {
            try
            {
                List<TaggedFile> masterFiles = new List<TaggedFile>();

                this.LoadingStatus = "Generating primary tally files...";

                //Download the master files in parallel.
                var dfnPath = Path.Combine(applicationState.AppDataFolder, pipeline.Name + ".dfn");
                var idxPath = Path.Combine(applicationState.AppDataFolder, pipeline.Name + ".idx");
                var csvPath = Path.Combine(applicationState.AppDataFolder, pipeline.Name + ".csv");
                var mapPath = Path.Combine(applicationState.AppDataFolder, pipeline.Name + ".map");
                await Task.WhenAll(
                    new List<Task> {
                        Task.Run(async () => await pipelinesSvcClient.DownloadDfnFile(pipeline.ID, dfnPath)),
                        Task.Run(async () => await pipelinesSvcClient.DownloadIdxFile(pipeline.ID, idxPath)),
                        Task.Run(async () => await pipelinesSvcClient.DownloadTallyCsvFile(pipeline.ID, csvPath)),
                        Task.Run(async () => await pipelinesSvcClient.DownloadMappingCsvFile(pipeline.ID, mapPath))
                    }).ContinueWith(t =>
                    {
                        t.LogErrors(logger, $"Fault storing master tally files, pipeline={pipeline.ID}");
                        if (t.IsFaulted)
                        {
                            Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("There was an unexpected problem updating the primary tally files. Please try again, and if the problem persists, contact support.", "Save Pipeline Settings Error", "Geometry.Alert"));
                        }
                    });

                //Prepare the files to be stored located
                SettingsData[] tagSettings = {
                    new SettingsData { ConnectTag = SettingsData.ProjectReferenceFilesTag, MultiFile = true },
                    new SettingsData { ConnectTag = SettingsData.PipelinesReferenceFilesTag, MultiFile = true }
                };

                if (File.Exists(dfnPath))
                {
                    masterFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(dfnPath),
                        FilePath = dfnPath,
                        Settings = tagSettings
                    });
                }
                if (File.Exists(idxPath))
                {
                    masterFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(idxPath),
                        FilePath = idxPath,
                        Settings = tagSettings
                    });
                }
                if (File.Exists(csvPath))
                {
                    masterFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(csvPath),
                        FilePath = csvPath,
                        Settings = tagSettings
                    });
                }
                if (File.Exists(mapPath))
                {
                    masterFiles.Add(new TaggedFile
                    {
                        Name = Path.GetFileName(mapPath),
                        FilePath = mapPath,
                        Settings = tagSettings
                    });
                }

                //Upload the files, or checks to see if they're already there (in Common Files RTCs folder), and update Project/Pipeline level attributes appropriately
                if (masterFiles.Any())
                {
                    this.LoadingStatus = "Uploading primary tally files...";
                    using (Progress p = new Progress())
                    {
                        //This performs a "PULL" to ensure all the files are there, and also performs a "PUSH" if local changes are detected.
                        await AddOrUpdateAndTagFiles(p, masterFiles.ToArray());
                    }

                    //Remove the temp files
                    DeleteFile(dfnPath);
                    // The temporary files are deleted only when at least one existed and the
                    // upload returned; after an exception they stay in the app data folder.
                    DeleteFile(idxPath);
                    DeleteFile(csvPath);
                    DeleteFile(mapPath);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Problem updating pipeline master files during create/save", ex);
            }
        }

        /// <summary>
        /// File.Exists first, so a missing file is skipped.
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        /// <summary>
        /// Downloads the tally job XML, uploads it to the remote converter, converts it to a job
        /// file and renames that file to .jot. It then uploads the .jot and the XML with their own
        /// tags. Any step that returns nothing stops the chain quietly, and errors are logged.
        /// </summary>
        private async Task GenerateAndStoreTallyJobTemplate(Pipeline pipeline)
        {
            try
            {
                this.LoadingStatus = "Generating tally job template...";
                var xmlFilePath = Path.Combine(applicationState.AppDataFolder, pipeline.Name + ".xml");
                await pipelinesSvcClient.DownloadTallyJobTemplate(pipeline.ID, xmlFilePath);

                if (File.Exists(xmlFilePath))
                {
                    SettingsData[] xmlTagSettings = {
                        new SettingsData { ConnectTag = SettingsData.TallyingGSXmlFile, MultiFile = true },
                        new SettingsData { ConnectTag = SettingsData.PipelinesReferenceFilesTag, MultiFile = true }
                    };

                    var xmlFileGuid = await remoteJobConverterClient.UploadFileAsync(xmlFilePath);
                    if (xmlFileGuid != null)
                    {
                        var jobFilePath = Path.Combine(applicationState.AppDataFolder, pipeline.Name + ".job");
                        if (await remoteJobConverterClient.ConvertToJob(xmlFileGuid.Value, 2120, jobFilePath))
                        {
                            //Now we need to change the extension to .jot
                            var jotFilePath = Path.ChangeExtension(jobFilePath, "jot");
                            // File.Delete does nothing when the .jot is absent. Removing an old
                            // one first lets File.Move succeed, since Move throws when the
                            // destination exists.
                            File.Delete(jotFilePath);
                            File.Move(jobFilePath, jotFilePath);

                            //Upload only these files
                            SettingsData[] jotTagSettings = {
                                new SettingsData { ConnectTag = SettingsData.TallyingJOTFile, MultiFile = true },
                                new SettingsData { ConnectTag = SettingsData.PipelinesReferenceFilesTag, MultiFile = true }
                            };

                            using (Progress p = new Progress())
                            {
                                //This performs a "PULL" to ensure all the files are there, and also performs a "PUSH" if local changes are detected.
                                await AddOrUpdateAndTagFiles(p, new[] {
                                new TaggedFile
                                {
                                    Name = Path.GetFileName(jotFilePath),
                                    FilePath = jotFilePath,
                                    Settings = jotTagSettings
                                },
                                new TaggedFile
                                {
                                    Name = Path.GetFileName(xmlFilePath),
                                    FilePath = xmlFilePath,
                                    Settings = xmlTagSettings
                                }
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Problem updating tally job template", ex);
            }
        }

        /// <summary>
        /// Moves the Environment change handler from the current document to a fresh default
        /// template.
        /// </summary>
        private void InitJXL()
        {
            if (JobXML != null) JobXML.XPathSelectElement("JOBFile/Environment").Changed -= EnvironmentElement_Changed;
            JobXML = DefaultJXL;
            JobXML.XPathSelectElement("JOBFile/Environment").Changed += EnvironmentElement_Changed;
        }

        /// <summary>
        /// Parses the embedded template again on every read, so each caller gets its own document.
        /// The template's DistanceUnits is set from the user's saved pipeline distance unit.
        /// </summary>
        private XDocument DefaultJXL
        {
            get
            {
                using (var stream = typeof(CreateJobViewModel).Assembly.GetManifestResourceStream($"{typeof(CreateJobViewModel).Namespace}.DefaultTemplate.jxl"))
                {
                    XDocument template = XDocument.Load(stream);
                    template?.XPathSelectElement("JOBFile/Environment/DisplaySettings")
                        ?.SetSetting("DistanceUnits", Properties.Settings.Default.PipelineDistanceUnit.ToString());
                    return template;
                }
            }
        }

        /// <summary>
        /// LINQ to XML raises Changed on an element for changes in its descendants as well, so any
        /// edit under Environment restarts the timer. Edits at 0, 300 and 600 ms produce one
        /// refresh at about 1300 ms.
        /// </summary>
        private void EnvironmentElement_Changed(object sender, XObjectChangeEventArgs e)
        {
            if (Host == null) 
                return;

            debounceTimer.Stop();
            debounceTimer.Start();
        }
        /// <summary>
        /// environmentChangeMutex serializes environment refreshes; loadPipelineMutex serializes
        /// pipeline loads.
        /// </summary>
        private SemaphoreSlim environmentChangeMutex = new SemaphoreSlim(1);
        private SemaphoreSlim loadPipelineMutex = new SemaphoreSlim(1);
        /// <summary>
        /// Runs on the timer tick. It does nothing unless a project is open, and otherwise
        /// refreshes the display settings and the two views that format distances.
        /// </summary>
        private async void RespondToEnvironmentChange(object sender, EventArgs e)
        {
            if (!ProjectIsOpen)
                return;
            await environmentChangeMutex.WaitAsync();
            try
            {
                RaisePropertyChanged(nameof(DisplaySettingsElement), nameof(TallyingOptionsViewParam), nameof(PipelineOptionsViewParam));
            }
            finally
            {
                environmentChangeMutex.Release();
            }
        }

        /// <summary>
        /// Queries connect for file IDs that are tagged appropriately, then opens them from the local file store, and
        /// updates this component's fxl file attachment collection 
        /// </summary>
        private async Task InitializeFxlList()
        {
            try
            {
                LoadingStatus = "Initializing fxl files...";

                //Have to run on this thread to call "Host.Invoke"
                await Application.Current.Dispatcher.Invoke(async () =>
               {
                   FxlFiles.Clear();
                   if (FeatureCodes != null) FeatureCodes.Clear();
                   if (FxlFeatureDefinitions != null) FxlFeatureDefinitions.Clear();

                   //Request the project for all it's project level attributes that are tagged as feature code libraries
                   var fileIds = await GetProjectAttribute(SettingsData.FeatureCodeLibrary);

                   if (!string.IsNullOrEmpty(fileIds))
                   {
                       using (var store = new Storage(applicationState.CurrentProjectPath))
                       {
                           foreach (var id in fileIds.Split(','))
                           {
                               if (!string.IsNullOrEmpty(id))
                               {
                                   LocalFile f = store.Files.Get(id);
                                   await LoadFileAttachment(f);
                               }
                           }
                       }
                   }
                   this.RaisePropertyChanged(nameof(FxlFiles));
               }
               );
            }
            catch (Exception ex)
            {
                logger.Error($"Problem initializing Fxl files list in pipelines setup", ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// A null file is skipped. A file whose content is not on disk is pulled before its
        /// attachment is added.
        /// </summary>
        private async Task LoadFileAttachment(LocalFile storeFile)
        {
            if (storeFile != null)
            {
                //Ensure it exists locally, pull it if not
                if (!File.Exists(storeFile.GetContentPath()))
                {
                    await fileSync.PullContentAsync(Host, storeFile.Id, new Progress());
                }
                //Create the fileAttachment for the UI
                this.FxlFiles.Add(new FileAttachment(storeFile));
            }
        }

        /// <summary>
        /// Builds a new formatter on each read from the DistanceUnits setting in the current
        /// display settings.
        /// </summary>
        private IQuantityFormatter DistanceFormatter => new JobQuantityFormatters { 
            DistanceUnit = DisplaySettingsElement.GetSetting<distUnitsType>("DistanceUnits") 
        }.DistanceFormatter;

        /// <summary>
        /// Retrieves the default style sheet for pipeline tally book jobs and stores them in a temporary location.
        /// Upon saving the DateFormat and JobName json keys for the source XSL file will be updated with the appropriate path for the output XSL file
        /// </summary>
        private async Task ConfigureTallyReportStyleSheets(Pipeline pipeline)
        {
            LoadingStatus = "Configuring reports...";
            logger.Debug("ConfigureTallyReportStyleSheets Starting...");

            //First- check to see if the special tags already exist, because the user has the option to override these (without changing the collector template's original style sheet)
            var tallyReportsAttribute = await GetProjectAttribute(SettingsData.TallyReportStyleSheets);
            logger.Debug($"ConfigureTallyReportStyleSheets tallyReportsAttribute={tallyReportsAttribute}");

            //If they don't exist- configure them with the generic style sheets
            if (string.IsNullOrEmpty(tallyReportsAttribute))
            {
                //Retrieve the style sheets and their names via the API
                List<StyleSheetFiles> page = await driveViewerClient.GetDefaultPipelineStyleSheet();
                logger.Debug($"ConfigureTallyReportStyleSheets page.Files.Count={page?.Count}");
                if (page != null)
                {
                    List<string> tempPaths = new List<string>();
                    SettingsData[] tagSettings = { new SettingsData { ConnectTag = SettingsData.TallyReportStyleSheets, MultiFile = true }, };
                    List<TaggedFile> tags = new List<TaggedFile>();
                    foreach (var file in page)
                    {
                        var path = Path.Combine(applicationState.AppDataFolder, file.Name);
                        tempPaths.Add(path);
                        //Note this requires a User token, and it makes a long API request and response, so this call must be awaited
                        await driveViewerClient.DownloadFileAsync(file.Path, path);
                        // Only sheets that were actually downloaded are tagged, but every
                        // temporary path is deleted afterwards.
                        if (File.Exists(path))
                        {
                            tags.Add(new TaggedFile
                            {
                                Settings = tagSettings,
                                Name = file.Name,
                                FilePath = path
                            });
                        }
                        logger.Debug($"ConfigureTallyReportStyleSheets downloaded to path={path}; File.Exists(path)={File.Exists(path)}");
                    }

                    logger.Debug($"ConfigureTallyReportStyleSheets AddOrUpdateAndTagFiles tags.Count={tags.Count}");
                    using (Progress progress = new Progress())
                    {
                        //This method checks to ensure the files aren't already uploaded, and it tags and uploads them.
                        await AddOrUpdateAndTagFiles(progress, tags.ToArray(), "Pipelines/Tally Report Xsl");
                    }
                    //Delete the temporary files that we downloaded
                    tempPaths.ForEach(p => {
                        if (!string.IsNullOrEmpty(p) && File.Exists(p)) File.Delete(p);
                    });
                    logger.Debug($"ConfigureTallyReportStyleSheets Cleanup done.");
                }
            }
            logger.Debug($"ConfigureTallyReportStyleSheets Finished.");
        }

        /// <summary>
        /// Leaving the page ends the new-pipeline state, which otherwise suppresses SavePipeline's
        /// overwrite warning.
        /// </summary>
        public void OnUnloadPage()
        {
            TallyingOptions.IsNewPipeline = false;
        }

        /// <summary>
        /// The mapping check is started but not awaited, so the page appears before
        /// HasJointMappings is refreshed.
        /// </summary>
        public void OnLoadPage()
        {
            CheckJointMappingsExists();
        }

        /// <summary>
        /// Sets HasJointMappings from the server; a null list counts as no mappings. With no
        /// selection the flag is left as it is, but the mapping view is still refreshed.
        /// </summary>
        private async Task CheckJointMappingsExists()
        {
            if (pipelineSelection != null)
            {
                var jointMappings = await pipelinesSvcClient.ListJointMappings(pipelineSelection.ID);
                TallyingOptions.HasJointMappings = jointMappings != null ? jointMappings.Count() > 0 : false;
            }
            RaisePropertyChanged(nameof(JointMappingOptionsViewParam));
        }

        /// <summary>
        /// The disposedValue flag makes repeated calls do nothing; environmentChangeMutex is
        /// disposed only on the first call with disposing set.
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

        /// <summary>
        /// lastFolder holds the most recent picked path; disposedValue guards Dispose.
        /// </summary>
        private string lastFolder;
        private bool disposedValue;

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }

        /// <summary>
        /// Async void so it can be passed to ForEach as an Action. Callers cannot await it, and the
        /// two removals finish in the background.
        /// </summary>
        private async void RemoveReferenceFileAttributes(string fileId)
        {
            await RemoveProjectAttribute(SettingsData.ProjectReferenceFilesTag, fileId);
            await RemoveProjectAttribute(SettingsData.PipelinesReferenceFilesTag, fileId);
        }
    }
}
