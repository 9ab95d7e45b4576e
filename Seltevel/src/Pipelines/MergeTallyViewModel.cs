/*
 * Drives the tally merge screen. Saved joints and joint mappings come from the pipelines service.
 * The selected inbox merge item's tally CSV, idx file and map CSV come from project storage, and
 * incoming rows that differ from saved ones are listed for acceptance. Validation runs on
 * background tasks, detaching item PropertyChanged handlers while it rewrites IsValid, Accepted
 * and InvalidReason, then reattaching them. Initialize finds folder IDs and loads saved data;
 * selecting a merge item then loads its files. Next merges accepted rows into the saved lists,
 * saves them, moves the item's files to the processed folder and, once no new item remains,
 * updates primary tally files.
 */
using Autofac;
using Autofac.Core;
using Autofac.Features.AttributeFilters;
using AutoUpdaterDotNET;
using Seltevel.ConnectAPI;
using Seltevel.Common;
using CsvHelper;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Diagnostics.Eventing.Reader;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;
using Brimeto.Identity;
using Brimeto.Identity.OAuth.AuthCode;
using System.Windows.Data;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Collections;
using System.Configuration;
using Brimeto.Connect.Client;

using Seltevel.OtherAPIs;
using Constants = Seltevel.ProjectsFeature.Constants;
using FenraLor.Pipelines.API;
using Seltevel.Pipelines;

using Ordinal = System.Int32;
using MapFileColumn = System.String;


namespace Seltevel.Pipelines
{
    #region Merge Tally View

    /// <summary>
    /// View model for merging one inbox merge item at a time into a pipeline's saved joints and
    /// joint mappings. Most methods share the fields below instead of passing data. A load or
    /// validation step therefore depends on earlier steps having filled jointIDTallyFieldIndex,
    /// existingJoints, existingJointMappings, the idx dictionaries and the mapping options.
    /// </summary>
    public class MergeTallyViewModel : ProjectBaseViewModel
    {
        /// <summary>
        /// Service client used for every remote read and write here: listing joints, tally options,
        /// map file headers, mapping options and joint mappings, and saving joints and mappings.
        /// </summary>
        private readonly IPipelinesServiceClient pipelinesSvcClient;

        /// <summary>
        /// Labels of actions in progress, in start order. EndAction removes a label by its exact
        /// text, so each StartAction label must be passed unchanged to its EndAction, or the
        /// progress display never clears.
        /// </summary>
        private List<string> progressMessages = new List<string>();
        /// <summary>
        /// Storage folder IDs found by SetPipelinesFolderIds. They are -1 when the last path
        /// segment is not found. The processed ID is the move target for merged files, and the
        /// inbox ID selects the files that ReloadInboxMergeItems groups into merge items.
        /// </summary>
        private long inboxFolderId;
        private long processedFolderId;
        private MergeItem selectedMergeItem;
        /// <summary>
        /// Incoming map file rows shown in the mappings grid. It only holds rows that are new or
        /// differ from a saved mapping, after duplicate rows are collapsed.
        /// </summary>
        private IList<JointMappingItem> jointMappings;
        private bool showOnlyInvalidMappings = false;
        /// <summary>
        /// Saved joints from the service: for each non-blank unique ID, the first joint in service
        /// order; all blank-ID joints are kept. Sorted by ordinal. Used to find the saved
        /// counterpart of an incoming joint and to seed the list sent by SaveAcceptedJoints.
        /// </summary>
        private List<JointItem> existingJoints;
        private string[] tallyHeaders;
        /// <summary>
        /// Position of the unique ID column in the tally headers. It stays -1 until LoadJoints
        /// finds a UniqueIdColumn. While -1, tally file loading and joint validation return at
        /// once, and mapping validation skips the unknown-joint checks.
        /// </summary>
        private int jointIDTallyFieldIndex = -1;
        /// <summary>
        /// Idx data keyed by joint ID. existingIdxItems is filled from the saved joints; idxItems
        /// is read from the merge item's system tally file. Comparing their timestamps decides
        /// whether an incoming joint is outdated and whether its IdxData is written on save.
        /// </summary>
        private IDictionary<string, string> existingIdxItems;
        private IDictionary<string, string> idxItems;
        /// <summary>
        /// Saved joint mappings converted to items. They are matched to incoming rows by MappingID
        /// and used to seed the list sent by SaveAcceptedJointMappings.
        /// </summary>
        private List<JointMappingItem> existingJointMappings;
        /// <summary>
        /// Map file column headers and mapping options from the service. Every JointMappingItem is
        /// built with them, and the custom weld and bend grid columns come from the options, so
        /// they must be loaded before any map file row is read.
        /// </summary>
        private string[] standardMapFileHeaders;
        private MappingOptions mappingOptions;

        public MergeTallyViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger, Seltevel.ConnectAPI.ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient, IPipelinesServiceClient pipelinesSvcClient) : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.pipelinesSvcClient = pipelinesSvcClient;
        }

        /// <summary>
        /// Shared with the screens around this one. Its MergeItems, ActiveMergeItem and
        /// PublishPendingMergeItems are read and replaced here, and most members expect it, and its
        /// Pipeline, to be set before Initialize runs.
        /// </summary>
        public PipelineOverview PipelineOverview { get; set; }

        /// <summary>
        /// Grids supplied by the view. LoadJoints and LoadJointMappings add columns to them on the
        /// dispatcher, so they must be set before initialization starts.
        /// </summary>
        public DataGrid JointsDataGrid { get; internal set; }
        public DataGrid JointMappingDataGrid { get; internal set; }

        public BitmapImage ProjectImage { get; set; }

        public string Title
        {
            get
            {
                return CurrentProject?.Name;
            }
        }

        public string NextButtonText
        {
            get
            {
                // Counts merge items whose Status is "New", ignoring case. Only more than one
                // gives "Next"; with exactly one, or none, the button offers publishing. Example:
                // two new items give "Next", one gives "Publish new primary files". A null list
                // makes the comparison false, which also gives the publish text.
                bool newAmNowDirty = this.PipelineOverview?.MergeItems?.Count(mm => "New".Equals(mm.Status, StringComparison.InvariantCultureIgnoreCase)) > 1;
                return newAmNowDirty ? "Next" : "Publish new primary files";
            }
        }

        public Progress ActionProgress { get; set; }

        public IEnumerable<MergeItem> MergeItems
        {
            get
            {
                // Only items with Status "New", ignoring case. The result is null when the
                // overview or its list is null, and it is re-filtered on every read.
                return this.PipelineOverview?.MergeItems?.Where(mm => "New".Equals(mm.Status, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public bool HasUnknownJoints
        {
            get
            {
                if (jointMappings != null)
                {
                    // Set by ValidateAllJointMappings through HandleUnknownJointBehinds and
                    // HandleUnknownJointAheads, and reset to false at the start of each validation
                    // run.
                    return jointMappings.Any(x => x.HasUnknownJoint);
                }

                return false;
            }
        }
        public MergeItem SelectedMergeItem
        {
            get
            {
                return selectedMergeItem;
            }
            set
            {
                // The steps below only run when SetValue returns true, so assigning the current
                // item again does not reload the merge set.
                if (SetValue(ref selectedMergeItem, value, nameof(SelectedMergeItem)))
                {
                    // Shares the choice with the overview. It is also assigned when the value is
                    // null, but loading is skipped then.
                    this.PipelineOverview.ActiveMergeItem = value;
                    if (value != null)
                    {
                        // LoadMergeset runs in the background and is not awaited. The setter
                        // returns before the files are read, and failures are logged inside
                        // LoadMergeset.
                        Task.Run(() => { return LoadMergeset(); });
                    }
                }
            }
        }

        public bool IsManifestFile
        {
            get
            {
                // Manifest mode is chosen by the item title, ignoring case. In manifest mode, rows
                // with a blank unique ID are kept and duplicate IDs are not collapsed when tally
                // rows are loaded, and blank IDs are not flagged by ValidateAllJoints. No selected
                // item gives false.
                return selectedMergeItem?.Title.Equals("manifest update", StringComparison.InvariantCultureIgnoreCase) ?? false;
            }
        }
        public ObservableCollection<JointItem> Joints { get; set; }

        public ICollectionView JointMappingsView { get; set; }

        /// <summary>
        /// A new collection of the fixed method names is built on every read.
        /// </summary>
        public ObservableCollection<string> MappingMethods { get => new ObservableCollection<string>(new[] { "LooseEnd", "Weld", "Bend", "Weld (cut-out)" }); }
        /// <summary>
        /// Both summaries count accepted rows only, so rejected or invalid rows are left out.
        /// </summary>
        public string JointSummary { get => $"Merging: {Joints?.Count(jj => jj.Accepted)}"; }
        public string JointMappingsSummary { get => $"Merging: {jointMappings?.Count(jj => jj.Accepted)}"; }
        public bool HasDuplicateJoints
        {
            get
            {
                // True when any joint is invalid for any reason set by validation (blank ID,
                // duplicate ID or an outdated incoming row), not only for duplicates.
                return Joints?.Any(j => !(j.IsValid)) ?? false;
            }
        }

        /// <summary>
        /// The count includes every invalid joint, the same set that HasDuplicateJoints tests.
        /// </summary>
        public string DuplicateJointsWarning { get => $"{Joints?.Count(j => !(j.IsValid))} duplicate joints"; }

        public bool HasDuplicateJointMappings
        {
            get
            {
                return jointMappings?.Any(j => !(j.IsValid)) ?? false;
            }
        }

        public string DuplicateJointMappingsWarning { get => $"{jointMappings?.Count(j => !(j.IsValid))} invalid joint mappings"; }

        /// <summary>
        /// Set when an edit touches a validated field, and cleared only when a joint mapping
        /// validation run finishes. ExitMergeBlocked reads it to decide whether to ask about
        /// discarding changes.
        /// </summary>
        public bool RevalidatePending { get; set; }

        /// <summary>
        /// When false, ExitMergeBlocked never blocks leaving the screen.
        /// </summary>
        public bool IsVisible { get; internal set; }

        #region Commands
        [CommandHandler]
        public void Revalidate(object parameter)
        {
            // Both validations start background tasks and return at once, so their results show up
            // only after the tasks finish.
            ValidateAllJoints();
            ValidateAllJointMappings();
        }

        [CommandHandler]
        public void OpenAddNewJoint(object parameter)
        {
            try
            {
                List<string> jointIds = new List<string>();
                // Only mappings flagged with an unknown joint are scanned. An ID counts as unknown
                // when its text appears in InvalidReason, which is where HandleUnknownJointBehinds
                // and HandleUnknownJointAheads put it.
                foreach (var boundary in jointMappings.Where(x => x.HasUnknownJoint))
                {
                    if (boundary.InvalidReason.Contains(boundary.JointAhead))
                    {
                        jointIds.Add(boundary.JointAhead);
                    }
                    if (boundary.InvalidReason.Contains(boundary.JointBehind))
                    {
                        jointIds.Add(boundary.JointBehind);
                    }
                }

                if (jointIds.Count > 0)
                {
                    List<object> parameters = new List<object>();
                    // Distinct removes repeats, so a joint named by several mappings is offered
                    // once. The dialog also gets the tally headers, the ID column index and the
                    // pipeline ID as positional parameters.
                    parameters.Add(jointIds.Distinct().ToList());
                    parameters.Add(this.tallyHeaders);
                    parameters.Add(jointIDTallyFieldIndex);
                    parameters.Add(this.PipelineOverview.Pipeline.ID);
                    // Anything other than a list of joints, such as a cancelled dialog, leaves the
                    // joints unchanged.
                    if (Host.UI.ShowDialog("Pipelines.AddJointView", parameters) is List<JointItem> newJoints)
                    {
                        newJoints.ForEach(x =>
                        {
                            // Max is computed again for each added joint, so new joints get
                            // consecutive ordinals after the current highest. Example: ordinals 0
                            // to 4 give the new joints 5, then 6. An empty collection starts at 0.
                            x.Ordinal = Joints.Count > 0 ? Joints.Max(y => y.Ordinal + 1) : 0;
                            Joints.Add(x);
                        });
                        // Revalidating lets mappings that referred to the newly added IDs lose
                        // their unknown-joint flags.
                        Revalidate(null);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Problem showing Add new joint window", ex);
            }
        }

        [CommandHandler]
        public async Task NextCommand(object parameter)
        {
            await MergeTally_DoNext();
        }

        /// <summary>
        /// Method handles click of Cancel button from Merge Screen.
        /// </summary>
        /// <param name="parameter"></param>
        [CommandHandler]
        public void CancelCommand(object parameter)
        {
            // Leaves without saving anything; merge items already waiting in
            // PublishPendingMergeItems stay there.
            Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.ProjectContent, null));
        }

        [CommandHandler]
        public void ToggleAcceptAllJoints(object parameter)
        {
            if (Joints != null)
            {
                // The parameter must be a bool, or the cast throws. Only valid joints change, so
                // invalid ones stay rejected.
                Joints.Where(m => m.IsValid).ForEach(m =>
                {
                    m.Accepted = (bool)parameter;
                });

                RaisePropertyChanged("Joints");
            }
        }

        [CommandHandler]
        public void ToggleAcceptAllJointMappings(object parameter)
        {
            if (jointMappings != null)
            {
                // Same rule as for joints. No property change is raised here, so the mappings
                // summary text is not refreshed by this command.
                jointMappings.Where(m => m.IsValid).ForEach(m =>
                {
                    m.Accepted = (bool)parameter;
                });
            }
        }

        [CommandHandler]
        public void ToggleShowOnlyInvalidMappings(object parameter)
        {
            // The parameter must be a bool. The filter is attached on first use, and Refresh makes
            // the view apply the new flag. JointMappingsView must already exist, which is true
            // only after a map file has been loaded.
            showOnlyInvalidMappings = (bool)parameter;
            if (JointMappingsView.Filter == null)
            {
                JointMappingsView.Filter = JointMappingFilter;
            }
            JointMappingsView.Refresh();
        }
        #endregion
        protected override void Initialize()
        {
            base.Initialize();

            // Loading runs on a background task so Initialize returns at once. The continuation
            // logs any fault from DoInit instead of letting it go unobserved.
            Task.Run(async () =>
            {
                await DoInit().ContinueWith(t => t.LogErrors(logger, "PipelineDashboardViewModel.Initialize fault"));
            });
        }

        private async Task DoInit()
        {
            // The image is loaded first. Folder IDs are then set before the pipeline data, so the
            // inbox and processed folders are known before any merge is saved.
            await UpdateProjectImage();

            this.SetPipelinesFolderIds();
            await InitForPipeline(true);
        }

        /// <summary>
        /// Only DoInit passes true, so the custom weld and bend columns are added once. Later
        /// reloads after a merge keep the grid columns as they are.
        /// </summary>
        private async Task InitForPipeline(bool initColumns = false)
        {
            if (this.PipelineOverview?.Pipeline != null)
            {
                // Joints and joint mappings are loaded at the same time, because neither load
                // reads the other's results.
                Task loadTask = LoadJoints();

                Task mapTask = this.LoadJointMappings(initColumns);

                await Task.WhenAll(loadTask, mapTask);

                this.RaisePropertyChanged(nameof(MergeItems));

                // Selecting the first new item, or null when none is left, triggers LoadMergeset
                // through the property setter.
                this.SelectedMergeItem = this.MergeItems.FirstOrDefault();
            }
        }

        private void SetPipelinesFolderIds()
        {
            // Each path segment is looked up under the folder found for the segment before it,
            // starting from the root. If a segment is not found, the parent becomes null, so the
            // next segment is searched under the root, and the stored ID becomes -1 for that step.
            long? parentFolderId = null;
            const string inboxFolderPath = "Pipelines/Tally File Inbox";
            inboxFolderPath.Split('/').ToList().ForEach(ff =>
            {
                var folderId = GetFolderId(ff, parentFolderId);
                parentFolderId = folderId;
                inboxFolderId = folderId ?? -1;
            });

            const string processedFolderPath = "Pipelines/Processed Tally Files";
            parentFolderId = null;
            processedFolderPath.Split('/').ToList().ForEach(ff =>
            {
                var folderId = GetFolderId(ff, parentFolderId);
                parentFolderId = folderId;
                processedFolderId = folderId ?? -1;
            });
        }

        private long? GetFolderId(string folderName, long? parentFolderId = null)
        {
            long? id = null;
            using (Storage storage = new Storage(applicationState.CurrentProjectPath))
            {
                // SingleOrDefault throws if two folders with the same name share a parent. Each
                // call opens and disposes its own Storage on the current project path.
                var folder = storage.Files.SingleOrDefault(ff =>
                {
                    //When no parentFolderId is given, the root folder is the parent
                    return ff.IsFolder &&
                            ff.Name == folderName &&
                            ff.ParentFolder.Id == (parentFolderId ?? storage.Files.RootFolder.Id);
                });

                id = folder?.Id;
            }

            return id;
        }


        private void StartAction(string reportText)
        {
            // Runs on the UI dispatcher because ActionProgress is bound to the view. The Progress
            // object is created by the first action that starts.
            Application.Current.Dispatcher.Invoke(() =>
            {
                progressMessages.Add(reportText);
                if (ActionProgress == null)
                {
                    ActionProgress = new Progress();
                }
                ActionProgress.Report(reportText);
                RaisePropertyChanged("ActionProgress");
            });
        }

        private void EndAction(string reportText)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Remove deletes only the first matching label. The display then falls back to the
                // oldest action still running, or hides when none remain.
                progressMessages.Remove(reportText);
                if (progressMessages.Any())
                {
                    ActionProgress.Report(progressMessages.First());
                }
                else
                {
                    ActionProgress = null;
                }
                RaisePropertyChanged("ActionProgress");
            });
        }

        private async Task UpdateProjectImage()
        {
            // Invoking an async lambda on the dispatcher gives back its Task. Awaiting that Task
            // waits until the image has finished loading and the property change has been raised.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                ProjectImage = null;
                if (CurrentProject != null && !string.IsNullOrEmpty(applicationState.CurrentProjectPath))
                {
                    ProjectImage = await CurrentProject.GetImageAsync(Path.Combine(applicationState.CurrentProjectPath, Constants.ProjectImageName));
                }
                RaisePropertyChanged(nameof(ProjectImage));
            });
        }

        private async Task LoadJoints()
        {
            try
            {
                StartAction("Loading joints...");

                // The service calls and grid changes run inside a dispatcher call because the
                // DataGrid columns must be changed on the UI thread. The inner catch handles
                // service failures; the outer catch handles dispatcher failures.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    try
                    {
                        var joints = (await this.pipelinesSvcClient.ListJoints(this.PipelineOverview.Pipeline.ID))?.ToArray();

                        var tallyOptions = await this.pipelinesSvcClient.GetTallyingOptions(this.PipelineOverview.Pipeline.ID);
                        tallyHeaders = tallyOptions?.ColumnHeadersWithoutHold;
                        // jointIDTallyFieldIndex keeps its earlier value when there are no options
                        // or no UniqueIdColumn. IndexOf gives -1 when that column is not among the
                        // headers, which turns off tally loading and joint validation.
                        jointIDTallyFieldIndex = (tallyOptions != null && !string.IsNullOrEmpty(tallyOptions.UniqueIdColumn)) ?
                                                 tallyHeaders.ToList().IndexOf(tallyOptions.UniqueIdColumn) :
                                                 jointIDTallyFieldIndex;

                        int fieldIndex = 0;
                        // The Position column marks that columns were already built, so they are
                        // added once. Each tally column binds to the item indexer by position, and
                        // Position binds to the index after the last header. Example: three
                        // headers bind [0], [1] and [2], and Position binds [3].
                        if (!JointsDataGrid.Columns.Any(c => "Position".Equals(c.Header)))
                        {
                            tallyHeaders.ForEach((h) =>
                            {
                                // initialize grid columns
                                JointsDataGrid.Columns.Add(new DataGridTextColumn { Header = (h), Binding = new Binding($"[{fieldIndex++}]") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }, CellStyle = JointsDataGrid.FindResource("txtCellStyle") as System.Windows.Style });
                            });

                            JointsDataGrid.Columns.Add(new DataGridTextColumn { Header = ("Position"), Binding = new Binding($"[{fieldIndex++}]"), IsReadOnly = true, CellStyle = JointsDataGrid.FindResource("txtCellStyle") as System.Windows.Style });
                        }

                        // Reset before reading, so a failed load leaves an empty saved list
                        // instead of the last pipeline's joints.
                        existingJoints = new List<JointItem>();
                        if (joints?.Any() ?? false)
                        {
                            // Fills existingIdxItems from the saved joints, through the out
                            // argument, before positions are looked up below.
                            SetExistingIdxData(joints, jointIDTallyFieldIndex, out existingIdxItems);

                            IEnumerable<Joint> invalidIDs = joints.Where(jj => string.IsNullOrEmpty(jj.TallyFields[jointIDTallyFieldIndex]));
                            // Joints with a non-blank ID are grouped by lower-cased ID and only
                            // the first of each group is kept; all blank-ID joints are kept.
                            // Example: IDs "A1", "a1", "B2" and "" give the first "A1", "B2" and
                            // the blank joint.
                            IEnumerable<Joint> duplicateJointIDs = joints.Except(invalidIDs).GroupBy(jj => jj.TallyFields[jointIDTallyFieldIndex].ToLowerInvariant()).Select(g => g.First());
                            existingJoints = duplicateJointIDs.Concat(invalidIDs).Select((jj) => new JointItem(tallyHeaders) { Ordinal = jj.Ordinal, Fields = jj.TallyFields, UpdateUTC = jj.UpdateUTC.Value, Position = GetPositionFromIdx(existingIdxItems, jj.TallyFields[jointIDTallyFieldIndex]) }).OrderBy(e => e.Ordinal).ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the exception shows the project was deleted, the host is told
                        // before the error is logged.
                        if (ex.isProjectDeleted())
                        {
                            await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                        }

                        logger.Error("Problem loading existing joints", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
                logger.Error("Problem listing Joints", ex);
            }
            finally
            {
                EndAction("Loading joints...");
            }
        }

        private async Task LoadTallyFileJoints()
        {
            // Without a unique ID column, incoming rows cannot be matched, so Joints keeps
            // whatever it held before.
            if (-1 == jointIDTallyFieldIndex) { return; }

            try
            {
                StartAction("Loading tally file...");

                IList<JointItem> tallyFileItems = null;
                // Cleared before reading, so idx data from a previously selected merge item cannot
                // be applied to this item's rows.
                idxItems = null;

                tallyFileItems = await GetJointsTallyFileItems();

                AddTallyItemsInJoints(tallyFileItems);
            }
            catch (Exception ex)
            {
                logger.Error($"MergeTallyViewModel:LoadTallyFileJoints; Problem reading file data: ", ex);
            }
            finally
            {
                EndAction("Loading tally file...");
            }
        }

        private void AddTallyItemsInJoints(IList<JointItem> tallyFileItems)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Handlers are detached from the old collection before it is replaced, so the
                    // old items no longer set RevalidatePending.
                    UnlinkJointsPropertyChangedEventHandler();

                    Joints = new ObservableCollection<JointItem>();

                    //If the manifest file then abort filtering any joints with hold or unknown joints
                    if (!IsManifestFile)
                    {
                        // Outside manifest mode, rows are collapsed by lower-cased unique ID and
                        // the first row of each group is kept. Example: incoming "J1" then "j1"
                        // keep only the "J1" row.
                        tallyFileItems = tallyFileItems?.GroupBy(jj => jj[jointIDTallyFieldIndex].ToLowerInvariant()).Select((g) => g.First()).ToList();
                    }
                    tallyFileItems?.ForEach((item) =>
                    {
                        try
                        {
                            // A failure on one row is logged and only that row is skipped; the
                            // other rows are still added.
                            InsertTallyFileForUpdate(item);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Problem loading tally file joint, for {item}", ex);
                        }
                    });
                    // Validation starts in the background before the handlers are attached below.
                    // Its continuation detaches and reattaches handlers again once it finishes.
                    ValidateAllJoints();

                    Joints.ForEach(jj => jj.PropertyChanged += JointItem_PropertyChanged);

                    this.RaisePropertyChanged("Joints", "JointSummary");
                }
                catch (Exception ex)
                {
                    logger.Error($"Problem loading tally file joints", ex);
                }
            });
        }

        private void InsertTallyFileForUpdate(JointItem item)
        {
            // Timestamp of the incoming joint taken from the merge item's idx data; it is
            // DateTime.MinValue when the ID has no idx entry.
            DateTime tallyIDTimestamp = GetJointEditTimestamp(idxItems, item[jointIDTallyFieldIndex]);
            // The last saved joint whose non-blank ID matches, ignoring case, is the counterpart.
            var existingJoint = existingJoints?.LastOrDefault(j => !string.IsNullOrEmpty(j.Fields[jointIDTallyFieldIndex]) && j.Fields[jointIDTallyFieldIndex].Equals(item[jointIDTallyFieldIndex], StringComparison.InvariantCultureIgnoreCase));
            // A row is added when it has no saved counterpart, when Equals reports a difference,
            // or when the idx strings for the ID differ. The idx lookups run only when the fields
            // match. A missing key there throws, and the caller's per-row catch logs it and skips
            // the row.
            if (existingJoint == null || !(item.Equals(existingJoint)) || (idxItems[item[jointIDTallyFieldIndex]] != existingIdxItems[existingJoint[jointIDTallyFieldIndex]]))
            {
                // LastSavedItem links the row to its saved counterpart; it is null for a new
                // joint. SaveAcceptedJoints uses this link to update instead of append.
                item.LastSavedItem = existingJoint;

                //If incoming item is older than existing item
                if (item.LastSavedItem?.UpdateUTC > item.UpdateUTC)
                {
                    //Do not allow joint to be added
                    item.Accepted = false;
                    item.IsValid = false;
                }
                // Rows that are outdated are still added, so the user can see them, but they stay
                // rejected.
                Joints.Add(item);
            }
        }

        private void UnlinkJointsPropertyChangedEventHandler()
        {
            if (Joints?.Any() ?? false)
            {
                Joints.ForEach(jj => jj.PropertyChanged -= JointItem_PropertyChanged);
            }
        }

        private async Task<IList<JointItem>> GetJointsTallyFileItems()
        {
            IList<JointItem> tallyFileItems = null;

            using (Storage store = new Storage(applicationState.CurrentProjectPath))
            {
                // Both lookups use SingleOrDefault on the selected merge item's file IDs. A merge
                // item without a tally file therefore finds nothing and returns null.
                LocalFile storeFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem.JointTallyFile?.Id);
                LocalFile idxFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem?.SystemTallyFile?.Id);
                // The idx file is read before the tally CSV because the row factory below takes
                // each joint's timestamp and position from idxItems.
                if (idxFile != null)
                {
                    // Content is pulled only when it is not on disk. The second check covers a
                    // pull that did not produce the file, in which case the file is skipped.
                    if (!System.IO.File.Exists(idxFile.GetContentPath()))
                    {
                        await this.fileSync.PullContentAsync(this.Host, idxFile.Id, this.ActionProgress);
                    }

                    if (System.IO.File.Exists(idxFile.GetContentPath()))
                    {
                        using (var idxStream = new FileStream(idxFile.GetContentPath(), FileMode.Open, FileAccess.Read))
                        {
                            idxItems = ReadIdxData(idxStream);
                        }
                    }
                }

                if (storeFile != null)
                {
                    if (!System.IO.File.Exists(storeFile.GetContentPath()))
                    {
                        await this.fileSync.PullContentAsync(this.Host, storeFile.Id, this.ActionProgress);
                    }

                    if (System.IO.File.Exists(storeFile.GetContentPath()))
                    {
                        tallyFileItems = ReadFile<JointItem>(storeFile.GetContentPath(), (int ordinal, string[] fields) =>
                        {
                            // Outside manifest mode, rows with a blank unique ID give null, and
                            // ReadFile drops them. Their ordinal is still used up, so the
                            // remaining rows keep their positions in the file.
                            if (!IsManifestFile && string.IsNullOrEmpty(fields[jointIDTallyFieldIndex]))
                                return null;

                            return new JointItem(this.tallyHeaders) { IsValid = true, Accepted = true, Ordinal = ordinal, Fields = fields, UpdateUTC = GetJointEditTimestamp(this.idxItems, fields[jointIDTallyFieldIndex]), Position = GetPositionFromIdx(this.idxItems, fields[jointIDTallyFieldIndex]) };

                        }, out string validationError);
                    }
                }
            }

            return tallyFileItems;
        }

        private DateTime GetJointEditTimestamp(IDictionary<string, string> idxlist, string jointID)
        {
            var timestamp = DateTime.MinValue;
            // The idx value is the text after the joint ID. Its first comma-separated part is
            // split on spaces, and the second token, when it parses, is the edit time. Example: a
            // first part "a b" where b parses as a date gives that date. A missing dictionary,
            // missing ID, empty value or unparsable token gives DateTime.MinValue.
            string lastLine = idxlist != null && idxlist.ContainsKey(jointID) ? idxlist[jointID] : null;
            if (!string.IsNullOrEmpty(lastLine))
            {
                string lastComponent = lastLine.Split(',')?.FirstOrDefault();
                if ((lastComponent != null && (string.Equals(lastComponent, "f") || lastComponent.Any())))
                {
                    var filetimestamp = lastComponent.Split(' ');
                    if (filetimestamp != null && filetimestamp.Length > 1 && DateTime.TryParse(filetimestamp[1], out DateTime result))
                    {
                        timestamp = result;
                    }
                }
            }
            return timestamp;
        }

        private void JointItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to indexed fields are reported with the field index as the property name, so
            // the ID column is matched by its number as text. Example: index 2 matches property
            // "2". Only ID and Accepted changes mark revalidation as pending.
            if ((sender is JointItem) && (e.PropertyName == $"{jointIDTallyFieldIndex}" || e.PropertyName == "Accepted"))
            {
                RevalidatePending = true;
                RaisePropertyChanged("RevalidatePending");
            }
        }

        private async Task LoadMergeset()
        {
            try
            {
                // Storage is synced first, so the merge item's files can be found. Joints load
                // before mappings because mapping validation checks joint IDs against Joints.
                await this.fileSync.PullAsync(this.Host, CancellationToken.None);
                await LoadTallyFileJoints();
                await LoadMapFileMappings();
            }
            catch (Exception ex)
            {
                logger.Error("Problem loading mergeset", ex);
            }
        }

        private IList<T> ReadFile<T>(string filePath, Func<int, string[], T> newTFunc, out string validationError) where T : class
        {
            validationError = string.Empty;
            StringBuilder errorBuilder = new StringBuilder();

            List<T> genericItems = new List<T>();
            if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
            {
                bool fileReadCompleted = false;
                // The loop runs at most twice: the counter is tested at 2, then at 1, and stops at
                // 0. Only UnauthorizedAccessException triggers the second try.
                int retryCounter = 2;
                while (!(fileReadCompleted) && retryCounter-- > 0)
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            using (StreamReader textReader = new StreamReader(fileStream))
                            {
                                // The flag is set once the file is open, so errors raised later
                                // while parsing are not retried and propagate to the caller.
                                fileReadCompleted = true;
                                using (CsvHelper.CsvParser csvReader = new CsvHelper.CsvParser(textReader))
                                {
                                    csvReader.Configuration.TrimOptions = CsvHelper.Configuration.TrimOptions.Trim;
                                    // Rows with malformed fields are reported through
                                    // validationError; with CsvHelper's callback set, the row is
                                    // still returned.
                                    csvReader.Configuration.BadDataFound = (rc) => errorBuilder.AppendLine($"Row {rc.Row} contains fields that cannot be parsed.");

                                    // The header row is skipped. Ordinals count data rows from 0,
                                    // including rows the factory rejects.
                                    csvReader.Read();                         //0;  Skip first line - which holds column headings
                                    string[] items = csvReader.Read();                 //1
                                    int ordinal = 0;
                                    while (items != null)
                                    {
                                        T newT = newTFunc.Invoke(ordinal++, items);
                                        // T is a class, so default(T) is null, and a factory that
                                        // returns null drops the row.
                                        if (!Object.Equals(newT, default(T)))
                                        {
                                            genericItems.Add(newT);
                                        }

                                        items = csvReader.Read();
                                    }
                                }
                            }
                        }

                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Clears read-only or other attributes before the second attempt opens the
                        // file again.
                        System.IO.File.SetAttributes(filePath, FileAttributes.Normal);
                    }
                }
            }
            validationError = errorBuilder.ToString();
            return genericItems;
        }

        private async Task LoadJointMappings(bool initColumns)
        {
            try
            {
                StartAction("Loading existing joint mappings...");
                // Headers and mapping options are fetched before anything else, because every
                // JointMappingItem constructor and the custom columns use them.
                this.standardMapFileHeaders = await this.pipelinesSvcClient.GetMapFileHeaders(this.PipelineOverview.Pipeline.ID);
                this.mappingOptions = await this.pipelinesSvcClient.GetMappingOptions(this.PipelineOverview.Pipeline.ID);

                if (initColumns)
                {
                    // Grid columns must be changed on the UI thread. Weld columns are added before
                    // bend columns, so that is their order in the grid.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        AddCustomWeldFieldsHeader();
                        AddCustomBendFieldsHeader();
                    });
                }

                existingJointMappings = new List<JointMappingItem>();
                (await this.pipelinesSvcClient.ListJointMappings(this.PipelineOverview.Pipeline.ID)).ForEach(m =>
                {
                    // Add everything beyond the first 8 std columns to custom fields
                    string method = GetAtIndex(m.Fields, 4);
                    // Method is matched by substring, ignoring case. Example: "Weld (cut-out)"
                    // counts as a weld. Saved rows keep their custom fields from index 8 onward,
                    // and they go to the weld list or the bend list depending on the method.
                    bool isWeld = !string.IsNullOrEmpty(method) && method.ToLowerInvariant().Contains("weld");
                    bool isBend = !string.IsNullOrEmpty(method) && method.ToLowerInvariant().Contains("bend");
                    var itm = new JointMappingItem(this.standardMapFileHeaders ?? new MappingOptions().StandardColumnHeaders, this.mappingOptions.CustomWeldFields, this.mappingOptions.CustomBendFields)
                    {
                        IsValid = true,
                        Accepted = true,
                        Ordinal = m.Ordinal,
                        MappingID = GetAtIndex(m.Fields, 0),
                        JointBehind = GetAtIndex(m.Fields, 1),
                        JointAhead = GetAtIndex(m.Fields, 2),
                        Note = GetAtIndex(m.Fields, 3),
                        Method = GetAtIndex(m.Fields, 4),
                        Settings = GetAtIndex(m.Fields, 5),
                        TimeStamp = GetAtIndex(m.Fields, 6),
                        Position = GetAtIndex(m.Fields, 7),
                        CustomWeldFields = isWeld ? m.Fields.Skip(8).ToArray() : null,
                        CustomBendFields = isBend ? m.Fields.Skip(8).ToArray() : null
                    };
                    // Saved mappings take their timestamp from the service. Incoming ones are
                    // compared to this value when deciding acceptance.
                    itm.UpdateUTC = m.UpdateUTC.Value;
                    existingJointMappings.Add(itm);
                });

            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }

                logger.Error("Problem listing joint mappings", ex);
            }
            finally
            {
                EndAction("Loading existing joint mappings...");
            }
        }

        private void AddCustomBendFieldsHeader()
        {
            // Adds one read-only column per configured custom field, bound by position into the
            // item's array. Items whose method is not a bend have a null array and show empty
            // cells.
            if (mappingOptions.CustomBendFields?.Any() ?? false)
            {
                for (int ii = 0; ii < mappingOptions.CustomBendFields.Length; ii++)
                {
                    JointMappingDataGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = mappingOptions.CustomBendFields[ii],
                        Binding = new Binding($"CustomBendFields[{ii}]") { Mode = BindingMode.OneWay },
                        CellStyle = JointMappingDataGrid.TryFindResource("txtCellStyle") as Style,
                        ElementStyle = JointMappingDataGrid.TryFindResource("delStyle") as Style
                    });
                }
            }
        }

        private void AddCustomWeldFieldsHeader()
        {
            if (mappingOptions.CustomWeldFields?.Any() ?? false)
            {
                for (int ii = 0; ii < mappingOptions.CustomWeldFields.Length; ii++)
                {
                    JointMappingDataGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = mappingOptions.CustomWeldFields[ii],
                        Binding = new Binding($"CustomWeldFields[{ii}]") { Mode = BindingMode.OneWay },
                        CellStyle = JointMappingDataGrid.TryFindResource("txtCellStyle") as Style,
                        ElementStyle = JointMappingDataGrid.TryFindResource("delStyle") as Style
                    });
                }
            }
        }

        private string GetAtIndex(string[] fields, int index)
        {
            // Returns an empty string for a null or empty array and for an index past its end.
            // Example: a 5-field row asked for index 7 gives "".
            return (fields?.Length >= 1 && index < fields.Length) ? fields[index] : string.Empty;
        }

        private async Task LoadMapFileMappings()
        {
            try
            {
                StartAction("Loading map file...");

                IList<JointMappingItem> mapFileItems = null;
                // Reads the selected merge item's map CSV; the result is null when the item has no
                // map file or the file cannot be found.
                var tmpitem = await GetJointMappingTallyFileItems();
                mapFileItems = tmpitem;

                // This builds jointMappings, its view and a validation run. The dispatcher block
                // below then rebuilds them again from the same rows, detaching the handlers
                // attached by this call.
                AddTallyItemsInJointMappings(mapFileItems);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (jointMappings != null)
                    {
                        jointMappings.ForEach(jj => jj.PropertyChanged -= JointMappingItem_PropertyChanged);
                    }

                    jointMappings = new List<JointMappingItem>();

                    // Rows are collapsed on MappingID, JointBehind, JointAhead and Method
                    // together, with exact string comparison. Rows that differ only in other
                    // columns, such as Note, keep only the first.
                    mapFileItems?.GroupBy(mm => new { mm.MappingID, mm.JointBehind, mm.JointAhead, mm.Method }).Select(g => g.First()).ForEach(item =>
                    {
                        try
                        {
                            // The saved counterpart is the last saved mapping with the same
                            // MappingID, ignoring case. A row equal to it is dropped as unchanged.
                            JointMappingItem existingJointMapping = existingJointMappings?.LastOrDefault(m => m.MappingID.Equals(item.MappingID, StringComparison.InvariantCultureIgnoreCase));
                            if (existingJointMapping == null || !(item.Equals(existingJointMapping)))
                            {
                                item.LastSavedItem = existingJointMapping;
                                // With a counterpart, the row is accepted only when it is strictly
                                // newer. Incoming rows carry the map file's modified time.
                                // Example: an equal time leaves the row rejected.
                                if (existingJointMapping != null) { item.Accepted = item.UpdateUTC > existingJointMapping.UpdateUTC; }

                                jointMappings.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Problem loading file joint mapping, for {item}", ex);
                        }
                    });

                    jointMappings.ForEach(mm => mm.PropertyChanged += JointMappingItem_PropertyChanged);
                    // A new default view is created for each new list, so the filter is attached
                    // again by ToggleShowOnlyInvalidMappings when it finds it null.
                    JointMappingsView = CollectionViewSource.GetDefaultView(jointMappings);

                    ValidateAllJointMappings();

                    RaisePropertyChanged("JointMappingsView", "JointMappingsSummary", "RevalidatePending");
                });
            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
                logger.Error($"MergeTallyViewModel:LoadMapFileMappings; Problem reading file data: ", ex);
            }
            finally
            {
                EndAction("Loading map file...");
            }
        }

        private void AddTallyItemsInJointMappings(IList<JointMappingItem> mapFileItems)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (jointMappings != null)
                {
                    jointMappings.ForEach(jj => jj.PropertyChanged -= JointMappingItem_PropertyChanged);
                }
                jointMappings = new List<JointMappingItem>();

                mapFileItems?.GroupBy(mm => new { mm.MappingID, mm.JointBehind, mm.JointAhead, mm.Method }).Select(g => g.First()).ForEach(item =>
                {
                    try
                    {
                        JointMappingItem existingJointMapping = existingJointMappings?.LastOrDefault(m => m.MappingID.Equals(item.MappingID, StringComparison.InvariantCultureIgnoreCase));
                        if (existingJointMapping == null || !(item.Equals(existingJointMapping)))
                        {
                            item.LastSavedItem = existingJointMapping;

                            //If incoming item is older than existing item, do not allow joint to be added
                            if (existingJointMapping != null) { item.Accepted = item.UpdateUTC > existingJointMapping.UpdateUTC; }

                            jointMappings.Add(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Problem loading file joint mapping, for {item}", ex);
                    }
                });

                jointMappings.ForEach(mm => mm.PropertyChanged += JointMappingItem_PropertyChanged);
                JointMappingsView = CollectionViewSource.GetDefaultView(jointMappings);
                ValidateAllJointMappings();

                RaisePropertyChanged("JointMappingsView", "JointMappingsSummary", "RevalidatePending");
            });
        }

        private async Task<IList<JointMappingItem>> GetJointMappingTallyFileItems()
        {
            IList<JointMappingItem> mapFileItems = null;
            using (Storage store = new Storage(applicationState.CurrentProjectPath))
            {
                // Unlike GetJointsTallyFileItems, the item itself is not null-checked here, so a
                // merge item must be selected.
                LocalFile storeFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem.JointMappingTallyFile?.Id);

                if (storeFile != null)
                {
                    if (!System.IO.File.Exists(storeFile.GetContentPath()))
                    {
                        await this.fileSync.PullContentAsync(this.Host, storeFile.Id, this.ActionProgress);
                    }

                    if (System.IO.File.Exists(storeFile.GetContentPath()))
                    {
                        string messages;
                        mapFileItems = ReadFile<JointMappingItem>(storeFile.GetContentPath(), (int ordinal, string[] fields) =>
                        {
                            // Add everything beyond the first 8 std columns to custom fields
                            string method = GetAtIndex(fields, 4);
                            bool isWeld = !string.IsNullOrEmpty(method) && method.ToLowerInvariant().Contains("weld");
                            bool isBend = !string.IsNullOrEmpty(method) && method.ToLowerInvariant().Contains("bend");

                            // The map file layout differs from saved rows: Position takes columns
                            // 7 to 9 joined with commas, and custom fields start at column 10.
                            // Example: a 12-column weld row gets Position "c7,c8,c9" and two
                            // custom weld fields.
                            return new JointMappingItem(this.standardMapFileHeaders ?? new MappingOptions().StandardColumnHeaders, this.mappingOptions.CustomWeldFields, this.mappingOptions.CustomBendFields)
                            {
                                IsValid = true,
                                Accepted = true,
                                Ordinal = ordinal,
                                UpdateUTC = storeFile.Modified.UtcDateTime,
                                MappingID = GetAtIndex(fields, 0),
                                JointBehind = GetAtIndex(fields, 1),
                                JointAhead = GetAtIndex(fields, 2),
                                Note = GetAtIndex(fields, 3),
                                Method = GetAtIndex(fields, 4),
                                Settings = GetAtIndex(fields, 5),
                                TimeStamp = GetAtIndex(fields, 6),
                                Position = string.Join(",", fields.Skip(7).Take(3)),
                                CustomWeldFields = isWeld ? fields.Skip(10).ToArray() : null,
                                CustomBendFields = isBend ? fields.Skip(10).ToArray() : null
                            };
                        }, out messages);
                    }
                }
            }

            return mapFileItems;
        }

        /// <summary>
        /// With the toggle on, only invalid mappings pass; with it off, every row passes.
        /// </summary>
        private bool JointMappingFilter(object item) => showOnlyInvalidMappings ? !(item as JointMappingItem).IsValid : true;

        private void JointMappingItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Once revalidation is pending, further edits change nothing and are ignored.
            if (RevalidatePending) { return; }

            if ((sender is JointMappingItem) && validatedFields.Contains(e.PropertyName))
            {
                RevalidatePending = true;
                RaisePropertyChanged("RevalidatePending");
            }
        }

        /// <summary>
        /// Properties whose change requires mapping validation again; changes to other properties,
        /// such as Note, do not mark it pending.
        /// </summary>
        private static readonly string[] validatedFields = { "MappingID", "JointBehind", "JointAhead", "Method", "Settings", "Accepted" };
        private void ValidateAllJoints()
        {
            if (-1 == jointIDTallyFieldIndex) { return; }

            Task.Run(() =>
            {
                // IDs that were invalid before this run. Below, a joint that becomes valid again
                // is accepted automatically.
                var priorInvalids = this.Joints.Where(jj => !jj.IsValid).Select(jj => jj[jointIDTallyFieldIndex]).ToArray();
                Joints.ForEach(mm =>
                {
                    // Handlers are detached so the resets and flags set below do not mark
                    // revalidation as pending.
                    mm.PropertyChanged -= JointItem_PropertyChanged;
                    mm.IsValid = true;
                    mm.InvalidReason = string.Empty;
                });

                if (!IsManifestFile)
                {
                    // A blank unique ID is invalid and rejected, except in manifest mode, where
                    // blank IDs are allowed.
                    var allBlanks = this.Joints.Where(jj => string.IsNullOrEmpty(jj.Fields[jointIDTallyFieldIndex])).ToArray();
                    if (allBlanks.Any())
                    {
                        allBlanks.ForEach(jj => { jj.IsValid = false; jj.InvalidReason = "Missing unique ID"; jj.Accepted = false; });
                    }
                }

                // Every joint in a group that shares a lower-cased ID is marked, including the
                // first one. Example: "J1", "j1" and "J2" mark both "J1" and "j1" as duplicates
                // and leave "J2" valid.
                var duplicateJointIDs = this.Joints.Where(jj => !string.IsNullOrEmpty(jj.Fields[jointIDTallyFieldIndex])).GroupBy(jj => jj.Fields[jointIDTallyFieldIndex].ToLowerInvariant()).Where(grp => grp.Count() > 1).Select(grp => grp.Key).ToArray();
                if (duplicateJointIDs.Any())
                {
                    this.Joints.Where(jj => duplicateJointIDs.Contains(jj.Fields[jointIDTallyFieldIndex].ToLowerInvariant())).ToArray().ForEach(jj => { jj.IsValid = false; jj.Accepted = false; jj.InvalidReason = $"Duplicate unique ID: {jj.Fields[jointIDTallyFieldIndex]}"; });
                }

                Joints.Where(jj => jj.IsValid).ForEach(jj =>
                {
                    jj.LastSavedItem = existingJoints?.LastOrDefault(j => !string.IsNullOrEmpty(j.Fields[jointIDTallyFieldIndex]) && j.Fields[jointIDTallyFieldIndex].Equals(jj[jointIDTallyFieldIndex], StringComparison.InvariantCultureIgnoreCase));
                    // A joint with a saved counterpart is rejected when the saved idx timestamp is
                    // later than the incoming one. It stays valid, so the user may still accept it
                    // by hand.
                    if (jj.LastSavedItem != null && GetJointEditTimestamp(this.existingIdxItems, jj[jointIDTallyFieldIndex]) > GetJointEditTimestamp(this.idxItems, jj[jointIDTallyFieldIndex]))
                    {
                        jj.Accepted = false;
                        jj.ChangeDescription = $"The incoming joint is outdated to the corresponding master tally. {jj.ChangeDescription}";
                        jj.IsValid = true;
                    }
                    else
                    {
                        // Joints that became valid again after being invalid are accepted; others
                        // keep their current Accepted value.
                        if (jj.IsValid && priorInvalids.Contains(jj.Fields[jointIDTallyFieldIndex])) { jj.Accepted = true; }
                    }
                });
            }).ContinueWith(t =>
            {
                t.LogErrors(logger, "Problem validating joints");
                // Property changes and reattaching handlers happen on the dispatcher. This
                // continuation runs even when validation failed, after logging the error.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.RaisePropertyChanged("HasDuplicateJoints", "DuplicateJointsWarning", "JointSummary", "HasUnknownJoints");
                    Joints.ForEach(mm => mm.PropertyChanged += JointItem_PropertyChanged);
                });
                logger.Debug("END ValidateAllJoints");
            });
        }

        private void ValidateAllJointMappings()
        {
            // The label is removed in the continuation, so the progress display stays up until the
            // background work ends.
            StartAction("Validating joint mappings...");
            Task.Run(() =>
            {
                var priorInvalids = this.jointMappings.Where(mm => !mm.IsValid).Select(mm => mm.MappingID).ToArray();
                jointMappings.ForEach(mm =>
                {
                    mm.PropertyChanged -= JointMappingItem_PropertyChanged;
                    mm.IsValid = true;
                    mm.InvalidReason = string.Empty;
                    // Every mapping is reset, including cut-out welds, which are excluded from the
                    // checks below and therefore always end valid.
                    mm.HasUnknownJoint = false;
                });

                var candidates = jointMappings.Where(mm => !mm.IsCutoutWeld).ToArray();
                // Known IDs are the saved non-blank IDs together with the incoming tally IDs, all
                // lower-cased. With no ID column the list is null, and the unknown-joint checks
                // find nothing.
                var jointIDs = -1 == jointIDTallyFieldIndex ? null : this.existingJoints.Where(jj => !string.IsNullOrEmpty(jj.Fields[jointIDTallyFieldIndex])).Select(jj => jj.Fields[jointIDTallyFieldIndex].ToLowerInvariant()).Union(this.Joints.Select(jj => jj.Fields[jointIDTallyFieldIndex].ToLowerInvariant())).ToArray();
                var duplicateMappingIDs = candidates.GroupBy(mm => mm.MappingID.ToLowerInvariant()).Where(grp => grp.Count() > 1).Select(grp => grp.Key).ToArray();
                // Missing sides and repeated sides count only for the exact method "Weld".
                // Duplicate MappingIDs and unknown IDs are checked for every method.
                var missingJointBehinds = candidates.Where(mm => string.IsNullOrEmpty(mm.JointBehind) && mm.Method == "Weld").ToArray();
                var missingJointAheads = candidates.Where(mm => string.IsNullOrEmpty(mm.JointAhead) && mm.Method == "Weld").ToArray();
                var unknownJointBehinds = candidates.Where(mm => jointIDs != null && !string.IsNullOrEmpty(mm.JointBehind) && !jointIDs.Contains(mm.JointBehind?.ToLowerInvariant())).ToArray();
                var unknownJointAheads = candidates.Where(mm => jointIDs != null && !string.IsNullOrEmpty(mm.JointAhead) && !jointIDs.Contains(mm.JointAhead?.ToLowerInvariant())).ToArray();
                var duplicateJointBehinds = candidates.Where(mm => !string.IsNullOrEmpty(mm.JointBehind) && "Weld" == mm.Method).GroupBy(mm => mm.JointBehind.ToLowerInvariant()).Where(grp => grp.Count() > 1).ToDictionary(ks => ks.Key, vs => vs.ToArray());
                var duplicateJointAheads = candidates.Where(mm => !string.IsNullOrEmpty(mm.JointAhead) && "Weld" == mm.Method).GroupBy(mm => mm.JointAhead.ToLowerInvariant()).Where(grp => grp.Count() > 1).ToDictionary(ks => ks.Key, vs => vs.ToArray());

                // The order matters. The missing and unknown handlers overwrite InvalidReason, the
                // unknown-ahead handler appends to an unknown-behind reason, and the
                // duplicate-joint handlers skip rows already invalid, so a row's final reason
                // comes from the last handler that touched it.
                HandleDuplicateMappings(candidates, duplicateMappingIDs);
                HandleMissingJointBehinds(missingJointBehinds);
                HandleMissingJointAheads(missingJointAheads);
                HandleUnknownJointBehinds(unknownJointBehinds);
                HandleUnknownJointAheads(unknownJointAheads);
                HandleDuplicateJointBehinds(duplicateJointBehinds, candidates);
                HandleDuplicateJointAheads(duplicateJointAheads, candidates);

                // Mappings that became valid again after being invalid are accepted; others keep
                // their current Accepted value.
                this.jointMappings.Where(mm => priorInvalids.Contains(mm.MappingID) && mm.IsValid).ForEach(mm =>
                {
                    mm.Accepted = true;
                });
            }).ContinueWith(t =>
            {
                t.LogErrors(logger, "Problem validating Joint mappings");
                // Only this validation clears the pending flag, so joint edits stay pending until
                // a mapping validation run finishes.
                this.RevalidatePending = false;

                EndAction("Validating joint mappings...");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged("RevalidatePending", "HasDuplicateJointMappings", "DuplicateJointMappingsWarning", "JointMappingsSummary", "HasUnknownJoints");
                    jointMappings.ForEach(mm => mm.PropertyChanged += JointMappingItem_PropertyChanged);
                });
            });
        }

        private void HandleDuplicateJointAheads(Dictionary<string, JointMappingItem[]> duplicateJointAheads, JointMappingItem[] candidates)
        {
            if (duplicateJointAheads.Any())
            {
                // Only weld mappings still valid are marked. The conflict list names the other
                // mappings sharing the same lower-cased Joint Ahead. Example: M1 and M2 both ahead
                // "J5" give M1 the reason "…See also 'M2'."
                candidates.Where(mm => mm.IsValid && "Weld" == mm.Method && duplicateJointAheads.Keys.Contains(mm.JointAhead.ToLowerInvariant())).ToArray().ForEach(mm => {
                    var conflicts = duplicateJointAheads[mm.JointAhead?.ToLowerInvariant()].Where(dd => !(dd.MappingID.Equals(mm.MappingID, StringComparison.InvariantCultureIgnoreCase))).Select(o => $"'{o.MappingID}'").ToArray();
                    mm.IsValid = false;
                    mm.Accepted = false;
                    mm.InvalidReason = $"Joint Ahead '{mm.JointAhead}' appears in multiple mappings. See also {String.Join(", ", conflicts)}.";
                });
            }
        }

        /// <summary>
        /// Same as for Joint Ahead, using Joint Behind.
        /// </summary>
        private void HandleDuplicateJointBehinds(Dictionary<string, JointMappingItem[]> duplicateJointBehinds, JointMappingItem[] candidates)
        {
            if (duplicateJointBehinds.Any())
            {
                candidates.Where(mm => mm.IsValid && "Weld" == mm.Method && duplicateJointBehinds.Keys.Contains(mm.JointBehind.ToLowerInvariant())).ToArray().ForEach(mm =>
                {
                    var conflicts = duplicateJointBehinds[mm.JointBehind?.ToLowerInvariant()].Where(dd => !(dd.MappingID.Equals(mm.MappingID, StringComparison.InvariantCultureIgnoreCase))).Select(o => $"'{o.MappingID}'").ToArray();
                    mm.IsValid = false;
                    mm.Accepted = false;
                    mm.InvalidReason = $"Joint Behind '{mm.JointBehind}' appears in multiple mappings. See also {String.Join(", ", conflicts)}.";
                });
            }
        }

        private void HandleUnknownJointAheads(JointMappingItem[] unknownJointAheads)
        {
            unknownJointAheads.ForEach(mm =>
            {
                mm.IsValid = false;
                mm.Accepted = false;
                mm.HasUnknownJoint = true;
                // A reason already starting with an unknown-ID message, set by the Joint Behind
                // check, is extended with a comma. Example: "Unknown Joint ID 'X' in Joint
                // Behind,Unknown Joint ID 'Y' in Joint Ahead". Any other reason is replaced.
                if (!string.IsNullOrEmpty(mm.InvalidReason) && mm.InvalidReason.StartsWith("Unknown Joint ID", StringComparison.InvariantCultureIgnoreCase))
                {
                    mm.InvalidReason += ",";
                }
                else
                {
                    mm.InvalidReason = string.Empty;
                }
                mm.InvalidReason += $"Unknown Joint ID '{mm.JointAhead}' in Joint Ahead";
            });
        }

        private void HandleUnknownJointBehinds(JointMappingItem[] unknownJointBehinds)
        {
            // Runs only if at least one of the rows is still valid. When it runs, it overwrites
            // the reason on every row in the list, including rows already marked for another
            // reason.
            if (unknownJointBehinds.Any(mm => mm.IsValid))
            {
                unknownJointBehinds.ForEach(mm =>
                {
                    mm.IsValid = false;
                    mm.Accepted = false;
                    mm.HasUnknownJoint = true;
                    mm.InvalidReason = $"Unknown Joint ID '{mm.JointBehind}' in Joint Behind";
                });
            }
        }

        

        private void HandleMissingJointAheads(JointMappingItem[] missingJointAheads)
        {
            // Same rule as for unknown IDs: nothing changes unless one row is still valid, and
            // then every listed row gets this reason.
            if (missingJointAheads.Any(mm => mm.IsValid))
            {
                missingJointAheads.ForEach(mm => { mm.IsValid = false; mm.Accepted = false; mm.InvalidReason = "Joint Ahead is missing from weld"; });
            }
        }

        private void HandleMissingJointBehinds(JointMappingItem[] missingJointBehinds)
        {
            if (missingJointBehinds.Any(mm => mm.IsValid))
            {
                missingJointBehinds.ForEach(mm => { mm.IsValid = false; mm.Accepted = false; mm.InvalidReason = "Joint Behind is missing from weld"; });
            }
        }

        private void HandleDuplicateMappings(JointMappingItem[] candidates, string[] duplicateMappingIDs)
        {
            if (duplicateMappingIDs.Any())
            {
                // Every mapping in a group whose lower-cased ID repeats is marked, including the
                // first one. Example: "M1" and "m1" are both marked as not unique.
                candidates.Where(mm => duplicateMappingIDs.Contains(mm.MappingID.ToLowerInvariant())).ToArray().ForEach(mm => { mm.IsValid = false; mm.Accepted = false; mm.InvalidReason = $"Mapping ID '{mm.MappingID}' is not unique"; });
            }
        }

        private async Task SaveAcceptedJoints()
        {
            try
            {
                // Nothing is saved unless at least one joint is accepted and valid.
                if (Joints?.Any(jj => jj.Accepted && jj.IsValid) ?? false)
                {
                    List<Joint> saves = new List<Joint>();
                    // The upload starts from the full saved list, so saving replaces the
                    // pipeline's joints with saved joints plus accepted changes, not only the
                    // changes.
                    saves = GetExistingJoints();
                    foreach (JointItem joint in Joints.Where((jj) =>
                    {
                        //If incoming is manifest then any tally ID filter will be skipped
                        return jj.Accepted && jj.IsValid && (this.IsManifestFile || !string.IsNullOrEmpty(jj[jointIDTallyFieldIndex]));
                    }))
                    {
                        AddUpdateJointToUpload(saves, joint);
                    }

                    int ordinal = 0;
                    // Ordinals are renumbered from 0 in list order, so appended joints follow
                    // saved ones. Example: three saved joints and one new joint get 0 to 3.
                    saves.ForEach(sj => { sj.Ordinal = ordinal++; });

                    await this.pipelinesSvcClient.SaveJoints(this.PipelineOverview.Pipeline.ID, saves);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Problem saving Joints", ex);
                // Rethrowing stops MergeTally_DoNext before mappings are saved and files are
                // moved.
                throw ex;
            }
        }

        private void UpdateJointInfo(Joint update, JointItem joint)
        {
            // Fields and update time always come from the incoming joint. Idx data is replaced
            // only when the incoming idx timestamp is later; otherwise the saved IdxData is kept.
            update.TallyFields = joint.Fields;
            update.UpdateUTC = joint.UpdateUTC;

            DateTime newEditTimestamp = GetJointEditTimestamp(this.idxItems, joint[jointIDTallyFieldIndex]);
            DateTime existingEditTimestamp = GetJointEditTimestamp(this.existingIdxItems, joint[jointIDTallyFieldIndex]);
            if (newEditTimestamp > existingEditTimestamp)
            {
                // "0" is sent when the incoming idx data has no entry for the ID.
                update.IdxData = this.idxItems != null && this.idxItems.ContainsKey(joint.Fields[jointIDTallyFieldIndex]) ? this.idxItems[joint.Fields[jointIDTallyFieldIndex]] : "0";
            }
        }

        private void AddUpdateJointToUpload(List<Joint> saves, JointItem joint)
        {
            if (joint.LastSavedItem != null)
            {
                // First throws when no saved joint has the ID. The caller's catch logs that and
                // aborts the save.
                var existingJoint = saves.First(jj => !string.IsNullOrEmpty(jj.TallyFields[jointIDTallyFieldIndex]) && jj.TallyFields[jointIDTallyFieldIndex].Equals(joint[jointIDTallyFieldIndex], StringComparison.InvariantCultureIgnoreCase));
                UpdateJointInfo(existingJoint, joint);                
            }
            else
            {
                // A joint with no counterpart may fill a saved blank-ID joint at the same ordinal.
                // This happens only outside manifest mode; otherwise, or with no such joint, it is
                // appended.
                var existingJoint = saves.SingleOrDefault(bb => bb.Ordinal == joint.Ordinal && string.IsNullOrEmpty(bb.TallyFields[jointIDTallyFieldIndex]));
                if (!IsManifestFile && existingJoint != null)
                {
                    UpdateJointInfo(existingJoint, joint);                   
                }
                else
                {
                    // The appended joint keeps Ordinal 0 until SaveAcceptedJoints renumbers the
                    // list.
                    saves.Add(new Joint { TallyFields = joint.Fields, IdxData = this.idxItems != null && this.idxItems.ContainsKey(joint.Fields[jointIDTallyFieldIndex]) ? this.idxItems[joint.Fields[jointIDTallyFieldIndex]] : "0", UpdateUTC = joint.UpdateUTC });
                }
            }
        }

        private List<Joint> GetExistingJoints()
        {
            List<Joint> saves = new List<Joint>();            
            if (existingJoints != null)
            {
                IEnumerable<JointItem> invalidIDs = existingJoints.Where(jj => string.IsNullOrEmpty(jj[jointIDTallyFieldIndex]));
                // Keeps the last joint per lower-cased ID plus every blank-ID joint, ordered by
                // ordinal. IdxData comes from the saved idx data and is null when the ID has none.
                IEnumerable<JointItem> duplicateJointIDs = existingJoints.Except(invalidIDs).GroupBy(jj => jj[jointIDTallyFieldIndex].ToLowerInvariant()).Select(g => g.Last());
                saves = duplicateJointIDs.Concat(invalidIDs).OrderBy(e => e.Ordinal).Select((j) => new Joint() { Ordinal = j.Ordinal, TallyFields = j.Fields, UpdateUTC = j.UpdateUTC, IdxData = this.existingIdxItems != null && this.existingIdxItems.ContainsKey(j.Fields[jointIDTallyFieldIndex]) ? this.existingIdxItems[j.Fields[jointIDTallyFieldIndex]] : null }).OrderBy(s => s.Ordinal).ToList();
            }
            return saves;
        }

        private async Task SaveAcceptedJointMappings()
        {
            try
            {
                if (jointMappings?.Any(jj => jj.Accepted && jj.IsValid) ?? false)
                {
                    // Saved mappings are copied as field arrays and accepted rows are merged into
                    // that list, so the whole list is sent back.
                    List<JointMapping> saves = existingJointMappings == null ? new List<JointMapping>() : existingJointMappings.Select((item) => new JointMapping() { Ordinal = item.Ordinal, UpdateUTC = item.UpdateUTC, Fields = item.Fields }).ToList();
                    foreach (JointMappingItem mapping in jointMappings.Where(jj => jj.Accepted && jj.IsValid))
                    {
                        if (mapping.LastSavedItem != null)
                        {
                            // The entry to replace is the last saved row whose first field, the
                            // MappingID, matches the counterpart's. Last throws when none matches,
                            // which aborts the save.
                            var existingMapping = saves.Last(mm => mm.Fields[0].Equals(mapping.LastSavedItem.Fields[0], StringComparison.InvariantCultureIgnoreCase));
                            existingMapping.Fields = mapping.Fields;
                            existingMapping.UpdateUTC = mapping.UpdateUTC;
                        }
                        else
                        {
                            saves.Add(new JointMapping() { Fields = mapping.Fields, UpdateUTC = mapping.UpdateUTC });
                        }
                    }

                    int ordinal = 0;
                    // Renumbered from 0 in list order, so new mappings follow the saved ones.
                    saves.ForEach(sm => { sm.Ordinal = ordinal++; });

                    await this.pipelinesSvcClient.SaveJointMappings(this.PipelineOverview.Pipeline.ID, saves);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Problem saving joint mappings", ex);
                throw ex;
            }
        }

        private IDictionary<string, string> ReadIdxData(Stream idxFileStream)
        {
            IDictionary<string, string> idxlist = new Dictionary<string, string>();

            using (StreamReader sr = new StreamReader(idxFileStream))
            {
                // Skip dgn file
                sr.ReadLine();
                // The first line is skipped. Each later line is keyed by the text before its first
                // comma and stores the rest. Example: "J1,rest" gives key "J1" and value "rest".
                // Lines without a comma or with an empty key are ignored.
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    try
                    {
                        //f,133D,4CC,132,4F9,f,b,752,2a,84,847f,2f9,847f,4CC,2a,14e,8b,b,d,13e,7ee9,d86f,b7f3,af1d,b7f3,47dd,8b,1,70843281472b552aba2308ac687d4103                    
                        int delimIndex = line.IndexOf(',');
                        string jointID = delimIndex > -1 ? line.Substring(0, delimIndex) : string.Empty;
                        // The first line for an ID wins; later lines with the same ID are ignored.
                        if (!string.IsNullOrEmpty(jointID) && !idxlist.ContainsKey(jointID))
                        {
                            idxlist.Add(jointID, line.Substring(delimIndex + 1));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A line that fails is logged and skipped, and reading continues.
                        logger.Error($"Problem encountered parsing row='{line}' from tally idx file", ex);
                    }
                }

                // Read rest of the file, if any
                do
                {
                    // do nothing, just purge buffer
                } while (!sr.EndOfStream);
            }

            return idxlist;
        }

        private async Task MoveMergesetToProcessedFolder()
        {
            using (Storage store = new Storage(applicationState.CurrentProjectPath))
            {
                //Move joint tally file
                LocalFile inboxFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem.JointTallyFile?.Id);
                // The four files of the merge item are moved in turn. A file that cannot be found
                // is skipped by MoveInboxFile, and a failed move is logged without stopping the
                // others.
                await MoveInboxFile(this.processedFolderId, store, inboxFile);

                //Move joint mapping file
                inboxFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem.JointMappingTallyFile?.Id);
                await MoveInboxFile(this.processedFolderId, store, inboxFile);

                //Move mergeset file
                inboxFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem.DefnTallyFile?.Id);
                await MoveInboxFile(this.processedFolderId, store, inboxFile);

                //Move system file
                inboxFile = store.Files.SingleOrDefault(ff => ff.Id == SelectedMergeItem.SystemTallyFile?.Id);
                await MoveInboxFile(this.processedFolderId, store, inboxFile);
            }
            // Recorded for publishing, so ExitMergeBlocked can offer to publish it and DoNext
            // clears the list after updating primary files.
            this.PipelineOverview.PublishPendingMergeItems.Add(this.SelectedMergeItem);
        }

        private async Task MoveInboxFile(long processedFolderId, Storage store, LocalFile inboxFile)
        {
            if (inboxFile == null) { return; }

            try
            {
                // A file of the same name in the processed folder decides the path. Without one,
                // the inbox file is simply moved and pushed.
                LocalFile targetFile = store.Files.SingleOrDefault(ff => ff.Name == inboxFile.Name && !(ff.IsFolder) && ff.ParentFolder?.Id == processedFolderId);
                if (targetFile == null)
                {
                    inboxFile.MoveTo(processedFolderId);

                    await this.fileSync.PushAsync(this.Host, inboxFile.Id, this.ActionProgress);
                }
                else
                {
                    // With an existing target, both contents are made local, the target takes the
                    // inbox content, and the inbox file is deleted unless it is still new. Both
                    // changes are then pushed and the inbox file's local content is cleared.
                    if (targetFile.IsDeleted) { targetFile.Undelete(); }
                    if (!System.IO.File.Exists(inboxFile.GetContentPath()))
                    {
                        await this.fileSync.PullContentAsync(this.Host, inboxFile.Id, this.ActionProgress);
                    }
                    if (!System.IO.File.Exists(targetFile.GetContentPath()))
                    {
                        await this.fileSync.PullContentAsync(this.Host, targetFile.Id, this.ActionProgress);
                    }

                    await targetFile.UpdateFileAsync(inboxFile.GetContentPath());
                    if (inboxFile.GetStatus() != LocalFileStatus.IsNew)
                    {
                        inboxFile.Delete();
                    }

                    await this.fileSync.PushAsync(this.Host, targetFile.Id, this.ActionProgress);
                    await this.fileSync.PushAsync(this.Host, inboxFile.Id, this.ActionProgress);

                    inboxFile.TryRemoveAllContent();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the merge continues with the other files.
                logger.Error($"Problem moving file {inboxFile.Name} from inbox to processed folder", ex);
            }
        }

        private async Task MergeTally_DoNext()
        {
            try
            {
                //Save all accepted joints and mappings, then move the processed merge items
                StartAction("Saving changes...");
                // Saving happens before the files are moved. If a save throws, the files stay in
                // the inbox and the merge item is offered again.
                await SaveAcceptedJoints();
                await SaveAcceptedJointMappings();
                await MoveMergesetToProcessedFolder();

                // Rebuilds the merge item list from the inbox, which no longer holds the files
                // just moved.
                ReloadInboxMergeItems();
                EndAction("Saving changes...");


                // MergeItems holds only new items, so this tests for an empty inbox. A null list
                // makes the comparison false, which takes the reload branch.
                if (0 == this.MergeItems?.Count(mm => "New".Equals(mm.Status, StringComparison.InvariantCultureIgnoreCase)))
                {
                    StartAction("Updating primary tally files...");
                    // With nothing left to merge, primary tally files are updated, the pending
                    // list is cleared and the view returns to the pipeline dashboard.
                    await Host.Invoke<Pipelines_UpdateMaster, bool>(m => m.Invoke(this.PipelineOverview.Pipeline));
                    this.PipelineOverview.PublishPendingMergeItems?.Clear();
                    EndAction("Updating primary tally files...");

                    Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.PipelineDashboard, this.PipelineOverview.Pipeline));
                }
                else
                {
                    // Not awaited: joints and mappings reload in the background, and the first
                    // remaining item is selected, which loads its files.
                    InitForPipeline();
                }
            }
            catch (Exception ex)
            {
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(applicationState.CurrentProjectPath, true));
                }
                logger.Error("Problem in merging tally and move to next record", ex);
            }
        }

        private void ReloadInboxMergeItems()
        {
            using (Storage store = new Storage(applicationState.CurrentProjectPath))
            {
                // Gather merge candidates from the inbox
                IEnumerable<KeyValuePair<string, List<LocalFile>>> mergeFileGroups = store.Files.Where(p => p.Type == "File" && !p.IsDeleted && p.ParentFolder.Id == this.inboxFolderId && Config.MergeFileExtensions.Contains(System.IO.Path.GetExtension(p.Name).ToLowerInvariant()))
                                                                    .GroupBy(q => System.IO.Path.GetFileNameWithoutExtension(q.Name)).ToDictionary(g => g.Key, g => g.ToList()).Where(m => m.Key.StartsWith(this.PipelineOverview.Pipeline.Name, StringComparison.InvariantCultureIgnoreCase));
                this.PipelineOverview.MergeItems = new List<MergeItem>();
                if (mergeFileGroups.Any())
                {
                    foreach (var mergeGroup in mergeFileGroups)
                    {
                        // Replace is case-sensitive and removes every occurrence of the pipeline
                        // name followed by an underscore. Example: "P1_A" becomes the title "A".
                        var trimmedName = mergeGroup.Key.Replace(this.PipelineOverview.Pipeline.Name + "_", string.Empty);
                        // The date shown is the latest modified date among the group's files.
                        // Every rebuilt item starts with Status "New".
                        this.PipelineOverview.MergeItems.Add(new MergeItem { Title = trimmedName, LastModified = mergeGroup.Value.Max((ff) => ff.Modified.Date).ToShortDateString(), Files = mergeGroup.Value.ToArray(), Status = "New" });
                    }
                }
            }

            // The count of new items has changed, so the button text is refreshed.
            RaisePropertyChanged("NextButtonText");
        }

        [PublishedMethod(InvokeIn.UI)]
        public bool ExitMergeBlocked()
        {
            // Returns true to keep the user on this screen. The method is published so the host
            // can ask before leaving, and it runs on the UI thread.
            if (!IsVisible) { return false; }

            if (this.PipelineOverview.PublishPendingMergeItems?.Any() ?? false)
            {
                bool hasManyExistingCols = (this.PipelineOverview.PublishPendingMergeItems.Count > 1);
                // The total adds pending items to the overview's full item list. Example: two
                // pending and one left gives "2 tally sets of 3 have been merged but not
                // published".
                string confirmation = Host.UI.ShowMessageDialog($"{this.PipelineOverview.PublishPendingMergeItems.Count} tally set{(hasManyExistingCols ? "s" : string.Empty)} of {this.PipelineOverview.PublishPendingMergeItems.Count + this.PipelineOverview.MergeItems.Count} {(hasManyExistingCols ? "have" : "has")} been merged but not published. Would you like to publish new primary files now?", null, "Geometry.Alert", new[] { "Yes", "No", "Cancel" }, "Yes", "Cancel");
                if ("Cancel" == confirmation)
                {
                    return true;
                }

                if ("Yes" == confirmation)
                {
                    // Publishing runs in the background and the exit is still blocked. The pending
                    // list is cleared only after the update finishes.
                    Task.Run(async () =>
                    {
                        StartAction("Updating primary tally files...");
                        await Host.Invoke<Pipelines_UpdateMaster, bool>(m => m.Invoke(this.PipelineOverview.Pipeline));
                        EndAction("Updating primary tally files...");

                        this.PipelineOverview.PublishPendingMergeItems.Clear();
                    });
                    return true;
                }

                // After "No", leaving is allowed unless revalidation is pending.
                if (!this.RevalidatePending) { return false; }

                //otherwise, 
                confirmation = Host.UI.ShowMessageDialog("Discard changes?", null, "Geometry.Alert", new[] { "Yes", "No" }, "No", "No");
                if ("Yes".Equals(confirmation, StringComparison.InvariantCultureIgnoreCase)) { RevalidatePending = false; }

                // "Yes" clears the pending flag and allows leaving; "No" blocks. With no pending
                // publish items, leaving is never blocked, whatever RevalidatePending holds.
                return "No".Equals(confirmation, StringComparison.InvariantCultureIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// Delegate shapes used as type arguments to Host.Invoke for the view change, project
        /// deletion and primary tally update calls above; the calls supply the arguments.
        /// </summary>
        private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);
        private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);
        private delegate Task<bool> Pipelines_UpdateMaster(FenraLor.Pipelines.API.Pipeline pipeline);
    }
        #endregion //Merge Tally View
}
