/*
 * Exposes the pipeline project-setup options as bindable properties for alignment, corridor
 * limits, pipe cover and exclusion zones, and most of them read and write straight through to the
 * option objects on ViewParam. ViewParam must therefore be assigned before any binding reads a
 * property. Lengths are stored as metre doubles and shown as Length values, with NaN meaning "no
 * value", and the setters range-check through Validate, which throws. The colour choices are built
 * in the constructor, and Initialize later matches them against the stored colours. Choosing the
 * code-based cover method, or dropping a new cover file, reloads a CSV preview table, pulling the
 * file from the project store if it is not on disk.
 */
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Seltevel.OtherAPIs;
using Seltevel.UserControls;
using Seltevel.Utils;
using Fusion;
using Fusion.Formatting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using FenraLor.Pipelines.API;

namespace Seltevel.ProjectSetup.Pipelines
{
    public class PipelineOptionsViewModel : ProjectSetupBaseViewModel
    {
        /// <summary>
        /// Returned by the Length getters when the stored option is null; the setters also treat
        /// NaN as an empty entry that skips validation.
        /// </summary>
        private static readonly Length NullLength = new Length(double.NaN);
        /// <summary>
        /// Choice shown in the UI for the bool UseLastMeasuredGroundPoint option: LastPointInJob
        /// maps to true and ClosestPoint to false.
        /// </summary>
        public enum GroundPoints
        {
            ClosestPoint,
            LastPointInJob
        }

        public PipelineOptionsViewModel(Seltevel.Common.IApplicationState applicationState,
            IAttributesClient attributesClient, Seltevel.Common.ILogger logger, ITodoSync todoSync,
            IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient)
            : base(
                  applicationState,
                  attributesClient,
                  logger,
                  todoSync,
                  fileSync,
                  localJobConverterClient,
                  remoteJobConverterClient,
                  coordinatesAPIClient
            )
        {
            // Built here, before Initialize runs, so that DoInit has a list to search when
            // matching the stored colours.
            DisplayColors = GetDisplayColors();
        }

        /// <summary>
        /// Holds the option objects that every property below reads and writes; nothing is copied
        /// into this view model.
        /// </summary>
        public PipelineOptionsViewParameter ViewParam { get; set; }

        private IList<ColorItem> _displayColors;
        public IList<ColorItem> DisplayColors
        {
            get
            {
                return _displayColors;
            }

            set
            {
                SetValue(ref _displayColors, value);
            }
        }

        /// <summary>
        /// Builds a new drop parameter on every get, showing only the file name. The handler stores
        /// the full path and the name, then raises a change so the binding fetches a fresh instance
        /// showing the new name; for example, dropping C:\data\route.rxl stores that path and
        /// "route.rxl".
        /// </summary>
        public FileDropViewParameter AlignmentFileViewParam
        {
            get
            {
                var fileDropViewParam = new FileDropViewParameter();
                fileDropViewParam.Caption = "Drop alignment file here, or";
                fileDropViewParam.FileTypes = new[] { new FileType("Alignment file", "rxl") };
                fileDropViewParam.FilePath = Path.GetFileName(ViewParam.AlignmentOptions.AlignmentFileName);
                fileDropViewParam.FileChanged += (_) =>
                {
                    ViewParam.AlignmentOptions.AlignmentFilePath = _;
                    ViewParam.AlignmentOptions.AlignmentFileName = Path.GetFileName(_);

                    RaisePropertyChanged(nameof(AlignmentFileViewParam));
                };
                return fileDropViewParam;
            }
        }

        public bool? UseSlopeStationing
        {
            get
            {
                return ViewParam.AlignmentOptions.UseSlopeStationing;
            }
            set
            {
                ViewParam.AlignmentOptions.UseSlopeStationing = value;
            }
        }

        public CorridorLimits SelectedCorridorLimit
        {
            get
            {
                // Any stored value other than the default is reported as Polygon, so this getter
                // only ever yields the default or Polygon.
                return ViewParam.AlignmentOptions.CorridorLimits == default(CorridorLimits) ? default(CorridorLimits) : CorridorLimits.Polygon;
            }
            set
            {
                ViewParam.AlignmentOptions.CorridorLimits = value;

                RaisePropertyChanged(nameof(SelectedCorridorLimit));
                // IsCorridorLimitPolygon is computed from the same stored value, so it must be
                // refreshed along with the selection.
                RaisePropertyChanged(nameof(IsCorridorLimitPolygon));
            }
        }

        public bool IsCorridorLimitPolygon => ViewParam.AlignmentOptions.CorridorLimits.Equals(CorridorLimits.Polygon);

        /// <summary>
        /// The value is stored in metres and converted back to a Length on read, with null shown as
        /// NaN; for example, entering 5 ft stores 1.524.
        /// </summary>
        public Length LeftAlignmentOffset
        {
            get { return ViewParam.AlignmentOptions.CorridorWidthLeft != null ? Length.From(ViewParam.AlignmentOptions.CorridorWidthLeft.Value, LengthUnit.Metre) : NullLength; }
            set
            {
                // Validate throws before the assignment, so an out-of-range entry leaves the
                // stored width unchanged, while NaN passes and is stored as NaN rather than null.
                Validate(value, Length.From(0, LengthUnit.Metre), Length.From(10000, LengthUnit.Metre));
                ViewParam.AlignmentOptions.CorridorWidthLeft = Length.IsNaN(value) ? double.NaN : value.To(LengthUnit.Metre);
                RaisePropertyChanged(nameof(LeftAlignmentOffset));
            }
        }

        /// <summary>
        /// Mirrors LeftAlignmentOffset for the right-hand corridor width, with the same 0 to 10000
        /// m range.
        /// </summary>
        public Length RightAlignmentOffset
        {
            get { return ViewParam.AlignmentOptions.CorridorWidthRight != null ? Length.From(ViewParam.AlignmentOptions.CorridorWidthRight.Value, LengthUnit.Metre) : NullLength; }
            set
            {
                Validate(value, Length.From(0, LengthUnit.Metre), Length.From(10000, LengthUnit.Metre));
                ViewParam.AlignmentOptions.CorridorWidthRight = Length.IsNaN(value) ? double.NaN : value.To(LengthUnit.Metre);
                RaisePropertyChanged(nameof(RightAlignmentOffset));
            }
        }

        /// <summary>
        /// Writes straight through to the option, and the setter raises no change notification.
        /// </summary>
        public bool? IsAlignmentActive
        {
            get
            {
                return ViewParam.AlignmentOptions.UseAlignment;
            }

            set
            {
                ViewParam.AlignmentOptions.UseAlignment = value;
            }
        }

        private ColorItem _selectedAlignmentMapColor;
        /// <summary>
        /// The backing field is always updated, but the option and the notification change only
        /// when the item's Name parses as a DisplayColors member. A null item gives a null name,
        /// TryParse fails, and the stored colour is kept.
        /// </summary>
        public ColorItem SelectedAlignmentMapColor
        {
            get
            {
                return _selectedAlignmentMapColor;
            }

            set
            {
                _selectedAlignmentMapColor = value;

                if (Enum.TryParse(_selectedAlignmentMapColor?.Name, out DisplayColors color))
                {
                    ViewParam.AlignmentOptions.DisplayColor = color;
                    RaisePropertyChanged(nameof(SelectedAlignmentMapColor));
                }
            }
        }

        /// <summary>
        /// Same pattern as the alignment file, but it accepts xml, dxf or shp and sets the corridor
        /// polygon path and name.
        /// </summary>
        public FileDropViewParameter PolygonFileViewParam
        {
            get
            {
                var fileDropViewParam = new FileDropViewParameter();
                fileDropViewParam.Caption = "Drop polygon/corridor file here, or";
                fileDropViewParam.FileTypes = new[] { new FileType("Polygon file", "xml", "dxf", "shp") };
                fileDropViewParam.FilePath = Path.GetFileName(ViewParam.AlignmentOptions.CorridorLimitsPolygonFileName);
                fileDropViewParam.FileChanged += (_) =>
                {
                    ViewParam.AlignmentOptions.CorridorFilePath = _;
                    ViewParam.AlignmentOptions.CorridorLimitsPolygonFileName = Path.GetFileName(_);

                    RaisePropertyChanged(nameof(PolygonFileViewParam));
                };
                return fileDropViewParam;
            }
        }

        public bool? ComputePipeCover
        {
            get
            {
                return ViewParam.ComputeCoverOptions.ComputeCover;
            }

            set
            {
                ViewParam.ComputeCoverOptions.ComputeCover = value;
            }
        }

        public ComputeCoverMethod SelectedComputeCoverMethod
        {
            get
            {
                // A null method is shown as GroundPoint without being written back to the options.
                return ViewParam.ComputeCoverOptions.Method != null ? ViewParam.ComputeCoverOptions.Method.Value : ComputeCoverMethod.GroundPoint;
            }
            set
            {
                ViewParam.ComputeCoverOptions.Method = value;

                RaisePropertyChanged(nameof(SelectedComputeCoverMethod));
            }
        }

        public GroundPoints SelectedGroundPoint
        {
            get
            {
                // Both null and false read as ClosestPoint.
                return (ViewParam.ComputeCoverOptions.UseLastMeasuredGroundPoint == true) ? GroundPoints.LastPointInJob : GroundPoints.ClosestPoint;
            }
            set
            {
                ViewParam.ComputeCoverOptions.UseLastMeasuredGroundPoint = (value == GroundPoints.LastPointInJob);

                RaisePropertyChanged(nameof(SelectedGroundPoint));
            }
        }

        /// <summary>
        /// Same drop pattern for the ttm surface model used by cover computation.
        /// </summary>
        public FileDropViewParameter SurfaceFileViewParam
        {
            get
            {
                var fileDropViewParam = new FileDropViewParameter();
                fileDropViewParam.Caption = "Drop surface file here, or";
                fileDropViewParam.FileTypes = new[] { new FileType("Surface file", "ttm") };
                fileDropViewParam.FilePath = Path.GetFileName(ViewParam.ComputeCoverOptions.SurfaceModelFileName);
                fileDropViewParam.FileChanged += (_) =>
                {
                    ViewParam.ComputeCoverOptions.SurfaceFilePath = _;
                    ViewParam.ComputeCoverOptions.SurfaceModelFileName = Path.GetFileName(_);

                    RaisePropertyChanged(nameof(SurfaceFileViewParam));
                };
                return fileDropViewParam;
            }
        }

        public IList<string> FeatureDefinitionCodes
        {
            get
            {
                // Produces a new list of the feature-code keys on each read, or null when
                // FeatureCodes is null; no change is raised if the codes change.
                return ViewParam.FeatureCodes?.Select(p => p.Key).ToList();
            }
        }

        public string GroundPointFeatureCode
        {
            get { return ViewParam.ComputeCoverOptions.GroundPointCode; }

            set
            {
                ViewParam.ComputeCoverOptions.GroundPointCode = value;
                RaisePropertyChanged(nameof(GroundPointFeatureCode));
            }
        }

        public MinimumCoverDefinitionMethod SelectedMinimumCoverDefinitionMethod
        {
            get
            {
                // A null method is shown as CodeBased, but both Is… flags below compare the stored
                // value, so both stay false until a method is actually stored.
                return ViewParam.ComputeCoverOptions.MinimumCoverDefinitionMethod != null ? ViewParam.ComputeCoverOptions.MinimumCoverDefinitionMethod.Value : MinimumCoverDefinitionMethod.CodeBased;
            }
            set
            {
                ViewParam.ComputeCoverOptions.MinimumCoverDefinitionMethod = value;

                // Raises all three names at once, because the two visibility flags depend on this
                // value.
                RaisePropertyChanged(nameof(SelectedMinimumCoverDefinitionMethod), nameof(IsCoverDefMethodCsvFile), nameof(IsCoverDefMethodFixedDepth));
                // Rebuilds the preview: for CodeBased it reloads the CSV, and for any other method
                // it leaves the table null.
                SetComputeCoverDataTable();
            }
        }

        public bool IsCoverDefMethodCsvFile => ViewParam.ComputeCoverOptions.MinimumCoverDefinitionMethod == MinimumCoverDefinitionMethod.CodeBased;

        public bool IsCoverDefMethodFixedDepth => ViewParam.ComputeCoverOptions.MinimumCoverDefinitionMethod == MinimumCoverDefinitionMethod.FixedDepth;

        /// <summary>
        /// Minimum pipe cover used by the fixed-depth method, stored in metres with the same NaN
        /// and range rules as the corridor widths.
        /// </summary>
        public Length FixedDepth
        {
            get
            {
                return ViewParam.ComputeCoverOptions.MinimumPipeCover != null ? Length.From(ViewParam.ComputeCoverOptions.MinimumPipeCover.Value, LengthUnit.Metre) : NullLength;
            }

            set
            {
                Validate(value, Length.From(0, LengthUnit.Metre), Length.From(10000, LengthUnit.Metre));
                ViewParam.ComputeCoverOptions.MinimumPipeCover = Length.IsNaN(value) ? double.NaN : value.To(LengthUnit.Metre);

                RaisePropertyChanged(nameof(FixedDepth));
            }
        }

        /// <summary>
        /// Accepts only csv. Besides storing the path and name, it rebuilds the preview table so
        /// the grid shows the new file's contents.
        /// </summary>
        public FileDropViewParameter CoverFileViewParam
        {
            get
            {
                var fileDropViewParam = new FileDropViewParameter();
                fileDropViewParam.Caption = "Drop cover file here, or";
                fileDropViewParam.FileTypes = new[] { new FileType("Cover file", "csv") };
                fileDropViewParam.FilePath = Path.GetFileName(ViewParam.ComputeCoverOptions.MinimumCoverDefinitionFile);
                fileDropViewParam.FileChanged += (_) =>
                {
                    ViewParam.ComputeCoverOptions.CoverFilePath = _;
                    ViewParam.ComputeCoverOptions.MinimumCoverDefinitionFile = Path.GetFileName(_);

                    RaisePropertyChanged(nameof(CoverFileViewParam));
                    SetComputeCoverDataTable();
                };
                return fileDropViewParam;
            }
        }

        /// <summary>
        /// Largest allowed distance between the pipeline and a ground point, stored in metres and
        /// checked against 0 to 10000 m.
        /// </summary>
        public Length MaximumGroundPointDistance
        {
            get
            {
                return ViewParam.ComputeCoverOptions.MaximumPipelineToGroundPointDistance != null ? Length.From(ViewParam.ComputeCoverOptions.MaximumPipelineToGroundPointDistance.Value, LengthUnit.Metre) : NullLength;
            }
            set
            {
                Validate(value, Length.From(0, LengthUnit.Metre), Length.From(10000, LengthUnit.Metre));
                ViewParam.ComputeCoverOptions.MaximumPipelineToGroundPointDistance = Length.IsNaN(value) ? double.NaN : value.To(LengthUnit.Metre);

                RaisePropertyChanged(nameof(MaximumGroundPointDistance));
            }
        }

        /// <summary>
        /// Filled only by SetComputeCoverDataTable, which raises the change notification itself;
        /// assigning it from outside notifies nothing.
        /// </summary>
        public System.Data.DataTable ComputeCoverDataTable { get; set; }

        /// <summary>
        /// Same drop pattern for the exclusion-zone polygon, accepting xml, dxf or shp.
        /// </summary>
        public FileDropViewParameter ExclusionZoneFileViewParam
        {
            get
            {
                var fileDropViewParam = new FileDropViewParameter();
                fileDropViewParam.Caption = "Drop exclusion zone file here, or";
                fileDropViewParam.FileTypes = new[] { new FileType("Exclusion zone file", "xml", "dxf", "shp") };
                fileDropViewParam.FilePath = Path.GetFileName(ViewParam.ExclusionZoneOptions.ExclusionZoneFile);
                fileDropViewParam.FileChanged += (_) =>
                {
                    ViewParam.ExclusionZoneOptions.ExclusionZoneFilePath = _;
                    ViewParam.ExclusionZoneOptions.ExclusionZoneFile = Path.GetFileName(_);

                    RaisePropertyChanged(nameof(ExclusionZoneFileViewParam));
                };
                return fileDropViewParam;
            }
        }

        public bool? IsExclusionZoneActive
        {
            get
            {
                return ViewParam.ExclusionZoneOptions.UseExclusionZone;
            }

            set
            {
                ViewParam.ExclusionZoneOptions.UseExclusionZone = value;
            }
        }

        private ColorItem _selectedExclusionZoneColor;
        /// <summary>
        /// Same parse-then-store rule as SelectedAlignmentMapColor, applied to the exclusion-zone
        /// colour.
        /// </summary>
        public ColorItem SelectedExclusionZoneColor
        {
            get
            {
                return _selectedExclusionZoneColor;
            }

            set
            {
                _selectedExclusionZoneColor = value;

                if (Enum.TryParse(_selectedExclusionZoneColor?.Name, out DisplayColors color))
                {
                    ViewParam.ExclusionZoneOptions.DisplayColor = color;
                    RaisePropertyChanged(nameof(SelectedExclusionZoneColor));
                }
            }
        }

        public bool? IsRecordZoneEntryAndExit
        {
            get
            {
                return ViewParam.ExclusionZoneOptions.RecordZoneEntryAndExit;
            }

            set
            {
                ViewParam.ExclusionZoneOptions.RecordZoneEntryAndExit = value;
            }
        }

        /// <summary>
        /// Creates a new formatter on each read just to obtain the symbols that Validate uses with
        /// DistanceFormatter to build its messages.
        /// </summary>
        public UnitSymbols DistanceSymbols => new JobQuantityFormatters().DistanceSymbols;
        public IQuantityFormatter DistanceFormatter => ViewParam.DistanceFormatter;

        /// <summary>
        /// DoInit runs on the thread pool and is not awaited, and its faults are only logged, so
        /// the colour selections may be set after Initialize returns.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            Task.Run(async () =>
            {
                await DoInit()
                    .ContinueWith(t => t.LogErrors(logger, "TallyingOptionsViewModel.Initialize fault"));
            });
        }

        private Task DoInit()
        {
            // Assigns the backing fields directly, bypassing the setters, so nothing is written
            // back to the options and no change is raised. SingleOrDefault gives null when no item
            // matches and throws if more than one does.
            _selectedAlignmentMapColor = DisplayColors.SingleOrDefault(cc => cc.APIColor == ViewParam?.AlignmentOptions?.DisplayColor);
            _selectedExclusionZoneColor = DisplayColors.SingleOrDefault(cc => cc.APIColor == ViewParam?.ExclusionZoneOptions?.DisplayColor);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates one ColorItem per DisplayColors member by passing the member's name to the WPF
        /// ColorConverter, so every member name must be a colour name WPF recognises or the
        /// conversion throws.
        /// </summary>
        private IList<ColorItem> GetDisplayColors()
        {
            List<ColorItem> displayColors = new List<ColorItem>();
            foreach (DisplayColors value in Enum.GetValues(typeof(DisplayColors)))
            {
                var name = value.ToString();
                displayColors.Add(new ColorItem(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(name), name, value));
            }
            return displayColors;
        }

        /// <summary>
        /// async void, so callers cannot await it. It clears the table, loads a preview only for
        /// the code-based method, logs and nulls the table on any exception, and finally raises the
        /// change on the UI thread.
        /// </summary>
        private async void SetComputeCoverDataTable()
        {
            ComputeCoverDataTable = null;

            try
            {
                if (IsCoverDefMethodCsvFile)
                {
                    var filePath = ViewParam.ComputeCoverOptions.CoverFilePath;

                    // A path not found on disk is looked up in the project store; an empty result
                    // makes the next check skip loading.
                    if (File.Exists(filePath) == false)
                    {
                        // if backend, file may be in the store, pull from there
                        filePath = await LoadFileFromStore(filePath);
                    }

                    // An empty path leaves the table null, and the grid is then cleared by the
                    // notification below.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        ComputeCoverDataTable = new System.Data.DataTable();
                        var lines = File.ReadAllLines(filePath);
                        if (lines != null && lines.Length > 0)
                        {
                            // columns
                            ComputeCoverDataTable.Columns.AddRange(lines.First().Split(',').Select(h => new System.Data.DataColumn(h)).ToArray());
                        }

                        if (lines != null && lines.Length > 1)
                        {
                            foreach (var l in lines.Skip(1).Take(100))
                            {
                                // Add the first 100 rows to the data table for display
                                ComputeCoverDataTable.LoadDataRow(l.Split(',').ToArray(), true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ComputeCoverDataTable = null;
                logger.Error("PipelineOptionsViewModel.SetComputeCoverDataTable fault", ex);
            }

            // Invoke runs the notification on the UI thread and blocks until it has run, because
            // the await above may resume on another thread.
            App.Current.Dispatcher.Invoke(() =>
            {
                RaisePropertyChanged(nameof(ComputeCoverDataTable));
            });
        }

        /// <summary>
        /// Looks up the given string against store entries of type "File" by Name, ignoring case,
        /// and returns a local content path or an empty string. More than one match makes
        /// SingleOrDefault throw, which SetComputeCoverDataTable's catch handles.
        /// </summary>
        private async Task<string> LoadFileFromStore(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                using (var store = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
                {
                    var storeFile = store.Files
                        .Where(ff => ff.Type == "File" && ff.Name != null && ff.Name.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                        .SingleOrDefault();

                    if (storeFile != null)
                    {
                        var path_on_local_machine = storeFile.GetContentPath();

                        var state = store.GetState(storeFile);

                        // Deleted or Unknown entries are not pulled, but an existing cached copy
                        // at the content path can still be returned.
                        if (state == Brimeto.Connect.Data.EntityState.Deleted || state == Brimeto.Connect.Data.EntityState.Unknown)
                        {
                            storeFile = null;
                        }

                        await PullLocalFile(path_on_local_machine, storeFile);

                        if (storeFile != null)
                        {
                            // The content path is read again after the pull.
                            path_on_local_machine = storeFile.GetContentPath();
                        }

                        if (File.Exists(path_on_local_machine))
                        {
                            // this is a file in the store
                            return path_on_local_machine;
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Downloads content only when nothing exists at the local path and a store entry was
        /// given; the Progress object is disposed once the pull finishes.
        /// </summary>
        private async Task PullLocalFile(string pathOnLocalMachine, LocalFile storeFile)
        {
            if (!File.Exists(pathOnLocalMachine))
            {
                using (var p = new Progress())
                {
                    if (storeFile != null)
                        await fileSync.PullContentAsync(Host, storeFile.Id, p);
                }
            }
        }

        /// <summary>
        /// NaN is accepted as "no value". The bounds are inclusive, so 10000 m passes and 10000.1 m
        /// throws, and the message shows both bounds in the user's distance units.
        /// </summary>
        private void Validate(Length value, Length min, Length max)
        {
            if (Length.IsNaN(value))
            {
                return;
            }

            if (value < min || value > max)
            {
                var minStr = DistanceFormatter.ToString(min, DistanceSymbols);
                var maxStr = DistanceFormatter.ToString(max, DistanceSymbols);

                throw new ArgumentException($"Please enter a valid value in the range {minStr}..{maxStr}");
            }
        }
    }
}
