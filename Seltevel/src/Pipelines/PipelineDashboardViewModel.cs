using Fusion;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.OtherAPIs;
using Seltevel.Properties;
using Seltevel.Utils;
using FenraLor.Pipelines.API;
using Seltevel.Common.Analytics;
using Constants = Seltevel.ProjectsFeature.Constants;
using Environment = System.Environment;

namespace Seltevel.Pipelines
{
    /// <summary>
    /// Holds dashboard state for the one Pipeline assigned to Pipeline. The loaders read
    /// Pipeline.ID and Pipeline.Name without a null check, so it must be set before loading starts,
    /// and the two DataGrid properties must be assigned by the view before the first load because
    /// columns are added to them directly.
    /// </summary>
    public class PipelineDashboardViewModel
        : ProjectBaseViewModel, IDisposable
    {
        /// <summary>
        /// Service client used for every joint, mapping, settings and file download call, always
        /// keyed by Pipeline.ID.
        /// </summary>
        private readonly IPipelinesServiceClient pipelinesSvcClient;
        /// <summary>
        /// Project storage folder ids for Pipelines/Tally Reports and Pipelines/Tally Report Xsl,
        /// filled by SetReportFolderIds; each is -1 when its folder is not found.
        /// </summary>
        private long reportsFolderId;
        private long xsltFolderId;

        /// <summary>
        /// One-permit semaphore that lets only one PublishCommand save and regenerate at a time; it
        /// is released either when saving fails or in the regeneration continuation, and it is
        /// disposed in Dispose.
        /// </summary>
        private SemaphoreSlim commandMutex = new SemaphoreSlim(1);

        /// <summary>
        /// JointMappingItem property names whose change sets RevalidatePending; edits to any other
        /// mapping property only refresh HasEdits.
        /// </summary>
        private static readonly string[] validatedFields = new string[] { "MappingID", "JointBehind", "JointAhead", "Method", "Settings" };

        //
        //  BINDING PROPERTIES
        //
        public string JointsStatus { get; set; } = "Loading joint information...";

        private BitmapImage projectImage;
        /// <summary>
        /// Set when a deletion toggle, or an edit to a joint ID or to a validated mapping field,
        /// makes the shown validation results stale; Revalidate clears it.
        /// </summary>
        private bool revalidatePending;
        private string jointsSearchTerm;
        private string jointMappingsSearchTerm;
        private bool isJointMappingChecked;
        /// <summary>
        /// Set from the invalid-only toggle and read by JointMappingFilter.
        /// </summary>
        private bool showOnlyInvalidMappings;
        /// <summary>
        /// Last folder chosen in DownloadCommand, used as the picker's starting folder the next
        /// time.
        /// </summary>
        private string initialFolder;
        /// <summary>
        /// Position of the tally's unique ID column within tallyHeaders. It stays -1 when no ID
        /// column is configured, and IndexOf gives -1 when the configured header is absent; -1
        /// turns off joint validation and makes Position lookups use an empty ID.
        /// </summary>
        private int jointIDTallyFieldIndex = -1;

        /// <summary>
        /// Initialise a new instance of the <see cref="PipelineDashboardViewModel"/> class.
        /// </summary>
        /// <param name="applicationState"></param>
        /// <param name="attributesClient"></param>
        /// <param name="jobConverterClient"></param>
        /// <param name="remoteJobConverterClient"></param>
        /// <param name="fileSync"></param>
        /// <param name="logger"></param>
        /// <param name="todoSync"></param>
        /// <param name="coordinatesApiClient"></param>
        public PipelineDashboardViewModel(IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILocalJobConverterClient jobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            IFileSynchronizer fileSync,
            ILogger logger,
            ITodoSync todoSync,
            ICoordinatesApiClient coordinatesApiClient,
            IPipelinesServiceClient pipelinesSvcClient)
            : base(applicationState, attributesClient, logger, todoSync, fileSync, jobConverterClient, remoteJobConverterClient, coordinatesApiClient)
        {
            this.pipelinesSvcClient = pipelinesSvcClient;
        }

        public Pipeline Pipeline { get; set; }

        /// <summary>
        /// Supplied by the view; LoadJoints(true) adds its columns here and looks up the
        /// txtCellStyle and delStyle resources from it.
        /// </summary>
        public DataGrid JointsDataGrid { get; internal set; }
        public DataGrid JointMappingDataGrid { get; internal set; }

        public BitmapImage ProjectImage
        {
            get => projectImage; 
            set => SetValue(ref projectImage, value); 
        }

        public Progress ActionProgress { get; set; }

        /// <summary>
        /// True when any loaded joint or mapping row reports edits; false while either list is
        /// still null and nothing in the other is edited.
        /// </summary>
        public bool HasEdits => joints?.Any(jj => jj.HasEdits) == true || jointMappings?.Any(mm => mm.HasEdits) == true;
        public bool RevalidatePending { get => revalidatePending; set => SetValue(ref revalidatePending, value); }
        /// <summary>
        /// Read after ValidateAllJointMappings to decide whether the invalid-only filter starts
        /// switched on.
        /// </summary>
        public bool HasInvalidJointMappings => jointMappings?.Any(mm => !mm.IsValid) == true;

        public int JointsCount => joints?.Count ?? 0;
        public ICollectionView JointsView { get; set; }

        /// <summary>
        /// Counts only the rows that pass the current filter by enumerating the view, so it changes
        /// with the search term or invalid-only toggle and has to be re-raised after each Refresh.
        /// </summary>
        public int JointMappingsCount => JointMappingsView?.Cast<object>().Count() ?? 0;
        public ICollectionView JointMappingsView { get; set; }

        /// <summary>
        /// Returns a new collection on every read; the strings match the Method values the
        /// validators compare against, such as "Weld" and "LooseEnd".
        /// </summary>
        public ObservableCollection<string> MappingMethods => 
            new ObservableCollection<string>(new string[] { "LooseEnd", "Weld", "Bend", "Weld (cut-out)" });

        public string JointsSearchTerm
        {
            get => jointsSearchTerm;
            set
            {
                // SetValue reports whether the value changed, so the filter is re-run only on a
                // real change; JointsView is assigned by LoadJoints and must exist by then.
                if (SetValue(ref jointsSearchTerm, value))
                {
                    JointsView.Refresh();
                }
            }
        }

        public string JointMappingsSearchTerm
        {
            get => jointMappingsSearchTerm;
            set
            {
                if (SetValue(ref jointMappingsSearchTerm, value))
                {
                    JointMappingsView.Refresh();
                }
            }
        }

        public IList<Report> Reports { get; set; }

        /// <summary>
        /// Set by the view; ExitDashboardBlocked never blocks leaving while this is false.
        /// </summary>
        public bool IsVisible { get; internal set; }
        public bool IsJointMappingChecked { get => isJointMappingChecked; set => SetValue(ref isJointMappingChecked, value); }

        #region Joints

        //
        //  Joints local data
        //
        private IList<JointItem> joints;
        /// <summary>
        /// Last joint list fetched from the service; SaveJointEdits starts from a copy of it and
        /// compares each row's UpdateUTC against the matching entry.
        /// </summary>
        private Joint[] currentJoints;

        /// <summary>
        /// Tally column headers without the hold column; their count fixes the binding index of the
        /// extra Position column.
        /// </summary>
        private string[] tallyHeaders;

        /// <summary>
        /// Filled through the out parameter of SetExistingIdxData during LoadJoints and used to
        /// look up each joint's Position by its ID.
        /// </summary>
        private IDictionary<string, string> existingIdxItems;

        //
        // COMMAND HANDLERS
        //

        [CommandHandler]
        public void ToggleDeleteJoint(object parameter)
        {
            if (parameter is JointItem selectedJoint)
            {
                // Flipping instead of removing keeps the row on screen so the user can undo it;
                // while flagged, the row is left out of validation and dropped from the list sent
                // on save.
                selectedJoint.IsDeleted = !selectedJoint.IsDeleted;
                RevalidatePending = true;
            }
        }

        [CommandHandler]
        public void Revalidate(object parameter)
        {
            // Joint validation starts its own background task and returns at once, and mapping
            // validation is queued on another, so both run concurrently and RevalidatePending is
            // cleared before either finishes.
            ValidateAllJoints();
            Task.Run(async () => await ValidateAllJointMappings());
            RevalidatePending = false;
        }

        //
        //  METHODS
        //

        private async Task LoadJoints(bool initColumns = false)
        {
            try
            {
                // Dispatcher.Invoke with an async lambda returns the lambda's Task, so awaiting it
                // waits for the whole load; the grid columns and collection view are created on
                // the thread that owns them, while the service calls inside still await.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    var joints = await pipelinesSvcClient.ListJoints(Pipeline.ID);
                    this.currentJoints = joints?.ToArray();

                    var tallying = await pipelinesSvcClient.GetTallyingOptions(Pipeline.ID);

                    string uniqueID = null;
                    // When tallying is null or has no ID column, jointIDTallyFieldIndex keeps
                    // whatever value it had from a previous load.
                    if (tallying != null)
                    {
                        uniqueID = tallying.UniqueIdColumn;
                        tallyHeaders = tallying.ColumnHeadersWithoutHold;
                        if (!string.IsNullOrEmpty(uniqueID))
                        {
                            jointIDTallyFieldIndex = tallyHeaders.ToList().IndexOf(uniqueID);
                        }
                    }

                    // Cleared before rebuilding so the old view is not used with the replaced
                    // list; the finally block re-raises JointsView once the new one is set.
                    JointsView = null;

                    //  Join service list with new list
                    this.joints?.ForEach(jj => jj.PropertyChanged -= JointItem_PropertyChanged);

                    // The handlers were just removed from the old rows, so replaced rows no longer
                    // feed HasEdits or RevalidatePending.
                    this.joints = new List<JointItem>();
                    if (initColumns)
                    {
                        // Columns are added only on the first load. Bindings go through the
                        // JointItem indexer, so header k binds to [k], and with three headers the
                        // read-only Position column binds to [3]; FindResource throws if either
                        // style resource is missing.
                        int fieldIndex = 0;
                        tallyHeaders.ForEach(h =>
                        {
                            JointsDataGrid.Columns.Add(new DataGridTextColumn
                            {
                                Header = h,
                                Binding = new Binding($"[{fieldIndex++}]") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
                                CellStyle = JointsDataGrid.FindResource("txtCellStyle") as Style,
                                ElementStyle = JointsDataGrid.FindResource("delStyle") as Style
                            });
                        });

                        JointsDataGrid.Columns.Add(new DataGridTextColumn
                        {
                            Header = "Position",
                            Binding = new Binding($"[{fieldIndex}]"),
                            IsReadOnly = true,
                            CellStyle = JointsDataGrid.FindResource("txtCellStyle") as Style,
                            ElementStyle = JointsDataGrid.FindResource("delStyle") as Style
                        });
                    }

                    //  Check and handle existing IDX items
                    SetExistingIdxData(currentJoints, jointIDTallyFieldIndex, out existingIdxItems);

                    //  Get service data into the form to the local list...
                    currentJoints?.ForEach(jj =>
                    {
                        // Each server joint becomes a row that starts valid, accepted and not
                        // deleted; IsChecked comes from the first token of its IdxData, and
                        // Position is looked up by the value in the ID column, or by an empty
                        // string when no ID column is known.
                        var item = new JointItem(tallyHeaders) 
                        {
                            IsDeleted = false,
                            IsValid = true,
                            Accepted = true,
                            Ordinal = jj.Ordinal,
                            Fields = jj.TallyFields, 
                            UpdateUTC = jj.UpdateUTC.Value,
                            IsChecked = ValidateStatusFlag(jj.IdxData),
                            Position = GetPositionFromIdx(existingIdxItems, jointIDTallyFieldIndex >= 0 ? jj.TallyFields[jointIDTallyFieldIndex] : string.Empty)
                        };
                        this.joints.Add(item);
                    });

                    //  Watch for user edits
                    this.joints.ForEach(jj => jj.PropertyChanged += JointItem_PropertyChanged);

                    // GetDefaultView returns the shared default view for this list instance, and
                    // the filter applies JointFilter to every row.
                    JointsView = CollectionViewSource.GetDefaultView(this.joints);
                    JointsView.Filter = JointFilter;
                });
            }
            catch (Exception x)
            {
                // Logs and rethrows so the caller's catch sees the failure; the finally still
                // raises JointsView, JointsCount and HasEdits.
                ApplicationLog.Error("Problem listing Joints", x);
                throw x;
            }
            finally
            {
                RaisePropertyChanged(nameof(JointsView), nameof(JointsCount));
                RaisePropertyChanged("HasEdits");
            }
        }

        /// <summary>
        /// Treats an odd leading status number as checked: IdxData "3 ..." gives 3 and true, "4"
        /// gives false, and null or empty gives false. A first token that is not a number makes
        /// Convert.ToInt32 throw.
        /// </summary>
        private bool ValidateStatusFlag(string idxData)
        {
            if (string.IsNullOrEmpty(idxData))
            {
                return false;
            }

            int status = Convert.ToInt32(idxData.Split(' ').FirstOrDefault());
            return (status % 2 != 0);
        }

        private bool JointFilter(object item)
        {
            // The search term is lowercased and looked for as a plain substring of the row's
            // ToString text; an empty term keeps every row.
            return string.IsNullOrEmpty(JointsSearchTerm) || ((item as JointItem).ToString().Contains(JointsSearchTerm.ToLowerInvariant()));
        }

        private void JointItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is JointItem)
            {
                // The comparison matches a property name equal to the ID column index as text,
                // e.g. "2" when the ID is the third field, so only an ID edit asks for
                // revalidation; every edit refreshes HasEdits.
                if (e.PropertyName == $"{jointIDTallyFieldIndex}")
                {
                    RevalidatePending = true;
                }
                RaisePropertyChanged(nameof(HasEdits));
            }
        }

        private void ValidateAllJoints()
        {
            // Without an ID column there is nothing to compare, so the validity flags are left as
            // they were.
            if (-1 == this.jointIDTallyFieldIndex)
            {
                // No ID has been defined in the tally settings yet.
                return;
            }

            // Runs on the thread pool and is not awaited by callers; the results show once the
            // continuation re-raises JointsView on the UI thread.
            Task.Run(() =>
            {
                //  Reset validation
                this.joints.ForEach(mm => 
                { 
                    //  Stop monitoring reset
                    mm.PropertyChanged -= JointItem_PropertyChanged;
                    // Handlers were detached first, so these resets and the flags set below do not
                    // set RevalidatePending.
                    mm.IsValid = true;
                    mm.InvalidReason = string.Empty;
                });

                //  Check each mapping for missing joints...
                var candidates = joints.Where(jj => this.jointIDTallyFieldIndex < jj.Fields.Length && !string.IsNullOrEmpty(jj.Fields[this.jointIDTallyFieldIndex]) && !jj.IsDeleted).ToArray();

                //  Duplicate IDs
                var duplicateJointIDs = candidates.GroupBy(mm => mm.Fields[this.jointIDTallyFieldIndex]?.ToLowerInvariant())
                    .Where(grp => grp.Count() > 1).Select(grp => grp.Key).ToArray();
                // IDs are grouped after lowercasing: IDs "A1", "a1" and "B2" give one group "a1"
                // of two, so both A1 rows become invalid while B2 stays valid. Rows whose ID is
                // empty or past their field count, and deleted rows, take no part.
                if (duplicateJointIDs.Any())
                {
                    candidates.Where(jj => duplicateJointIDs.Contains(jj.Fields[this.jointIDTallyFieldIndex]?.ToLowerInvariant()))
                        .ForEach(jj =>
                        {
                            jj.IsValid = false;
                            jj.InvalidReason = $"Joint ID '{jj.Fields[this.jointIDTallyFieldIndex]}' is not unique";
                        });
                }
            })
            .ContinueWith(t =>
            {
                // Logs a fault if validation threw, then on the UI thread refreshes the view and
                // reattaches the edit handlers removed at the start.
                t.LogErrors(ApplicationLog, "Problem validating joints");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged("JointsView");

                    //  Resume monitoring (DANGER, THIS WILL CALL REVALIDATION...!!!) IF VALIDATION HANDLERS UPDATE ANY OF MONITORED PROPERTIES

                    joints.ForEach(mm => mm.PropertyChanged += JointItem_PropertyChanged);
                });
                ApplicationLog.Debug("END ValidateAllJoints");
            });
        }

        #endregion

        #region Joint Mapping

        //
        //  Joint mappings local data
        //
        private IList<JointMappingItem> jointMappings;
        /// <summary>
        /// Server snapshot of the mappings; SaveJointMappingEdits copies it and compares UpdateUTC
        /// per ordinal.
        /// </summary>
        private JointMapping[] currentJointMappings;
        /// <summary>
        /// Map file column headers from the service, passed to each JointMappingItem; when null, a
        /// default MappingOptions supplies its StandardColumnHeaders instead.
        /// </summary>
        private string[] standardMapFileHeaders;
        /// <summary>
        /// Custom weld and bend field names; they define both the extra grid columns and the
        /// constructor arguments of each mapping row.
        /// </summary>
        private MappingOptions mappingOptions;

        private async Task LoadJointMappings(bool initColumns = false)
        {
            JointsStatus = "Loading joint information...";

            try
            {
                // The three service reads run one after another before any UI work, and only the
                // list building moves onto the dispatcher.
                var joints = await pipelinesSvcClient.ListJointMappings(Pipeline.ID);
                this.currentJointMappings = joints?.ToArray();

                this.standardMapFileHeaders = await pipelinesSvcClient.GetMapFileHeaders(Pipeline.ID);
                this.mappingOptions = await pipelinesSvcClient.GetMappingOptions(Pipeline.ID);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Custom columns are added once, weld columns before bend columns, so their
                    // order in the grid follows that.
                    if (initColumns)
                    {
                        AddCustomWeldFieldsHeader();
                        AddCustomBendFieldsHeader();
                    }

                    JointMappingsView = null;

                    //  Join service list with new list
                    jointMappings?.ForEach(mm => mm.PropertyChanged -= JointMappingItem_PropertyChanged);

                    jointMappings = new List<JointMappingItem>();
                    this.currentJointMappings?.ForEach(m => 
                    {
                        // Fields are positional: 0 mapping ID, 1 joint behind, 2 joint ahead, 3
                        // note, 4 method, 5 settings, 6 time stamp, 7 position, and anything from
                        // 8 on is custom data. GetAtIndex turns missing entries into empty
                        // strings. The tail counts as weld or bend data when the method text
                        // contains "weld" or "bend" in any case, so "Weld (cut-out)" also gets its
                        // tail as weld fields.
                        var weldType = GetAtIndex(m.Fields, 4);
                        var isWeld = !string.IsNullOrEmpty(weldType) && weldType.ToLowerInvariant().Contains("weld");
                        var isBend = !string.IsNullOrEmpty(weldType) && weldType.ToLowerInvariant().Contains("bend");

                        JointMappingItem item = new JointMappingItem(
                            standardMapFileHeaders ?? new MappingOptions().StandardColumnHeaders, mappingOptions.CustomWeldFields, mappingOptions.CustomBendFields)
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
                        // UpdateUTC is set after construction, and HasEdits is cleared last so a
                        // freshly loaded row always starts unedited.
                        item.UpdateUTC = m.UpdateUTC.Value;
                        item.HasEdits = false;
                        jointMappings.Add(item);
                    });

                    //  Watch for user edits
                    jointMappings.ForEach(mm => mm.PropertyChanged += JointMappingItem_PropertyChanged);

                    JointMappingsView = CollectionViewSource.GetDefaultView(jointMappings);
                    JointMappingsView.Filter = JointMappingFilter;
                });
            }
            catch (Exception x)
            {
                ApplicationLog.Error($"Problem loading joint mappings for pipeline {Pipeline?.ID}", x); 
                // Clears the loading text before rethrowing so the caller's catch can log or
                // report the failure.
                JointsStatus = string.Empty;
                throw x;
            }
            finally
            {
                RaisePropertyChanged(nameof(JointMappingsCount), nameof(JointMappingsView));
                RaisePropertyChanged("HasEdits");
            }
        }

        private bool JointMappingFilter(object item)
        {
            // A row passes only if both hold: the invalid-only toggle is off or the row is
            // invalid, and the search term is empty or, lowercased, is a substring of the row's
            // ToString text.
            return (!showOnlyInvalidMappings || !(item as JointMappingItem).IsValid) && (string.IsNullOrEmpty(JointMappingsSearchTerm) || ((item as JointMappingItem).ToString().Contains(JointMappingsSearchTerm.ToLowerInvariant())));
        }

        /// <summary>
        /// Adds one read-only column per custom bend field name, bound by position into the row's
        /// CustomBendFields, e.g. the second name binds CustomBendFields[1]; TryFindResource leaves
        /// a style null instead of throwing when the resource is absent.
        /// </summary>
        private void AddCustomBendFieldsHeader()
        {
            if (mappingOptions.CustomBendFields?.Any() == true)
            {
                for (int ff = 0; ff < this.mappingOptions.CustomBendFields.Length; ff++)
                {
                    this.JointMappingDataGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = this.mappingOptions.CustomBendFields[ff],
                        Binding = new Binding($"CustomBendFields[{ff}]") { Mode = BindingMode.OneWay },
                        CellStyle = this.JointMappingDataGrid.TryFindResource("txtCellStyle") as Style,
                        ElementStyle = this.JointMappingDataGrid.TryFindResource("delStyle") as Style
                    });
                }
            }
        }

        /// <summary>
        /// Same as the bend variant but for CustomWeldFields; rows that are not welds hold null
        /// there, so their cells in these columns stay empty.
        /// </summary>
        private void AddCustomWeldFieldsHeader()
        {
            if (mappingOptions.CustomWeldFields?.Any() == true)
            {
                for (int ff = 0; ff < this.mappingOptions.CustomWeldFields.Length; ff++)
                {
                    this.JointMappingDataGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = this.mappingOptions.CustomWeldFields[ff],
                        Binding = new Binding($"CustomWeldFields[{ff}]") { Mode = BindingMode.OneWay },
                        CellStyle = this.JointMappingDataGrid.TryFindResource("txtCellStyle") as Style,
                        ElementStyle = this.JointMappingDataGrid.TryFindResource("delStyle") as Style
                    });
                }
            }
        }

        /// <summary>
        /// Returns an empty string for a null or empty array or an index past the end, so short
        /// server rows do not throw here.
        /// </summary>
        private string GetAtIndex(string[] fields, int index) => 
            fields != null && fields.Any() && index < fields.Length ? fields[index] : string.Empty;
        
        [CommandHandler]
        public void ToggleDeleteJointMapping(object parameter)
        {
            if (parameter is JointMappingItem selectedMapping)
            {
                // Same flip as ToggleDeleteJoint; a flagged mapping is left out of validation and
                // removed from the list sent on save.
                selectedMapping.IsDeleted = !selectedMapping.IsDeleted;
                RevalidatePending = true;
            }
        }

        [CommandHandler]
        public void ToggleShowOnlyInvalidMappings(object parameter)
        {
            // The parameter must be a bool, or the cast throws. Refresh re-runs
            // JointMappingFilter, and the count is re-raised because it is computed from the
            // filtered view.
            this.showOnlyInvalidMappings = (bool)parameter;
            this.JointMappingsView.Refresh();
            RaisePropertyChanged(nameof(this.JointMappingsCount));
        }

        private void JointMappingItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is JointMappingItem)
            {
                // Note, time stamp and other edits only update HasEdits; changes to the names in
                // validatedFields also mark revalidation as needed.
                if (validatedFields.Contains(e.PropertyName))
                {
                    RevalidatePending = true;
                }

                RaisePropertyChanged(nameof(HasEdits));
            }
        }

        private async Task ValidateAllJointMappings()
        {
            // Progress is shown before the background work and cleared in the continuation
            // whatever the outcome.
            ChangeProgress("Validating joint mappings...");

            await Task.Run(() =>
            {
                //  Reset validation ready for another run...
                jointMappings.ForEach(mm => 
                { 
                    //  Stop monitoring reset
                    mm.PropertyChanged -= JointMappingItem_PropertyChanged;
                    // Every row, deleted and cut-out ones included, starts valid with no reason,
                    // so an earlier failure does not linger after the user fixes it.
                    mm.IsValid = true;
                    mm.InvalidReason = string.Empty;
                });


                //  Check each mapping for missing joints...
                var candidates = jointMappings.Where(mm => !mm.IsCutoutWeld && !mm.IsDeleted).ToArray();

                // Known joint IDs come from every joint row, deleted rows included, lowercased so
                // mapping references match regardless of case.
                string[] jointIDs = this.joints.Select(jj => jj.Fields[this.jointIDTallyFieldIndex]?.ToLowerInvariant()).ToArray();

                //  Duplicate mapping IDs
                var duplicateMappingIDs = candidates.GroupBy(mm => mm.MappingID.ToLowerInvariant())
                    .Where(grp => grp.Count() > 1).Select(grp => grp.Key).ToArray();

                // Missing ends count only for Method exactly "Weld"; unknown ends apply to any
                // method whose reference is non-empty but not among the joint IDs.
                var missingJointBehinds = candidates.Where(mm => string.IsNullOrEmpty(mm.JointBehind) && mm.Method == "Weld").ToArray();
                var missingJointAheads = candidates.Where(mm => string.IsNullOrEmpty(mm.JointAhead) && mm.Method == "Weld").ToArray();
                var unknownJointBehinds = candidates.Where(mm => !string.IsNullOrEmpty(mm.JointBehind) && !jointIDs.Contains(mm.JointBehind?.ToLowerInvariant())).ToArray();
                var unknownJointAheads = candidates.Where(mm => !string.IsNullOrEmpty(mm.JointAhead) && !jointIDs.Contains(mm.JointAhead?.ToLowerInvariant())).ToArray();
                // Groups the non-empty joint-behind references of weld candidates after
                // lowercasing and keeps groups of two or more, keyed by the lowercase ID with the
                // member rows as values.
                var duplicateJointBehinds = candidates.Where(mm => !string.IsNullOrEmpty(mm.JointBehind) && mm.Method == "Weld")
                    .GroupBy(mm => mm.JointBehind.ToLowerInvariant()).Where(grp => grp.Count() > 1).ToDictionary(ks => ks.Key, vs => vs.ToArray());
                var duplicateJointAheads = candidates.Where(mm => !string.IsNullOrEmpty(mm.JointAhead) && mm.Method == "Weld")
                   .GroupBy(mm => mm.JointAhead.ToLowerInvariant()).Where(grp => grp.Count() > 1).ToDictionary(ks => ks.Key, vs => vs.ToArray());

                // Order matters: duplicate mapping IDs are marked first, the missing and unknown
                // handlers then mark their whole set only when at least one member is still valid,
                // replacing earlier reasons, and the duplicate-end handlers mark only rows that
                // are still valid.
                HandleDuplicateMappings(candidates, duplicateMappingIDs);

                HandleMissingJointBehinds(missingJointBehinds);

                HandleMissingJointAheads(missingJointAheads);

                HandleUnknownJointBehinds(unknownJointBehinds);

                HandleUnknownJointAheads(unknownJointAheads);

                HandleDuplicateJointBehinds(duplicateJointBehinds, candidates);
                    // After this check, each LooseEnd candidate is flagged deleted when another
                    // candidate shares its non-empty joint behind or joint ahead, ignoring case:
                    // LooseEnd L1 with behind "J7" beside weld W3 with behind "j7" gets IsDeleted
                    // true. Handlers are detached, so this sets no RevalidatePending, and the flag
                    // removes L1 on the next save.
                    HandleDuplicateJointAheads(duplicateJointAheads, candidates);

                //  Loose ends handled last as they depend on previous validation
                candidates.Where(mm => "LooseEnd" == mm.Method && !mm.IsDeleted).ForEach(looseEnd =>
                {
                    //  Any other mappings that reference the behind or ahead, we can remove the looseEnd
                    looseEnd.IsDeleted = candidates.Any(m => m != looseEnd &&
                        ((!string.IsNullOrEmpty(looseEnd.JointBehind) && looseEnd.JointBehind.Equals(m.JointBehind, StringComparison.InvariantCultureIgnoreCase)) ||
                        (!string.IsNullOrEmpty(looseEnd.JointAhead) && looseEnd.JointAhead.Equals(m.JointAhead, StringComparison.InvariantCultureIgnoreCase))));
                });
            })
            .ContinueWith(t =>
            {
                // Logs any fault and clears progress, then on the UI thread refreshes the view,
                // HasInvalidJointMappings and HasEdits and reattaches the handlers removed at the
                // start.
                t.LogErrors(ApplicationLog, "Problem validating Joint mappings");

                ChangeProgress(null);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged(nameof(JointMappingsView), "HasInvalidJointMappings");
                    RaisePropertyChanged("HasEdits");
                    //  Resume monitoring (DANGER, THIS WILL CALL REVALIDATION...!!!) IF VALIDATION HANDLERS UPDATE ANY OF MONITORED PROPERTIES
                    jointMappings.ForEach(mm => mm.PropertyChanged += JointMappingItem_PropertyChanged);
                });
            });
        }

        /// <summary>
        /// Marks each still-valid weld candidate whose lowercase joint ahead is a duplicate key and
        /// lists the other mapping IDs in its group: if M1 and M2 both have joint ahead "J5", M1's
        /// reason ends "See also 'M2'." and M2's ends "See also 'M1'.". Rows already invalid keep
        /// their earlier reason.
        /// </summary>
        private void HandleDuplicateJointAheads(Dictionary<string, JointMappingItem[]> duplicateJointAheads, JointMappingItem[] candidates)
        {
            if (duplicateJointAheads.Any())
            {
                candidates.Where(mm => mm.IsValid && "Weld" == mm.Method && duplicateJointAheads.Keys.Contains(mm.JointAhead?.ToLowerInvariant()))
                    .ForEach(mm =>
                    {
                        var others = duplicateJointAheads[mm.JointAhead?.ToLowerInvariant()]
                                .Where(dd => !dd.MappingID.Equals(mm.MappingID, StringComparison.InvariantCultureIgnoreCase))
                                .Select(o => $"'{o.MappingID}'").ToArray();
                        mm.IsValid = false;
                        mm.InvalidReason = $"Joint Ahead '{mm.JointAhead}' appears in multiple mappings. See also {string.Join(", ", others)}.";
                    });
            }
        }

        /// <summary>
        /// Same as the joint-ahead check, keyed by joint behind and using the joint-behind groups.
        /// </summary>
        private void HandleDuplicateJointBehinds(Dictionary<string, JointMappingItem[]> duplicateJointBehinds, JointMappingItem[] candidates)
        {
            if (duplicateJointBehinds.Any())
            {
                candidates.Where(mm => mm.IsValid && "Weld" == mm.Method && duplicateJointBehinds.Keys.Contains(mm.JointBehind?.ToLowerInvariant()))
                    .ForEach(mm =>
                    {
                        var others = duplicateJointBehinds[mm.JointBehind?.ToLowerInvariant()]
                                .Where(dd => !dd.MappingID.Equals(mm.MappingID, StringComparison.InvariantCultureIgnoreCase))
                                .Select(o => $"'{o.MappingID}'").ToArray();
                        mm.IsValid = false;
                        mm.InvalidReason = $"Joint Behind '{mm.JointBehind}' appears in multiple mappings. See also {string.Join(", ", others)}.";
                    });
            }
        }

        /// <summary>
        /// Marks every row in the set with an unknown-joint reason when any of them is still valid;
        /// if all are already invalid, their reasons are kept.
        /// </summary>
        private void HandleUnknownJointAheads(JointMappingItem[] unknownJointAheads)
        {
            if (unknownJointAheads.Any(mm => mm.IsValid))
            {
                unknownJointAheads.ForEach(mm =>
                {
                    mm.IsValid = false;
                    mm.InvalidReason = $"Unknown Joint ID '{mm.JointAhead}' in Joint Ahead";
                });
            }
        }

        /// <summary>
        /// Joint-behind counterpart of HandleUnknownJointAheads, with the same all-or-nothing rule.
        /// </summary>
        private void HandleUnknownJointBehinds(JointMappingItem[] unknownJointBehinds)
        {
            if (unknownJointBehinds.Any(mm => mm.IsValid))
            {
                unknownJointBehinds.ForEach(mm =>
                {
                    mm.IsValid = false;
                    mm.InvalidReason = $"Unknown Joint ID '{mm.JointBehind}' in Joint Behind";
                });
            }
        }

        /// <summary>
        /// Same all-or-nothing rule as the unknown-joint handlers, for welds with no joint ahead.
        /// </summary>
        private void HandleMissingJointAheads(JointMappingItem[] missingJointAheads)
        {
            if (missingJointAheads.Any(mm => mm.IsValid))
            {
                missingJointAheads.ForEach(mm =>
                {
                    mm.IsValid = false;
                    mm.InvalidReason = "Joint Ahead is missing from weld";
                });
            }
        }

        /// <summary>
        /// Same rule again, for welds with no joint behind.
        /// </summary>
        private void HandleMissingJointBehinds(JointMappingItem[] missingJointBehinds)
        {
            if (missingJointBehinds.Any(mm => mm.IsValid))
            {
                missingJointBehinds.ForEach(mm =>
                {
                    mm.IsValid = false;
                    mm.InvalidReason = "Joint Behind is missing from weld";
                });
            }
        }

        /// <summary>
        /// Marks every candidate whose lowercased mapping ID occurs more than once, so "M1" and
        /// "m1" both become invalid.
        /// </summary>
        private void HandleDuplicateMappings(JointMappingItem[] candidates, string[] duplicateMappingIDs)
        {
            if (duplicateMappingIDs.Any())
            {
                candidates.Where(mm => duplicateMappingIDs.Contains(mm.MappingID.ToLowerInvariant()))
                    .ForEach(mm =>
                    {
                        mm.IsValid = false;
                        mm.InvalidReason = $"Mapping ID '{mm.MappingID}' is not unique";
                    });
            }
        }

        #endregion

        #region Tally CSV

        /// <summary>
        /// Rebuilds Reports by pairing each stylesheet in the Xsl folder with this pipeline's
        /// generated report of the same base name, pulling any missing local content first. A
        /// failure anywhere is logged and leaves Reports as it was.
        /// </summary>
        private async Task LoadTallyReports()
        {
            try
            {
                var reportsWithDates = new List<Report>();
                // Generated reports are stored as "<pipeline name>_<report name>"; the prefix both
                // filters the report folder and is stripped for matching.
                var namePrefix = $"{this.Pipeline.Name}_";

                using (var storage = new Brimeto.Connect.Data.Storage(ApplicationState.CurrentProjectPath))
                {
                    // Files are deduplicated by name, keeping the first of each, so one stylesheet
                    // per name is offered.
                    var xsltFiles = storage.Files.Where(p => p.Type == "File" && !p.IsDeleted && (p.ParentFolder.Id == xsltFolderId))
                        .GroupBy(q => q.Name).Select(group => group.First()).ToList();

                    var reportFiles = storage.Files.Where(q => q.Type == "File" && !q.IsDeleted && q.ParentFolder.Id == reportsFolderId
                        && (q.Name.StartsWith(namePrefix, StringComparison.InvariantCultureIgnoreCase)))
                        .GroupBy(q => q.Name).Select(group => group.First()).ToList();

                    long[] reportFileIds = new long[] { };
                    // The saved selection is a comma-separated list of stylesheet file ids written
                    // by DoReportGeneration; an entry that is not a number makes long.Parse throw,
                    // which the outer catch logs.
                    if (!string.IsNullOrEmpty(Settings.Default.SelectedPipelineReportIds))
                    {
                        var fileIds = Settings.Default.SelectedPipelineReportIds.Split(',');
                        reportFileIds = fileIds.Select(r=>long.Parse(r, CultureInfo.InvariantCulture)).ToArray();
                    }

                    foreach (var xsltFile in xsltFiles)
                    {
                        // Pairs by base name after removing prefixes and extensions: for pipeline
                        // "Line1", "Pipelines_Weld Summary.xsl" and "Line1_Weld Summary.csv" both
                        // give "Weld Summary". SingleOrDefault throws when two report files share
                        // that base name, which ends the whole load in the catch.
                        var reportFile = reportFiles.SingleOrDefault(rr =>
                            Path.GetFileNameWithoutExtension(rr.Name.Replace(namePrefix, string.Empty)) 
                                == Path.GetFileNameWithoutExtension(xsltFile.Name.Replace("Pipelines_", string.Empty)));

                        //  Ensure we have a local copy of any files we're going to process
                        if (!File.Exists(xsltFile.GetContentPath()))
                        {
                            //  Pull file if necessary...
                            using (var progress = new Progress())
                            {
                                // Content is pulled only when the local file is missing, since
                                // ReadXslVariables reads the stylesheet from disk below.
                                await fileSync.PullContentAsync(Host, xsltFile.Id, progress);
                            }
                        }
                        if (reportFile != null && !File.Exists(reportFile.GetContentPath()))
                        {
                            //  Pull file if necessary...
                            using (var progress = new Progress())
                            {
                                await fileSync.PullContentAsync(Host, reportFile.Id, progress);
                            }
                        }

                        //  Create Report instance as current state of XSL file (may have been updated later by adding user settings)
                        var name = xsltFile.Name.Replace("Pipelines_", string.Empty);
                        // The name prefers the generated report's file name, so its extension
                        // rather than the stylesheet's appears in Name.
                        if (reportFile != null)
                        {
                            name = reportFile.Name.Replace($"{this.Pipeline.Name}_", string.Empty);
                        }
                        var userFields = ReadXslVariables(xsltFile.GetContentPath(), out DateTime? startDate, out DateTime? endDate);
                        // Id is the report file's when one exists, else the stylesheet's, while
                        // XsltFileId always points at the stylesheet. GenerateReport is on when no
                        // selection was saved or when the saved ids include this stylesheet.
                        reportsWithDates.Add(new Report
                        {
                            Name = name,
                            DisplayName = Path.GetFileNameWithoutExtension(name),
                            Id = (reportFile ?? xsltFile).Id,
                            XsltFileId = xsltFile.Id,
                            ReportPath = reportFile?.GetContentPath(),
                            GeneratedOn = reportFile?.Modified.LocalDateTime.ToString("G", CultureInfo.CurrentCulture),
                            GenerateReport = !reportFileIds?.Any()==true || reportFileIds.Contains(xsltFile.Id),
                            OptionsFields = userFields?.ToList(),
                            StartDate = startDate,
                            EndDate = endDate
                        });
                    }
                }

                // The first report with a start date sets the start and end dates of every report,
                // so all reports share one range: if only the second stylesheet declares dates,
                // the first one gets them too.
                var reportWithDates = reportsWithDates.FirstOrDefault(rr => rr.StartDate.HasValue);
                if (reportWithDates != null)
                {
                    reportsWithDates.ForEach(rr =>
                    {
                        rr.StartDate = reportWithDates.StartDate;
                        rr.EndDate = reportWithDates.EndDate;
                    });
                }

                Reports = reportsWithDates;
                RaisePropertyChanged(nameof(Reports));
            }
            catch (Exception x)
            {
                ApplicationLog.Error("PipelineDashboardViewModel:LoadReports; Problem loading tally reports", x);
            }
        }

        /// <summary>
        /// Reads user settings declared as top-level xsl:variable elements whose names start with
        /// userField. Each select holds a quoted, pipe-separated descriptor whose first part names
        /// another top-level variable carrying the value; the result is null when no field is read.
        /// </summary>
        private IEnumerable<XslUserField> ReadXslVariables(string xsltPath, out DateTime? startDate, out DateTime? endDate)
        {
            startDate = null;
            endDate = null;
            List<XslUserField> customSettings = null;

            var namespaces = new XmlNamespaceManager(new NameTable());
            namespaces.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");

            var xltDoc = XDocument.Load(xsltPath);

            var userFields = xltDoc.XPathSelectElements("/xsl:stylesheet/xsl:variable[starts-with(@name,'userField')]", namespaces);
            foreach (var userField in userFields)
            {
                // Each declaration is parsed in its own try, so a malformed one, such as a
                // descriptor with fewer than three parts or one naming a missing variable, is
                // logged and skipped without losing the others.
                try
                {
                    var userFieldRef = userField.Attribute("select")?.Value;
                    if (!string.IsNullOrEmpty(userFieldRef))
                    {
                        // Example: select "'count|Row count|integer|1|50'" gives name "count",
                        // description "Row count" and type "integer", and the variable named count
                        // with select "'10'" gives the unparsed value "10".
                        var parts = userFieldRef.Trim('\'').Split('|');
                        //  Follow variable link
                        var varSelect = xltDoc.XPathSelectElement($"/xsl:stylesheet/xsl:variable[@name='{parts[0]}']", namespaces);

                        //  Unparsed value for variable...
                        var unparsedVariableValue = varSelect.Attribute("select")?.Value?.Trim('\'');

                        // A descriptor naming startDate or endDate, in any case, fills the out
                        // date instead of becoming a field; only the first of each is used, and a
                        // later one falls to the else branch and becomes an ordinary field.
                        if ("startDate".Equals(parts[0]??"",StringComparison.InvariantCultureIgnoreCase) && !startDate.HasValue)
                        {
                            startDate = GetParsedDate(unparsedVariableValue);
                        }
                        else if ("endDate".Equals(parts[0] ?? "", StringComparison.InvariantCultureIgnoreCase) && !endDate.HasValue)
                        {
                            endDate = GetParsedDate(unparsedVariableValue);
                        }
                        else
                        {
                            var newUserField = new XslUserField
                            {
                                //  Variable name matters
                                VariableName = parts[0],

                                //  Other details are nice mostly
                                Description = parts[1],
                                VariableType = parts[2].ToLowerInvariant()
                            };

                            UpdateUserField(newUserField, unparsedVariableValue, parts);

                            // The list is created on first use, which is why a stylesheet without
                            // user fields yields null rather than an empty list.
                            customSettings = UpdateUserFieldsCollection(customSettings, newUserField);
                        }
                    }
                }
                catch (Exception x)
                {
                    ApplicationLog.Error("Failed to parse Xsl report userField " + userField.ToString(), x);
                }
            }

            return customSettings;
        }

        private List<XslUserField> UpdateUserFieldsCollection(List<XslUserField> userFields, XslUserField userField)
        {
            if (userFields == null)
            {
                userFields = new List<XslUserField>();
            }

            userFields.Add(userField);

            return userFields;
        }

        /// <summary>
        /// Fills the value by type; any type other than the four listed leaves UserValue and the
        /// range unset. For stringmenu, every part from the fifth onward becomes a menu choice.
        /// </summary>
        private void UpdateUserField(XslUserField userField, string unparsedVariableValue, string[] parts)
        {
            switch (userField.VariableType)
            {
                case "stringmenu":
                    userField.StringMenuChoices = parts.Skip(4).ToArray();
                    userField.UserValue = unparsedVariableValue;
                    break;

                case "string":
                    userField.UserValue = unparsedVariableValue;
                    break;

                case "integer":
                    HandleIntUserField(unparsedVariableValue, userField, parts);
                    break;

                case "double":
                    HandleDoubleUserField(unparsedVariableValue, userField, parts);
                    break;
            }
        }

        /// <summary>
        /// Stores the value only when it parses as an int, then reads the optional min and max from
        /// parts 3 and 4: with "...|integer|1|50", RangeMin is 1 and RangeMax is 50.
        /// </summary>
        private void HandleIntUserField(string unparsedVariableValue, XslUserField userField, string[] parts)
        {
            if (int.TryParse(unparsedVariableValue, out int iVal))
            {
                userField.UserValue = iVal;
            }

            HandleMinMaxIntUserField(unparsedVariableValue, userField, parts);
        }

        private void HandleMinMaxIntUserField(string unparsedVariableValue, XslUserField userField, string[] parts)
        {
            if (parts.Length > 3 && int.TryParse(parts[3], out int iMin))
            {
                userField.RangeMin = iMin;
            }

            if (parts.Length > 4 && int.TryParse(parts[4], out int iMax))
            {
                userField.RangeMax = iMax;
            }
        }

        /// <summary>
        /// Double counterpart of HandleIntUserField; the parse overloads used take no format
        /// provider, so they follow the current culture.
        /// </summary>
        private void HandleDoubleUserField(string unparsedVariableValue, XslUserField userField, string[] parts)
        {
            if (double.TryParse(unparsedVariableValue, out double dVal))
            {
                userField.UserValue = dVal;
            }

            HandleMinMaxDoubleUserField(unparsedVariableValue, userField, parts);
        }

        private void HandleMinMaxDoubleUserField(string unparsedVariableValue, XslUserField userField, string[] parts)
        {
            if (parts.Length > 3 && double.TryParse(parts[3], out double dMin))
            {
                userField.RangeMin = dMin;
            }

            if (parts.Length > 4 && double.TryParse(parts[4], out double dMax))
            {
                userField.RangeMax = dMax;
            }
        }

        /// <summary>
        /// Accepts only a four-digit year, month and day separated by hyphens; an empty, null or
        /// differently formatted value yields null.
        /// </summary>
        private DateTime? GetParsedDate(string unparsedVariableValue)
        {
            if (DateTime.TryParseExact(unparsedVariableValue, "yyyy-MM-dd",
                CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }

            return null;
        }

        /// <summary>
        /// Resolves each path one segment at a time, using the previous segment's id as the parent,
        /// so "Pipelines/Tally Reports" looks up Pipelines under the root and then Tally Reports
        /// under it. The stored id is that of the last segment, or -1 when it is not found.
        /// </summary>
        private void SetReportFolderIds()
        {
            long? parentFolderId = null;
            "Pipelines/Tally Reports".Split('/').ToList().ForEach(ff => 
            {
                parentFolderId = GetFolderId(ff, parentFolderId);
                reportsFolderId = parentFolderId ?? -1;
            });

            parentFolderId = null;
            "Pipelines/Tally Report Xsl".Split('/').ToList().ForEach(ff =>
            {
                parentFolderId = GetFolderId(ff, parentFolderId);
                xsltFolderId = parentFolderId ?? -1;
            });
        }

        /// <summary>
        /// A null parent means the storage root. Each call opens and disposes its own storage, and
        /// SingleOrDefault throws if two folders of the same name share the parent.
        /// </summary>
        private long? GetFolderId(string folderName, long? parentFolderId = null)
        {
            using (var storage = new Brimeto.Connect.Data.Storage(ApplicationState.CurrentProjectPath))
            {
                var folder = storage.Files.SingleOrDefault(ff => 
                    ff.IsFolder && ff.Name == folderName && ff.ParentFolder.Id == (parentFolderId ?? storage.Files.RootFolder.Id));

                return folder?.Id;
            }
        }
        #endregion

        #region Reports

        /// <summary>
        /// Asks the service for the pipeline's report XML using the job's display settings,
        /// transforms it with each selected stylesheet, uploads the results and any stylesheets
        /// whose user options were applied, then removes the temporary files.
        /// </summary>
        private async Task DoReportGeneration(string downloadPath)
        {
            //  Read in the .xml discussion and Generating Reports options for the current project.
            //  Apply the XSLT transform to the output .xml file.
            Directory.CreateDirectory(downloadPath);

            // SettingsJXL must parse as XML; its JOBFile/Environment/DisplaySettings element
            // supplies the units and stationing format sent with the request.
            var settingsXml = XDocument.Parse(this.Pipeline.SettingsJXL);
            var displaySetting = settingsXml?.XPathSelectElement("JOBFile/Environment/DisplaySettings");
            var reportXmlFile = Path.Combine(downloadPath, $"{Pipeline.Name}_Report.xml");

            ChangeProgress("Generating reports...");

            // The default is the enum member name StationIndex as text; the three listed enum
            // values map to fixed format strings, and anything else keeps that default.
            var stationingFormat = $"{stationingFormatType.StationIndex}";
            stationingFormat = displaySetting.GetSetting<stationingFormatType>("StationingFormat") switch
            {
                stationingFormatType.Item10000 => "1000.0",
                stationingFormatType.Item100001 => "10+00.0",
                stationingFormatType.Item100002 => "1+000.0",
                _ => stationingFormat
            };

            // The UTC offset is taken at call time in hours, e.g. 5.5 for a zone five and a half
            // hours ahead, and the operator is the signed-in user's email.
            await pipelinesSvcClient.DownloadReportXmlFile(this.Pipeline.ID, reportXmlFile, new ReportSettings 
                {
                    HoursOffsetFromUtc = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours,
                    AngleUnits = displaySetting.GetSetting<angleUnitsType>("AngleUnits").ToString(),
                    DistanceUnits = displaySetting.GetSetting<distUnitsType>("DistanceUnits").ToString(),
                    Operator = this.ApplicationState.CurrentTIDUser.Email,
                    StationingFormat = stationingFormat,
                    StationIndexIncrement = displaySetting?.Element("StationIndexIncrement")?.Value.ToString(CultureInfo.InvariantCulture) ?? string.Empty,

                    Description = string.Empty,
                    JobNote = string.Empty,
                    Reference = string.Empty
                });

            // When the service wrote no file, nothing is generated or uploaded; the Delete at the
            // end still runs, and File.Delete does not throw for a missing file.
            if(File.Exists(reportXmlFile))
            {
                var generatedReports = new List<TaggedFile>();
                var settings = new SettingsData[] { };

                var updatedStyleSheets = new List<TaggedFile>();

                var xmlDoc = XDocument.Load(reportXmlFile);

                using (var storage = new Brimeto.Connect.Data.Storage(ApplicationState.CurrentProjectPath))
                {
                    // All reports share one date range after LoadTallyReports, so the first
                    // report's dates are applied to every stylesheet.
                    var startDate = Reports.FirstOrDefault()?.StartDate;
                    var endDate = Reports.FirstOrDefault()?.EndDate;

                    // Only reports ticked for generation are transformed; each output is named
                    // "<pipeline>_<display name>" with the extension its stylesheet declares.
                    var usedReports = Reports.Where(rr=>rr.GenerateReport).ToList();
                    foreach (var report in usedReports)
                    {
                        var outputReportName = $"{Pipeline.Name}_{report.DisplayName}";
                        var xsltFile = storage.Files.Get(report.XsltFileId);

                        var stylesheet = GetStyleSheetWithVariables(report, xsltFile, startDate, endDate, out string extension);

                        var reportfile = ApplyStyleSheet(downloadPath, xmlDoc, outputReportName, stylesheet, extension);
                        // Only outputs that exist on disk are queued for upload, each with an
                        // empty settings array.
                        if (File.Exists(reportfile))
                        {
                            generatedReports.Add(new TaggedFile
                            {
                                FilePath = reportfile,
                                Name = Path.GetFileName(reportfile),
                                Settings = settings
                            });
                        }

                        // When the report has user options, the stylesheet as rewritten with those
                        // values is saved under the app data folder with its original name and
                        // queued to replace the project copy, so ReadXslVariables shows the chosen
                        // values next time.
                        if (report.HasOptions)
                        {
                            var updatedStyleSheet = Path.Combine(ApplicationState.AppDataFolder, xsltFile.Name);
                            using (var writer = XmlWriter.Create(updatedStyleSheet, new System.Xml.XmlWriterSettings { NewLineHandling = NewLineHandling.None }))
                            {
                                stylesheet.Save(writer);
                            }
                            updatedStyleSheets.Add(new TaggedFile
                            {
                                StoreFileLocalId = report.XsltFileId,
                                FilePath = updatedStyleSheet,
                                Name = xsltFile.Name
                            });
                        }
                    }

                    //  Assume that all given reports are available, and save the generation flags as reflected in UI
                    Settings.Default.SelectedPipelineReportIds = string.Join(",", Reports.Where(rr => rr.GenerateReport).Select(rr => rr.XsltFileId));
                    // Persists the ticked stylesheet ids so LoadTallyReports can restore the same
                    // selection.
                    Settings.Default.Save();
                }

                //  Upload reports to project
                ChangeProgress("Saving generated reports to project...");
                // Generated reports go to the Tally Reports folder and changed stylesheets to the
                // Xsl folder, both uploaded with the shared ActionProgress; the local copies are
                // deleted afterwards.
                await AddOrUpdateAndTagFiles(ActionProgress, generatedReports, "Pipelines/Tally Reports");

                if (updatedStyleSheets.Any())
                {
                    //  Stylesheets modified via UI
                    await AddOrUpdateAndTagFiles(ActionProgress, updatedStyleSheets, "Pipelines/Tally Report Xsl");
                }

                DeleteFiles(generatedReports);
                DeleteFiles(updatedStyleSheets);
            }

            File.Delete(reportXmlFile);
        }

        private void DeleteFiles(List<TaggedFile> files)
        {
            foreach (var report in files)
            {
                File.Delete(report.FilePath);
            }
        }

        /// <summary>
        /// Loads the stylesheet keeping whitespace and rewrites the select attributes of top-level
        /// variables: startDate and endDate become a quoted date or '' when unset, and each option
        /// field's variable becomes its value in quotes, e.g. UserValue 10 gives "'10'". The output
        /// extension comes from the fileExt variable with quotes removed, so select "'csv'" gives
        /// "csv".
        /// </summary>
        private XDocument GetStyleSheetWithVariables(Report report, LocalFile xsltFile, DateTime? startDate, DateTime? endDate, out string extension)
        {
            extension = "txt";

            var xsltDoc = XDocument.Load(xsltFile.GetContentPath(), LoadOptions.PreserveWhitespace);
            var namespaces = new XmlNamespaceManager(new NameTable());
            namespaces.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");

            var startDateVariableSelect = xsltDoc.XPathSelectElement("/xsl:stylesheet/xsl:variable[@name='startDate']", namespaces);
            startDateVariableSelect?.Attribute("select").SetValue(startDate.HasValue? $"'{startDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}'": "''");
                
            var endDateVariableSelect = xsltDoc.XPathSelectElement("/xsl:stylesheet/xsl:variable[@name='endDate']", namespaces);
            endDateVariableSelect?.Attribute("select").SetValue(endDate.HasValue ? $"'{endDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}'" : "''");

            if (report.OptionsFields?.Any() == true)
            {
                foreach(var user in report.OptionsFields)
                {
                    var userSelect = xsltDoc.XPathSelectElement($"/xsl:stylesheet/xsl:variable[@name='{user.VariableName}']", namespaces);
                    userSelect?.Attribute("select").SetValue($"'{user.UserValue}'");
                }
            }

            var fileExtn = xsltDoc.XPathSelectElement("/xsl:stylesheet/xsl:variable[@name='fileExt']", namespaces);
            extension = fileExtn?.Attribute("select")?.Value.Replace("'", string.Empty);

            return xsltDoc;
        }

        /// <summary>
        /// Transforms the report XML into downloadPath with the given extension, e.g. "Line1_Weld
        /// Summary" and "csv" give "Line1_Weld Summary.csv". Scripts are disabled and the
        /// document() function is enabled, and the writer uses the stylesheet's own xsl:output
        /// settings.
        /// </summary>
        private string ApplyStyleSheet(string downloadPath, XDocument reportXml, string reportName, XDocument xsltDoc, string extn)
        {
            var finalFile = Path.Combine(downloadPath, $"{Path.GetFileNameWithoutExtension(reportName)}.{extn}");

            var transform = new XslCompiledTransform(true);
            using (var reader = xsltDoc.CreateReader())
            {
                transform.Load(reader, new XsltSettings { EnableScript = false, EnableDocumentFunction = true }, null);

                using (var sr = reportXml.CreateReader())
                {
                    using (var writer = XmlWriter.Create(finalFile, transform.OutputSettings))
                    {
                        transform.Transform(sr, writer);
                    }
                }
            }

            return finalFile;
        }

        #endregion

        /// <summary>
        /// DoInit runs on the thread pool, and its continuation clears progress and validates both
        /// lists even when loading failed, since DoInit logs its own errors. The invalid-only
        /// toggle then starts on exactly when some mapping is invalid.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            ChangeProgress("Loading...");

            // The continuation is async, so ContinueWith yields a task of a task; Unwrap lets the
            // final continuation log faults from the validation step as well.
            Task.Run(async () => await DoInit())
                .ContinueWith(async t =>
                {
                    t.LogErrors(ApplicationLog, "PipelineDashboardViewModel.Initialize fault");

                    ChangeProgress(null);

                    ValidateAllJoints();

                    await ValidateAllJointMappings();
                    this.IsJointMappingChecked = HasInvalidJointMappings;
                    Application.Current.Dispatcher.Invoke(() => ToggleShowOnlyInvalidMappings(this.IsJointMappingChecked));
                })
                .Unwrap()
                .ContinueWith(t => t.LogErrors(ApplicationLog, "PipelineDashboardViewModel.Initialize fault"));
        }

        /// <summary>
        /// Order matters: folder ids must be known before LoadTallyReports filters by them, and
        /// joints load before mappings so mapping validation has joint IDs to check against. The
        /// first failure skips the remaining steps; a deleted project is reported to the host, and
        /// the error is logged without being rethrown.
        /// </summary>
        private async Task DoInit()
        {
            try
            {
                SetReportFolderIds();

                //  Load Project image async (not used here, may not be visible for large images)
                await UpdateProjectImage();

                //  Load Joints
                await LoadJoints(true);
                await LoadJointMappings(true);

                //  Load Tally Reports
                await LoadTallyReports();
            }
            catch (Exception x)
            {
                if (x.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(ApplicationState.CurrentProjectPath, true));
                }
                ApplicationLog.Error("Problem in initializing the Pipeline Dashboard", x);
            }
        }

        /// <summary>
        /// Runs on the dispatcher because the image becomes a bound BitmapImage; it is cleared
        /// first so no stale image remains when there is no project or path.
        /// </summary>
        private async Task UpdateProjectImage()
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                ProjectImage = null;
                if (CurrentProject != null && !string.IsNullOrEmpty(ApplicationState.CurrentProjectPath))
                {
                    ProjectImage = await CurrentProject.GetImageAsync(Path.Combine(ApplicationState.CurrentProjectPath, Constants.ProjectImageName));
                }
            });
        }

        /// <summary>
        /// Saves joints and then mappings; either may throw, which leaves the progress text shown
        /// for the caller to clear.
        /// </summary>
        private async Task<bool> SaveEdits()
        {
            ChangeProgress("Saving changes...");

            var haveJointEdits = await SaveJointEdits();
            var haveMappingEdits = await SaveJointMappingEdits();

            return (haveJointEdits || haveMappingEdits);
        }

        private async Task<bool> SaveJointEdits()
        {
            bool haveEdits = false;
            try
            {
                // Nothing is saved unless at least one joint row is valid, and rows edited while
                // invalid keep the server's values.
                if (joints?.Any(jj => jj.IsValid) == true)
                {
                    //  Start with the current state and update based on new data
                    List<Joint> newJoints = new List<Joint>(this.currentJoints);

                    //  JUST BECAUSE SOMETHING IS DELETED, DOESN'T MEAN YOU CAN BLAT THE WHOLE MAPPINGS LIST...

                    //  Any edits (invalidated edits are ignored)?
                    foreach (var joint in joints.OrderBy(jj=>jj.Ordinal).Where(jj=>jj.IsValid && !jj.IsDeleted))
                    {
                        // Matches each row to the server joint with the same ordinal and replaces
                        // its fields only when the row changed after the server copy; the write
                        // indexes newJoints by ordinal, so it relies on the fetched list being in
                        // ordinal order from 0.
                        var currentJoint = this.currentJoints.Single(cj => cj.Ordinal == joint.Ordinal);
                        if (joint.UpdateUTC > currentJoint.UpdateUTC)
                        {
                            //  Update with new data
                            newJoints[joint.Ordinal].TallyFields = joint.Fields;
                            haveEdits = true;
                        }
                    }

                    //  Process any deleted (or inverse, append)...
                    var deletes = joints.Where(jj => jj.IsDeleted).Select(dj => dj.Ordinal).ToArray();
                    if (deletes.Any())
                    {
                        // Deleted rows are removed by ordinal and the rest are renumbered from 0
                        // in their old order: with ordinals 0 to 4 and rows 1 and 3 deleted, 0, 2
                        // and 4 become 0, 1 and 2.
                        newJoints.RemoveAll(jj => deletes.Contains(jj.Ordinal));
                        haveEdits = true;

                        //  Update the ordinal's of the remaining items in the list
                        int ordinal = 0;
                        newJoints.OrderBy(jj => jj.Ordinal).ForEach(jj => jj.Ordinal = ordinal++);
                    }

                    // The service receives the full list rather than only the changes, and only
                    // when something changed.
                    if (haveEdits)
                    {
                        //  Service expects complete list (sorted by ordinal in the request)...
                        await pipelinesSvcClient.SaveJoints(Pipeline.ID, newJoints);
                    }
                }
            }
            catch (Exception x)
            {
                ApplicationLog.Error("Problem saving joint edits from dashboard", x);
                throw;
            }

            return haveEdits;
        }

        /// <summary>
        /// Same merge as SaveJointEdits, applied to mapping rows and their Fields against the
        /// mapping snapshot.
        /// </summary>
        private async Task<bool> SaveJointMappingEdits()
        {
            bool haveEdits = false;
            try
            {
                if (jointMappings?.Any(jj => jj.IsValid) == true)
                {
                    //  JUST BECAUSE SOMETHING IS DELETED, DOESN'T MEAN YOU CAN BLAT THE WHOLE MAPPINGS LIST...

                    //  Start with the current state and update based on new data
                    List<JointMapping> newMappings = new List<JointMapping>(this.currentJointMappings);

                    //  Any edits (invalidated edits are ignored)?
                    foreach (var mapping in jointMappings.OrderBy(jj => jj.Ordinal).Where(jj => jj.IsValid && !jj.IsDeleted))
                    {
                        var currentMapping = this.currentJointMappings.Single(cj => cj.Ordinal == mapping.Ordinal);
                        if (mapping.UpdateUTC > currentMapping.UpdateUTC)
                        {
                            //  Update with new data
                            newMappings[mapping.Ordinal].Fields = mapping.Fields;
                            haveEdits = true;
                        }
                    }

                    //  Process any deleted (or inverse, append)...
                    var deletes = jointMappings.Where(jj => jj.IsDeleted).Select(dj => dj.Ordinal).ToArray();
                    if (deletes.Any())
                    {
                        newMappings.RemoveAll(jj => deletes.Contains(jj.Ordinal));
                        haveEdits = true;

                        //  Update the ordinal's of the remaining items in the list
                        int ordinal = 0;
                        newMappings.OrderBy(jj => jj.Ordinal).ForEach(jj => jj.Ordinal = ordinal++);
                    }

                    if (haveEdits)
                    {
                        //  Service expects complete list (sorted by ordinal in the request)...
                        await pipelinesSvcClient.SaveJointMappings(Pipeline.ID, newMappings);
                    }
                }
            }
            catch (Exception x)
            {
                ApplicationLog.Error("Problem saving joint mapping edits from dashboard", x);
                throw;
            }

            return haveEdits;
        }

        /// <summary>
        /// Downloads the four master files into the chosen folder in parallel, then copies this
        /// pipeline's generated reports there.
        /// </summary>
        private async Task DoDownload(string downloadPath)
        {
            ChangeProgress($"Downloading {Pipeline.Name} primary tally files...");

            try
            {
                var dfnPath = Path.Combine(downloadPath, $"{Pipeline.Name}.dfn");
                var idxPath = Path.Combine(downloadPath, $"{Pipeline.Name}.idx");
                var csvPath = Path.Combine(downloadPath, $"{Pipeline.Name}.csv");
                var mapPath = Path.Combine(downloadPath, $"{Pipeline.Name}.map");

                // The awaited continuation absorbs a download fault: it is logged, a dialog is
                // shown on the UI thread, and the report copying below still runs.
                await Task.WhenAll(new List<Task>
                {
                    Task.Run(async () =>
                    {
                        await pipelinesSvcClient.DownloadDfnFile(Pipeline.ID, dfnPath);
                    }),
                    Task.Run(async () =>
                    {
                        await pipelinesSvcClient.DownloadIdxFile(Pipeline.ID, idxPath);
                    }),
                    Task.Run(async () =>
                    {
                        await pipelinesSvcClient.DownloadTallyCsvFile(Pipeline.ID, csvPath);
                    }),
                    Task.Run(async () =>
                    {
                        await pipelinesSvcClient.DownloadMappingCsvFile(Pipeline.ID, mapPath);
                    })
                })
                .ContinueWith(t =>
                {
                    t.LogErrors(ApplicationLog, $"Fault generating master tally files, pipeline={Pipeline.ID}");
                    if (t.IsFaulted)
                    {
                        //  No reason for some validation problem to stop the Joint/Map looking good and being usable
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Host.UI.ShowMessageDialog(
                                "There was an unexpected problem updating the master tally files. Please try again, and if the problem persists, contact support.",
                                "Save Pipeline Settings Error",
                                "Geometry.Alert");
                        });
                    }
                });

                var namePrefix = $"{this.Pipeline.Name}_";
                using (var storage = new Brimeto.Connect.Data.Storage(ApplicationState.CurrentProjectPath))
                {
                    var reportFiles = storage.Files.Where(q => q.Type == "File" && !q.IsDeleted && q.ParentFolder.Id == reportsFolderId
                        && (q.Name.StartsWith(namePrefix, StringComparison.InvariantCultureIgnoreCase)))
                        .GroupBy(q => q.Name).Select(group => group.First()).ToList();

                    foreach (var reportFile in reportFiles)
                    {
                        // Missing local content is pulled first; each copy overwrites any existing
                        // file and then has its attributes reset to Normal, clearing flags such as
                        // read-only.
                        if (!File.Exists(reportFile.GetContentPath()))
                        {
                            //  Pull file if necessary...
                            await fileSync.PullContentAsync(Host, reportFile.Id, ActionProgress);
                        }

                        var dest = Path.Combine(downloadPath, reportFile.Name);
                        File.Copy(reportFile.GetContentPath(), dest, true);
                        File.SetAttributes(dest, FileAttributes.Normal);
                    }
                }
            }
            catch (Exception x)
            {
                // Rethrows to DownloadCommand, whose continuation logs the failure.
                throw x;
            }
        }

        /// <summary>
        /// A non-empty text starts an action, reusing any existing Progress, and reports the text;
        /// null or empty ends it by dropping the Progress. Either way the view is told
        /// ActionProgress changed.
        /// </summary>
        private void ChangeProgress(string reportText)
        {
            if (!string.IsNullOrEmpty(reportText))
            {
                //  Start a action
                ActionProgress ??= new Progress();
                ActionProgress.Report(reportText);
            }
            else
            {
                //  Close any action
                ActionProgress = null;
            }

            RaisePropertyChanged(nameof(ActionProgress));
        }

        /// <summary>
        /// Published for the desktop to ask before leaving; returns true to keep the user here. A
        /// hidden dashboard or one without edits never blocks. Yes clears both row lists so
        /// HasEdits turns false, and only an explicit No, which is also the default button, blocks.
        /// </summary>
        [PublishedMethod(InvokeIn.Desktop)]
        public bool ExitDashboardBlocked()
        {
            if (!IsVisible)
            {
                return false;
            }

            if (!HasEdits)
            {
                return false;
            }

            var action = Host.UI.ShowMessageDialog(
                "Discard changes?", null, "Geometry.Alert", new[] { "Yes", "No" }, "No", "No");

            if ("Yes".Equals(action, StringComparison.InvariantCultureIgnoreCase))
            {
                this.joints?.Clear();
                this.jointMappings?.Clear();
            }

            return "No".Equals(action, StringComparison.InvariantCultureIgnoreCase);
        }

        #region Commands

        /// <summary>
        /// Saves edits, has the desktop host regenerate the master tally files, then reloads and
        /// revalidates; a null Pipeline does nothing.
        /// </summary>
        [CommandHandler]
        public async Task PublishCommand(object parameter)
        {
            if (Pipeline == null)
            {
                return;
            }

            //  We can't do much of this until we have a callback from the desktop...
            try
            {
                // A second publish waits here until this one's save and regeneration finish; the
                // semaphore is released in the save failure path or in the regeneration
                // continuation, before the reload.
                await commandMutex.WaitAsync();

                try
                {
                    await SaveEdits();
                }
                catch
                {
                    ChangeProgress(null);
                    commandMutex.Release();
                    throw;
                }

                ChangeProgress($"Regenerating primary tally files for {Pipeline.Name}...");
                
                //  Save edits to tally data
                await Host.Invoke<Pipelines_UpdateMaster, bool>(m => m.Invoke(Pipeline))
                    .ContinueWith(t =>
                    {
                        // This continuation runs whether regeneration succeeds or fails, so on
                        // this path the semaphore is released once and the reload below still
                        // happens.
                        t.LogErrors(ApplicationLog, "Problem updating primary tally files");
                        ChangeProgress(null);
                        commandMutex.Release();
                    });

                //  Refresh data 
                await LoadJoints();
                await LoadJointMappings();

                //  Process validation
                ValidateAllJoints();
                await ValidateAllJointMappings();
            }
            catch (Exception x)
            {
                if (x.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(ApplicationState.CurrentProjectPath, true));
                }
                this.ApplicationLog.Error("Pipeline Dashboard: Failed to publish", x);
            }
        }

        /// <summary>
        /// Lets the user pick a folder, starting from the last one chosen, downloads into it and
        /// opens it in the shell; an empty picker result does nothing.
        /// </summary>
        [CommandHandler]
        public async Task DownloadCommand(object parameter)
        {
            if (Pipeline == null)
            {
                return;
            }

            try
            {
                var downloadPath = Host.UI.ShowFolderPickerDialog("Pipeline Tally Files and Reports Download Folder", this.initialFolder);
                if (!string.IsNullOrEmpty(downloadPath))
                {
                    this.initialFolder = downloadPath;
                    await DoDownload(downloadPath)
                        .ContinueWith(t =>
                        {
                            // Runs after a failure too, so the folder is opened with whatever was
                            // downloaded.
                            t.LogErrors(ApplicationLog, "Problem downloading pipeline files");
                            ChangeProgress(null);
                            Process.Start(downloadPath);
                        });
                }
            }
            catch (Exception x)
            {
                if (x.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(ApplicationState.CurrentProjectPath, true));
                }
                this.ApplicationLog.Error("Pipeline Dashboard: Failed to Download", x);
            }
        }

        /// <summary>
        /// Opens a generated report with its associated program; if that throws, falls back to the
        /// Windows Open With dialog through rundll32 and shell32's OpenAs_RunDLL, and if that
        /// throws too, to Notepad. Parameters that are not a Report are ignored.
        /// </summary>
        [CommandHandler]
        public void OpenReportCommand(object parameter)
        {
            if ((parameter as Report) is Report report)
            {
                try
                {
                    Process.Start(report.ReportPath);
                }
                catch (Exception)
                {
                    try
                    {
                        var lpProcessInformation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "shell32.dll");
                        lpProcessInformation += ",OpenAs_RunDLL " + report.ReportPath;
                        Process.Start("rundll32.exe", lpProcessInformation);
                    }
                    catch (Exception)
                    {
                        Process.Start("notepad.exe", report.ReportPath);
                    }
                }
            }
        }

        /// <summary>
        /// When there are edits, saves them and regenerates the master files first; then generates
        /// reports into a pipelines folder under app data and refreshes the report list once that
        /// finishes.
        /// </summary>
        [CommandHandler]
        public async Task GenerateReportsCommand(object parameter)
        {
            if (Pipeline == null)
            {
                return;
            }

            //  We can't do much of this until we have a callback from the desktop...
            try
            {
                var downloadPath = Path.Combine(ApplicationState.AppDataFolder, "pipelines");

                // Captured before saving so the reload at the end follows whether edits existed
                // when the command started.
                var reloadData = HasEdits;

                if (HasEdits)
                {
                    //  Save edits to tally data
                    await SaveEdits()
                        .ContinueWith(t =>
                        {
                            // Reading t.Result rethrows a save failure, so the await throws into
                            // the catch below and no regeneration or report run follows.
                            t.LogErrors(ApplicationLog, "Problem saving edits");
                            ChangeProgress(null);
                            return t.Result;
                        });

                    ChangeProgress($"Regenerating master tally files for {Pipeline.Name}...");

                    await Host.Invoke<Pipelines_UpdateMaster, bool>(m => m.Invoke(Pipeline))
                        .ContinueWith(t =>
                        {
                            t.LogErrors(ApplicationLog, "Problem updating master tally files");
                            ChangeProgress(null);
                        });
                }

                // Report generation goes on in the background; its continuation logs faults and
                // clears progress, then either shows a failure dialog on the UI thread or reloads
                // Reports so the new GeneratedOn times appear.
                DoReportGeneration(downloadPath)
                    .ContinueWith(t =>
                        {
                            t.LogErrors(ApplicationLog, "PipelineDashboardViewModel.DoReportGeneration fault");

                            ChangeProgress(null);

                            if (t.IsFaulted == true)
                            {
                                Application.Current.Dispatcher.Invoke(()=> Host.UI.ShowMessageDialog("Report generation failed", icon: "Geometry.Alert", buttons: new string[] { "TC.Common.Close" }));
                                return;
                            }

                            LoadTallyReports();
                        });

                // The analytics event is sent once per command, whatever the generation result.
                AnalyticsFacade.SendPipelineReportsEvent();

                //  Refresh data 
                if (reloadData)
                {
                    await LoadJoints();
                    await LoadJointMappings();

                    //  Process validation
                    ValidateAllJoints();
                    await ValidateAllJointMappings();
                }
            }
            catch (Exception x)
            {
                if (x.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(ApplicationState.CurrentProjectPath, true));
                }
                this.ApplicationLog.Error("Pipeline Dashboard: Failed to Generate report", x);
            }
        }

        #endregion

        #region Disposal Pattern
        //   Follows standard Dispose pattern as described in
        //  https://docs.microsoft.com/en-us/dotnet/api/system.idisposable?view=netcore-3.1#System_IDisposable_Dispose

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing; the semaphore is the only
            // managed object released.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    this.commandMutex.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        private bool disposedValue;
        #endregion

        /// <summary>
        /// Signature for the Host.Invoke call that reports a deleted project by its path; the catch
        /// blocks here pass true for onException.
        /// </summary>
        private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);

        /// <summary>
        /// Signature for the Host.Invoke call that asks the host to regenerate the pipeline's
        /// master tally files and returns a bool.
        /// </summary>
        private delegate Task<bool> Pipelines_UpdateMaster(Pipeline pipeline);
    }
}
