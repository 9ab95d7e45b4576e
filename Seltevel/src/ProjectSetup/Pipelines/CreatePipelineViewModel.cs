/*
 * Drives a dialog that either starts a new pipeline from a tally CSV or adds another tally CSV to
 * an existing pipeline, with IsAddNewTally choosing the mode. A dropped file goes through
 * LoadTallyFile, which fills the headings, joints and grid and suggests a name, while
 * LoadTallyFile and the Name setter keep NameError and CanCreate current. Create then either
 * closes with tallying options built from the loaded joints, or uploads the file to the tally
 * inbox and closes with the pipeline overview. The caller sets IsAddNewTally, and PipelineOverview
 * for the add mode, before Create runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CsvHelper;
using FenraLor.Pipelines.API;
using Fusion;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Pipelines;
using Seltevel.UserControls;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// Makes a pipeline from its first tally file ("Pipelines.CreatePipeline", closing with the tallying options), or adds a
    /// new tally file to a pipeline's tally file inbox ("Pipelines.AddNewTally", closing with the pipeline).
    /// </summary>
    public class CreatePipelineViewModel : ProjectBaseViewModel
    {
        public const string TallyFileInbox = "Pipelines/Tally File Inbox";

        private string name;
        /// <summary>
        /// Path of the last tally file read; it stays null while none is loaded, which keeps
        /// CanCreate false.
        /// </summary>
        private string tallyFilePath;
        private Progress progress;

        public CreatePipelineViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger, ITodoSync todoSync,
            IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient,
            ICoordinatesApiClient coordinatesAPIClient)
            : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            // The drop area offers CSV files only, and each file change goes straight to
            // LoadTallyFile.
            TallyFileViewParam = new FileDropViewParameter
            {
                Caption = "Drop the tally file here, or",
                FileTypes = new[] { new FileType("Tally file", "csv") },
            };
            TallyFileViewParam.FileChanged += LoadTallyFile;
        }

        public IEnumerable<string> ExistingPipelineNames { get; set; } = Enumerable.Empty<string>();

        public PipelineOverview PipelineOverview { get; set; }

        public bool IsAddNewTally { get; set; }

        public FileDropViewParameter TallyFileViewParam { get; }

        /// <summary>
        /// Gets or sets the name of the new pipeline, or of the new tally.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                SetValue(ref name, value);
                // NameError and CanCreate both depend on Name, so their bindings are told to read
                // them again.
                RaisePropertyChanged(nameof(NameError), nameof(CanCreate));
            }
        }

        /// <summary>
        /// Only a new pipeline's name must be unique: the trimmed name is compared ignoring case,
        /// so " north " clashes with an existing "North".
        /// </summary>
        public string NameError => !IsAddNewTally && ExistingPipelineNames.Contains(Name?.Trim(), StringComparer.InvariantCultureIgnoreCase)
            ? "A pipeline of this name exists already."
            : null;

        public string[] ColumnHeaders { get; private set; } = new string[0];

        public string UniqueIdColumn { get; set; }

        public IList<Joint> Joints { get; private set; } = new List<Joint>();

        public DataView TallyData { get; private set; }

        public Progress Progress
        {
            get { return progress; }
            set { SetValue(ref progress, value); }
        }

        /// <summary>
        /// Add mode needs only a name and a loaded file; a new pipeline also needs a unique ID
        /// column, which LoadTallyFile sets to the first heading.
        /// </summary>
        public bool CanCreate => !string.IsNullOrWhiteSpace(Name) && NameError == null && tallyFilePath != null && (IsAddNewTally || !string.IsNullOrEmpty(UniqueIdColumn));

        public DragDropEffects DoDragOver(DragEventArgs e)
        {
            var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            // Allows a copy only when exactly one file is dragged and its lowercased extension is
            // among the configured merge extensions.
            return paths?.Length == 1 && Config.MergeFileExtensions.Contains(Path.GetExtension(paths[0]).ToLowerInvariant())
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        /// <summary>
        /// Reads the tally file: its first line holds the column headings, each other line a joint.
        /// </summary>
        public void LoadTallyFile(string filePath)
        {
            // State is reset first, so a missing or empty path leaves no file, no joints and an
            // empty table.
            tallyFilePath = null;
            Joints = new List<Joint>();
            var table = new DataTable();
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                using (var reader = new StreamReader(filePath))
                using (var parser = new CsvParser(reader))
                {
                    // The first CSV record becomes the headings; an empty file gives no headings
                    // and no rows.
                    ColumnHeaders = parser.Read() ?? new string[0];
                    ColumnHeaders.ForEach(header => table.Columns.Add(header));
                    var ordinal = 0;
                    for (var fields = parser.Read(); fields != null; fields = parser.Read())
                    {
                        // A joint keeps all its fields and its zero-based row index, while the
                        // grid row is cut to the heading count: five fields under three headings
                        // show three but stay five in the joint.
                        Joints.Add(new Joint { Ordinal = ordinal++, TallyFields = fields });
                        table.Rows.Add(fields.Take(table.Columns.Count).Cast<object>().ToArray());
                    }
                }

                tallyFilePath = filePath;
                // A name the user typed is kept; only when none is set does the file name become
                // the suggestion, so "Day2.csv" gives "Day2".
                Name = Name ?? Path.GetFileNameWithoutExtension(filePath);
                UniqueIdColumn = ColumnHeaders.FirstOrDefault();
            }

            TallyData = table.DefaultView;
            // These properties raise no notice of their own, so all of them are raised here.
            RaisePropertyChanged(nameof(ColumnHeaders), nameof(UniqueIdColumn), nameof(Joints), nameof(TallyData), nameof(CanCreate));
        }

        [CommandHandler]
        public async Task Create(object parameter)
        {
            if (!CanCreate)
            {
                return;
            }

            // A new pipeline is not made here: the window returns tallying options that name the
            // first tally with the trimmed name plus the file's extension, so " Line A " and
            // "tally.csv" give "Line A.csv".
            if (!IsAddNewTally)
            {
                Window.Close(new TallyingOptionsX
                {
                    InitialTallyFileName = Name.Trim() + Path.GetExtension(tallyFilePath),
                    ColumnHeaders = ColumnHeaders,
                    UniqueIdColumn = UniqueIdColumn,
                    TallyFileContent = Joints,
                });
                return;
            }

            try
            {
                // Progress is disposed when the using block ends and set to null in finally, so
                // the progress display ends on success, failure and exception.
                using (Progress = new Progress())
                {
                    Progress.Report("Adding the tally file...");
                    // The upload name joins pipeline and tally names: pipeline "North", name
                    // "Day2" and "x.csv" give "North_Day2.csv".
                    var inboxName = $"{PipelineOverview.Name}_{Name.Trim()}{Path.GetExtension(tallyFilePath)}";
                    var result = await AddOrUpdateFiles(Progress, new[] { new TaggedFile { Name = inboxName, FilePath = tallyFilePath } }, TallyFileInbox);
                    // Any failed file stops the close and shows a message, leaving the dialog
                    // open.
                    if (result.FailedFiles?.Any() == true)
                    {
                        Host.UI.ShowMessageDialog("The tally file could not be added to the pipeline.", "Add tally", "Geometry.Alert");
                        return;
                    }
                }
                Window.Close(PipelineOverview);
            }
            catch (Exception ex)
            {
                // An exception is logged, not shown, and the window stays open.
                aot.Error("Failed to add a tally file to the pipeline", ex);
            }
            finally
            {
                Progress = null;
            }
        }

        [CommandHandler]
        public void Cancel(object parameter)
        {
            Window.Close();
        }
    }
}
