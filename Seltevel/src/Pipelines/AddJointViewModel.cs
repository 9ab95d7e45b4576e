/*
 * Builds the list of joints to add for a set of missing joint IDs and shows them in a grid where
 * the user accepts or rejects each one. Initialization runs in the background in a fixed order. It
 * first reads the pipeline's feature code library file to collect pick-lists for tally fields,
 * then builds one grid column per tally header, then creates one JointItem row per missing ID. The
 * pick-lists in fxlTallyList decide whether a column is a drop-down or free text. Closing the
 * window returns only the accepted rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fusion;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Brimeto.Connect.Data;
using System.IO;
using System.Windows.Data;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using FenraLor.Pipelines.API;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Pipelines
{
    /// <summary>
    /// The caller fills MissingJointsID, tallyHeaders, UniqueIDIndex, pipelineID and
    /// JointsDataGrid, because Initialize reads them and this class never assigns them.
    /// </summary>
    public class AddJointViewModel : ProjectBaseViewModel
    {
        private readonly ILogger log;
        private readonly IPipelinesServiceClient pipelinesSvcClient;

        private DataGrid jointsDataGrid;
        public DataGrid JointsDataGrid { get => jointsDataGrid;
            set => SetValue(ref jointsDataGrid, value, nameof(JointsDataGrid)); }

        /// <summary>
        /// One row is created per entry, in list order, and its position becomes the row's Ordinal.
        /// </summary>
        public List<string> MissingJointsID { get; set; }

        public ObservableCollection<JointItem> Joints { get; set; }

        /// <summary>
        /// Column order here matches the field order in each row, because column i binds to index i
        /// of a JointItem.
        /// </summary>
        public string[] tallyHeaders;

        /// <summary>
        /// Which field gets the missing joint ID; when null the ID goes into the first field.
        /// </summary>
        public int? UniqueIDIndex { get; set; }

        /// <summary>
        /// Passed to the pipelines service for options; when null, 0 is sent.
        /// </summary>
        public long? pipelineID { get; set; }

        /// <summary>
        /// Keys are lower-cased list attribute names and values are their allowed items; it starts
        /// empty, so without a library file every column is plain text.
        /// </summary>
        IDictionary<string, List<string>> fxlTallyList = new Dictionary<string, List<string>>();


        public AddJointViewModel(ILogger logger, IApplicationState applicationState, IAttributesClient attributesClient,
            ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient, 
            IPipelinesServiceClient pipelinesSvcClient, IDriveViewerClient driveViewerClient) : 
            base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            log = logger;
            this.pipelinesSvcClient = pipelinesSvcClient;
        }

        private Progress progress;
        /// <summary>
        /// Progress reporting in modal operations
        /// </summary>
        public Progress Progress
        {
            get { return progress; }
            set { SetValue(ref progress, value, nameof(Progress)); }
        }

        /// <summary>
        /// Closes the window with a new list of only the joints whose Accepted flag is set, on the
        /// UI thread; any failure is logged rather than thrown.
        /// </summary>
        [CommandHandler]
        public void OnAddJoint()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() => {
                    Window.Close(Joints.Where(joint => joint.Accepted).ToList());
                });
            }
            catch (Exception ex)
            {
                log.Error("Problem in closing Add new joint window", ex);
            }
        }

        /// <summary>
        /// The parameter must be a boxed bool, which becomes every row's Accepted value; nothing
        /// happens before the joints are loaded.
        /// </summary>
        [CommandHandler]
        public void ToggleAcceptAllJoints(object parameter)
        {
            if (Joints != null)
                Joints.ForEach(m =>
                {
                    m.Accepted = (bool)parameter;
                });
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The order matters: the pick-lists must exist before columns are built, or every
            // column becomes text. Errors are logged through the continuation, not thrown.
            Task.Run(async () =>
            {
                await LoadFXL();
                LoadDataGridColumns();
                LoadJoints();
            }).ContinueWith((t) => t.LogErrors(log, "AddJointViewModel.Initialize fault"));
        }

        /// <summary>
        /// Replaces Joints with a new collection. If tallyHeaders or MissingJointsID is unset, the
        /// exception is logged and no rows are built.
        /// </summary>
        public void LoadJoints()
        {
            try
            {
                Joints = new ObservableCollection<JointItem>();
                int ordinal = 0;

                // -1 when there is no "Comments" header, and then no default comment is written.
                int commentIndex = tallyHeaders.ToList().IndexOf("Comments");

                int idIndex = UniqueIDIndex ?? 0;

                foreach (string id in MissingJointsID)
                {
                    // Every field other than the ID and the comment stays null. For example,
                    // headers [ID, Length, Comments] and IDs [J7, J9] give rows [J7, null,
                    // comment] and [J9, null, comment].
                    string[] joint = new string[tallyHeaders.Count()];
                    joint[idIndex] = id;
                    if (commentIndex >= 0)
                        joint[commentIndex] = Host.UI.GetLocalizedText("TC.Common.PipelineComments");

                    // Ordinals run 0, 1, 2 in ID order. Every new row starts valid and accepted,
                    // so by default all missing joints are added.
                    Joints.Add(new JointItem(tallyHeaders) { UpdateUTC = DateTime.UtcNow, Ordinal = ordinal++, IsValid = true, Accepted = true, Fields = joint });
                }
                // Needed because the property was given a new collection rather than having items
                // added to the old one.
                RaisePropertyChanged(nameof(Joints));
            }
            catch (Exception ex)
            {
                log.Error("Failed to load joints", ex);
            }
        }

        /// <summary>
        /// Adds one column per tally header to the grid, using a drop-down when a pick-list with
        /// the same lower-cased name exists and a text column otherwise.
        /// </summary>
        public void LoadDataGridColumns()
        {
            try
            {
                // The grid is a UI object and this runs from a background task, so the columns are
                // added on the UI thread.
                Application.Current.Dispatcher.Invoke(() => {
                    {
                        // Goes up once per header in either branch, so the k-th header binds to
                        // "[k]", the JointItem indexer.
                        var fieldIndex = 0;
                        tallyHeaders.ForEach((h) =>
                        {
                            if (fxlTallyList.ContainsKey(h.ToLowerInvariant()))
                            {
                                // Items come from the FXL list and the selected value is written
                                // back into the row field as soon as it changes.
                                JointsDataGrid.Columns.Add(new DataGridComboBoxColumn
                                {
                                    Header = h,
                                    ItemsSource = fxlTallyList[h.ToLowerInvariant()],
                                    SelectedValueBinding = new System.Windows.Data.Binding(string.Format("[{0}]", fieldIndex++)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
                                    CellStyle = JointsDataGrid.FindResource("txtCellStyle") as Style,
                                    EditingElementStyle = jointsDataGrid.FindResource("dropDownStyle") as Style,
                                });
                            }
                            else
                            {
                                // Free-text column bound to the same field index, also updated on
                                // each change.
                                JointsDataGrid.Columns.Add(
                                    new DataGridTextColumn
                                    {
                                        Header = h,
                                        Binding = new System.Windows.Data.Binding(string.Format("[{0}]", fieldIndex++)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
                                        CellStyle = JointsDataGrid.FindResource("txtCellStyle") as Style
                                    });
                            }
                        });
                    }                        
                });
            }
            catch (Exception ex)
            {
                log.Error("Failed to load joint columns", ex);
            }
        }

        /// <summary>
        /// Finds the feature code library file for this pipeline, downloads it if it is not local,
        /// and loads its tally lists. Progress is shown only while this runs and is cleared in the
        /// finally block.
        /// </summary>
        public async Task LoadFXL()
        {
            try
            {
                Progress = new Progress();
                Progress.Report("TC.Common.PipelineFXLLoading");
                // The options hold the library name that picks out the right file.
                var options = await pipelinesSvcClient.GetOptions(pipelineID ?? 0);
                string selectedFxlFilePath = null;

                // The project attribute is a comma-separated list of store file IDs; when it is
                // empty, no file is chosen.
                var featureCodeLibrary = await GetProjectAttribute(SettingsData.FeatureCodeLibrary);
                if (!string.IsNullOrEmpty(featureCodeLibrary))
                {
                    using (Storage store = new Storage(aos.CurrentProjectPath))
                    {
                        // Empty entries, such as those from a trailing comma, are skipped.
                        foreach (var fileId in featureCodeLibrary.Split(','))
                        {
                            if (!string.IsNullOrEmpty(fileId))
                            {
                                var storeFile = store.Files.Get(fileId);

                                // A file is chosen when its name matches the pipeline's library
                                // name, ignoring case; a null library name matches nothing.
                                if (storeFile != null && storeFile.Name.Equals(options.AttributeLinkingOptions?.FeatureCodeLibraryName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Fetches the content only when no local copy exists, so it is
                                    // downloaded at most once.
                                    if (!File.Exists(storeFile.GetContentPath()))
                                    {
                                        await fileSync.PullContentAsync(Host, storeFile.Id, Progress);
                                    }
                                    selectedFxlFilePath = storeFile.GetContentPath();
                                    // The first matching file wins and any later IDs are ignored.
                                    break;
                                }
                            }
                        }
                    }
                }        

                // With a null path this does nothing, and the existing pick-lists stay as they
                // are.
                LoadFeatureDefinitions(selectedFxlFilePath);
            }
            catch (Exception ex)
            {
                log.Error("Failed to load feature coding information from fxl file for add new joint", ex);
            }
            finally
            {
                Progress = null;
            }
        }

        /// <summary>
        /// Reads the FXL document and, from each feature definition whose Name contains "Tally"
        /// (case-sensitive), collects every list attribute as name to item values.
        /// </summary>
        private void LoadFeatureDefinitions(string fxlPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(fxlPath))
                {
                    // The dictionary is reset only when a path is given, so a missing file keeps
                    // the old lists.
                    fxlTallyList = new Dictionary<string, List<string>>();
                    XDocument xdoc = XDocumentHelper.LoadUsingStream(fxlPath);
                    var fxl = (XNamespace)"http://brimeto.com/schema/fxl";
                    // If the root or FeatureDefinitions element is missing, the method returns
                    // with an empty dictionary.
                    var definitions = xdoc?.Element(fxl + "FeatureCodingDefinitions")?.Element(fxl + "FeatureDefinitions")?.Elements();
                    if (definitions == null)
                        return;
                    // A definition without a Name attribute throws here. The exception is logged,
                    // and only the lists added up to that point remain.
                    var z = definitions.Where(x => x.Attribute("Name").Value.Contains("Tally"));
                    if (z == null)
                        return;

                    z.ForEach(dd=> {
                        if(dd!= null)
                        {
                            var fts = dd.Elements(fxl + "Attributes");
                            if (fts == null)
                                return;
                            var yy = fts.Elements(fxl + "ListAttribute");
                            if (yy == null)
                                return;
                            yy.ForEach(list=> {
                                // Names are lower-cased to match the header lookup. When two
                                // definitions share a list name, the first one seen is kept.
                                var listName = list?.Attribute("Name")?.Value?.ToLowerInvariant();
                                if (listName != null && !fxlTallyList.ContainsKey(listName))
                                    fxlTallyList.Add(listName, list?.Elements(fxl + "ListItems")?.Elements(fxl + "Item")?.ToList()?.Select(x=>x.Value)?.ToList());
                            });
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to load feature coding information from fxl file for add new joint", ex);
            }
        }
    }
}
