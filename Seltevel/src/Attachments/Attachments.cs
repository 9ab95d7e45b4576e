using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fusion;
using Fusion.Commands;
using Fusion.Services;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.ProjectSetup;
using Seltevel.Utils;

namespace Seltevel.Attachments
{
    /// <summary>
    /// A set of helper extensions to make Seltevel code cleaner.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// A mapping for file status to geometry name.
        /// </summary>
        private static readonly Dictionary<LocalFileStatus, string> FileStatusGeometries =
            new Dictionary<LocalFileStatus, string>
            {
                {LocalFileStatus.Conflict, "Geometry.ConflictingFile"},
                {LocalFileStatus.Pull, "Geometry.DownloadFile"},
                {LocalFileStatus.Push, "Geometry.UploadFile"},
                {LocalFileStatus.EvictedAndDeleted, "Geometry.DeletedFile"},
                {LocalFileStatus.Current, "Geometry.CurrentFile"},
                {LocalFileStatus.EvictedAndCurrent, "Geometry.CurrentFile"},
            };

        /// <summary>
        ///  A mapping for file status tooltips.
        /// </summary>
        private static readonly Dictionary<LocalFileStatus, string> FileStatusTooltips =
            new Dictionary<LocalFileStatus, string>
            {
                {LocalFileStatus.Conflict, "FileTree.Conflict.Tooltip"},
                {LocalFileStatus.Pull, "FileTree.Pull.Tooltip"},
                {LocalFileStatus.Push, "FileTree.Push.Tooltip"},
                {LocalFileStatus.EvictedAndDeleted, "FileTree.Deleted.Tooltip"},
                {LocalFileStatus.Current, "FileTree.Current.Tooltip"},
                {LocalFileStatus.EvictedAndCurrent, "FileTree.Current.Tooltip"},
            };

        /// <summary>
        /// Get the geometry key for a specific file status.
        /// </summary>
        /// <param name="status">The file status.</param>
        /// <returns>The geometry key.</returns>
        public static string GetGeometryName(this LocalFileStatus status)
        {
            // Statuses missing from the table, such as Unknown, fall back to a question-mark
            // geometry rather than throwing a KeyNotFoundException.
            if (!FileStatusGeometries.ContainsKey(status))
            {
                return "Geometry.Question";
            }

            return FileStatusGeometries[status];
        }

        /// <summary>
        /// Get the tooltip key for a specific file status.
        /// </summary>
        /// <param name="status">The file status.</param>
        /// <returns>The tooltip key.</returns>
        public static string GetTooltip(this LocalFileStatus status)
        {
            if (!FileStatusTooltips.ContainsKey(status))
            {
                // Any status without an entry in the tooltip table gets this generic
                // unknown-status key.
                return "FileTree.UnknownStatus.Tooltip";
            }

            return FileStatusTooltips[status];
        }

        /// <summary>
        /// Get the collection of attachments or an empty one
        /// </summary>
        /// <param name="e">The todo item owning the attachments.</param>
        /// <param name="storagePath">The storage path.</param>
        /// <returns></returns>
        public static IEnumerable<AttachmentDescriptor> GetAttachedFiles(this Todo e, string storagePath)
        {
            // The storage is disposed when this method returns, which is safe here because the
            // overload below materializes the list with ToList before the using block ends.
            using (var storage = new Storage(storagePath))
            {
                return e.GetAttachedFiles(storage);
            }
        }

        /// <summary>
        /// Get the collection of attachments or an empty one
        /// </summary>
        /// <param name="e">The todo item owning the attachments.</param>
        /// <returns></returns>
        public static IEnumerable<AttachmentDescriptor> GetAttachedFiles(this Todo e, IStorage storage)
        {
            // The null-conditional operator short-circuits the whole chain, so a null storage
            // returns null rather than an empty list. Deleted links and ids of zero or less are
            // dropped. Entries are then grouped by name and only the highest revision is kept,
            // with a null revision counted as 1. For example, "plan.pdf" at revisions 2 and 3 plus
            // "notes.txt" with no revision gives two results: plan.pdf revision 3 and notes.txt.
            return storage?.Attachments.GetTargets<LocalFile>(e)
                .Where(aa => !aa.IsDeleted && aa.Id > 0)
                .Select(entityDescriptor => new AttachmentDescriptor(storage, entityDescriptor))
                .GroupBy(aa => aa.EntityDescriptor.Name)
                .Select(grouping => grouping.MaxBy(groupItems => groupItems.LocalFile.Revision ?? 1L))
                .ToList();
        }

        /// <summary>
        /// Check if the specified storage contains a folder at a specified path. If not, then create new one.
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="conPath">For example "/BB/"</param>
        /// <param name="tocreate">If not found should it be created?</param>
        /// <param name="iscreated">If it already created or not</param>
        /// <returns></returns>
        public static LocalFile CreateOrFindFolder(this Storage storage, string conPath, bool tocreate, out bool iscreated)
        {
            LocalFile expectedFolder = null;
            iscreated = false;
            // Backslashes are normalized first, so "\BB\CC" and "/BB/CC/" are split the same way.
            conPath = conPath?.Replace('\\', '/');
            var parentFolder = storage?.Files.RootFolder;

            // Only the exact string "/" means the root folder; an empty string falls through to
            // the split and yields no segments, so it returns null.
            if (conPath == "/")
            {
                expectedFolder = parentFolder;
                return expectedFolder;
            }

            // RemoveEmptyEntries drops the leading, trailing and doubled slashes, so "/BB/CC/"
            // becomes ["BB", "CC"].
            var folders = conPath?.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);

            if (folders.Length > 0)
            {
                // Walks one segment per pass, starting at the root. If a segment is missing and
                // creation is off, parentFolder becomes null and the loop stops early, so the
                // method returns null.
                for (var i = 0; i < folders.Length && parentFolder != null; i++)
                {
                    // The children are copied with ToList before the search, and SingleOrDefault
                    // throws if more than one live child folder has the same name under this
                    // parent.
                    expectedFolder = parentFolder.Children.ToList().SingleOrDefault(ff =>
                        ff.IsFolder && !ff.IsDeleted && ff.Name == folders[i] && ff.ParentFolder.Id == parentFolder.Id);

                    if (tocreate && expectedFolder == null)
                    {
                        // The iscreated flag is set if any segment along the path had to be
                        // created, not only the last one.
                        expectedFolder = parentFolder.AddFolder(folders[i]);
                        iscreated = true;
                    }

                    parentFolder = expectedFolder;
                }

                // The folder found or created by the walk is looked up again in storage.Files by
                // its id and by the last path segment, and the method returns that storage entry.
                expectedFolder = expectedFolder == null ? null : storage?.Files.SingleOrDefault(ff =>
                    ff.IsFolder && !ff.IsDeleted && ff.Name == folders.LastOrDefault() &&
                    ff.Id == expectedFolder.Id);
            }

            return expectedFolder;
        }
    }

    /// <summary>
    /// Ui binding adapter for TC file.
    /// </summary>
    public class FileAttachment : BindingSource
    {
        /// <summary>
        /// Backing fields for the bindable properties below; each setter goes through SetValue,
        /// which drives the change notifications.
        /// </summary>
        private Progress progress;
        private LocalFileStatus status;
        private bool isAvailable;
        private bool renaming;
        private bool isHidden;
        private bool? isLinked;
        public bool IsSharedFile = false;
        private bool isTBCFile;
        private string name;

        /// <summary>
        /// The connect file path
        /// </summary>
        public string ConnectPath { get; set; } = @"\";

        /// <summary>
        /// The user can unlink this file
        /// </summary>
        public bool CanUnlink { get; set; } = true;

        /// <summary>
        /// The time of the last edit, in UTC.
        /// </summary>
        public DateTime EditUtc { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Constructor intended for Design tools only. Do not use.
        /// </summary>
        [Obsolete("For design time support only.")]
        public FileAttachment()
        {
            // A design-time item always shows as available, so the designer renders the normal
            // icon instead of the deleted-file one.
            IsAvailable = true;
        }

        public FileAttachment(LocalFile localFile)
        {
            if (localFile == null) {
                throw new ArgumentNullException(nameof(localFile));
            }

            // The file is marked available before Status is assigned. An EvictedAndDeleted status
            // then clears the flag through the Status setter.
            IsAvailable = true;
            this.Id = localFile.Id;
            // Name is set while Path is still null, so Extension is null and the name is taken
            // unchanged, without forcing an extension.
            this.Name = localFile.Name;
            this.Path = localFile.GetContentPath();
            this.ConnectPath = localFile.GetFullPath();
            this.Status = localFile.GetStatus();
            FileModifiedUtc = localFile.Modified.UtcDateTime;
            FileSize = localFile.Size;
            Hash = localFile.Hash;
        }

        public FileAttachment(ConnectFiles localFile)
        {
            if (localFile == null) {
                throw new ArgumentNullException(nameof(localFile));
            }

            IsAvailable = true;
            this.Id = localFile.ID;
            this.Name = localFile.DisplayName;
            this.Path = localFile.ContentPath;
            this.ConnectPath = localFile.Path;
            this.Status = localFile.Status;
            FileModifiedUtc = localFile.FileModifiedUtc;
            FileSize = localFile.FileSize;
            Hash = localFile.Hash;
            // Only this constructor gives IsLinked a value. Every other constructor leaves it
            // null, and ToggleLinked then treats the file as not linkable.
            IsLinked = localFile.IsLinkable;
        }

        public FileAttachment(FileVersion fileVersion) {
            if (fileVersion == null) {
                throw new ArgumentNullException(nameof(fileVersion));
            }

            IsAvailable = true;
            // The id is -1 because there is no local file record behind a file version.
            this.Id = -1; // invalid id
            FileVersion = fileVersion;
            this.Name = fileVersion.Name;
            this.Path = fileVersion.GetContentPath();
            // Whether the file is current or still needs downloading depends only on whether its
            // content file exists on disk now.
            this.Status = File.Exists(Path) ? LocalFileStatus.Current : LocalFileStatus.Pull;
            FileModifiedUtc = fileVersion.Modified.UtcDateTime;
            FileSize = fileVersion.Size;
            Hash = fileVersion.Hash;
        }

        public FileAttachment(string name, string path)
        {
            this.Id = 0;
            this.Name = name;
            this.Path = path;
            // Status is Current whether or not the file exists, but IsAvailable stays false (its
            // default) when the path is missing, so the icon and tooltip show the file as deleted.
            this.Status = LocalFileStatus.Current;

            if (File.Exists(path))
            {
                IsAvailable = true;
                Status = LocalFileStatus.Current;
                FileModifiedUtc = File.GetLastWriteTimeUtc(path);
                FileSize = new FileInfo(path).Length;
                // The whole file is read to compute the hash, so building an item from a large
                // file costs a full read.
                using (var stream = GetStream())
                {
                    Hash = Seltevel.Utils.Hash.ComputeHash(stream);
                }
            }
            else
            {
                Hash = string.Empty;
            }
        }

        /// <summary>
        /// Uses the file name part of the path as the display name; for "C:\docs\a.pdf" the name is
        /// "a.pdf".
        /// </summary>
        public FileAttachment(string path) : this(System.IO.Path.GetFileName(path), path)
        {
        }

        public FileAttachment(Common.JobService.Response.JobAttachmentResponse response, bool isProjectFile = false)
        {
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            this.AttachmentId = response.AttachmentId;
            this.Name = response.FileName;
            this.DownloadUrl = response.DownloadUrl;
            this.Hash = response.Hash;
            this.IsProjectFile = isProjectFile;
            // A missing modified time becomes DateTime.MinValue rather than null.
            this.FileModifiedUtc = response.ModifiedDateTime.HasValue 
                ? response.ModifiedDateTime.Value : DateTime.MinValue;
            // Path holds a fixed label here, not a file system path, so File.Exists on it and
            // GetStream would not find a real file. IsAvailable is never set, so it stays false.
            this.Path = "Job service";
        }

        public bool IsProjectFile { get; set; }

        public bool? IsLinked {
            get { return isLinked; }
            set {
                // The edit time changes on every assignment, even when SetValue finds the value
                // unchanged.
                EditUtc = DateTime.UtcNow;
                SetValue(ref isLinked, value);
            }
        }
        
        public bool IsTBCFile {
            get { return isTBCFile; }
            set {
                SetValue(ref isTBCFile, value);
            }
        }

        public DateTime FileModifiedUtc { get; set; }

        /// <summary>
        /// Formats with the current culture after converting to local time, so the text depends on
        /// the machine's time zone and locale.
        /// </summary>
        public string FileModifiedLocal => FileModifiedUtc.ToLocalTime().ToString(CultureInfo.CurrentCulture);

        public string AttachmentId { get; set; }
        /// <summary>
        /// Gets or sets the download URL.
        /// </summary>
        /// <value>
        /// The download URL.
        /// </value>
        public string DownloadUrl { get; set; }

        public long FileSize { get; set; }

        public string Hash { get; set; }

        public string FormattedFileSize
        {
            get
            {
                // Any size under 1000 bytes, zero included, shows as "~1 KB", because {1} in the
                // interpolated string is the literal number 1.
                if (FileSize < 1000) {
                    return $@"~{1} KB";
                }

                if (FileSize < 1000000)
                {
                    // Kilobytes
                    var getKBytes = FileSize/(double) 1000d;
                    // Decimal units of 1000 are used, not 1024: 1,500,000 bytes gives 1.5 MB and
                    // 2,345 bytes gives 2.3 KB. The decimal separator follows the current culture.
                    return $@"{getKBytes:F1} KB";
                }

                if (FileSize < 1000000000)
                {
                    // Megabytes
                    var getMBytes = FileSize/(double) 1000000d;
                    return $@"{getMBytes:F1} MB";
                }

                // Gigabytes
                var getGBytes = FileSize/(double) 1000000000d;

                return $@"{getGBytes:F1} GB";
            }
        }

        /// <summary>
        /// The local file ID.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Gets the file version.
        /// </summary>
        public FileVersion FileVersion { get; private set; }

        /// <summary>
        /// The file name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // A null or empty value keeps the current name. If Path has an extension, the new
                // name is forced to end with it. With Path "C:\x\plan.DWG", setting "plan.txt"
                // gives "plan.dwg", while "plan.DWG" is kept as it is, because only the lowercase
                // forms are compared.
                var newValue = string.IsNullOrEmpty(value) ? name : value;
                if (!string.IsNullOrEmpty(Extension) && System.IO.Path.GetExtension(newValue)?.ToLowerInvariant() != Extension)
                {
                    newValue = System.IO.Path.GetFileNameWithoutExtension(newValue) + Extension;
                }

                // The edit time and the end of renaming are only recorded when the name actually
                // changes.
                if (SetValue(ref name, newValue))
                {
                    EditUtc = DateTime.UtcNow;
                    Renaming = false;
                }
            }
        }

        /// <summary>
        /// The file path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The extension is lowercased, so it can be compared with the lowercased extension in the
        /// Name setter.
        /// </summary>
        public string Extension => Path != null ? System.IO.Path.GetExtension(Path).ToLowerInvariant() : null;

        /// <summary>
        /// Progress indicator for this file.
        /// </summary>
        public Progress Progress
        {
            get { return progress; }
            set { SetValue(ref progress, value); }
        }

        public LocalFileStatus Status
        {
            get { return status; }
            set
            {
                if (SetValue(ref status, value))
                {
                    // Moving into EvictedAndDeleted also marks the file unavailable. No status
                    // moves it back to available, so only the IsAvailable setter can do that.
                    if (value == LocalFileStatus.EvictedAndDeleted)
                    {
                        IsAvailable = false;
                    }

                    EditUtc = DateTime.UtcNow;
                    // GeometryKey and Tooltip are computed from Status, so bindings to them are
                    // refreshed by hand here.
                    RaisePropertyChanged("GeometryKey", "Tooltip");
                }
            }
        }
        public string Tooltip
        {
            get
            {
                // Unavailability takes precedence over every status.
                if (!IsAvailable)
                {
                    return "This file cannot be found in the project or on the local file system!";
                }

                switch (Status)
                {
                    case LocalFileStatus.Unknown:
                    case LocalFileStatus.EvictedAndDeleted:
                        return "TC.FileStatus.DeletedRemotely.Details";
                    default:
                        // Every status other than Unknown and EvictedAndDeleted shows the Current
                        // tooltip key, including Pull, Push and Conflict.
                        return LocalFileStatus.Current.GetTooltip();
                }
            }
        }

        public string GeometryKey
        {
            get
            {
                if (!IsAvailable)
                {
                    return "Geometry.DeletedFile";
                }

                switch (Status)
                {
                    case LocalFileStatus.Current:
                    case LocalFileStatus.Pull:
                        // Only Current and Pull get their own geometry. Push and Conflict fall to
                        // the default branch and show the current-file geometry.
                        return Status.GetGeometryName();
                    case LocalFileStatus.Unknown:
                    case LocalFileStatus.EvictedAndDeleted:
                        return "Geometry.DeletedFile";
                    default:
                        return LocalFileStatus.Current.GetGeometryName();
                }
            }
        }

        /// <summary>
        /// If the file is available on the local file system or not.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
            set
            {
                SetValue(ref isAvailable, value);
                // The dependent properties are refreshed even when the value did not change.
                RaisePropertyChanged("GeometryKey", "Tooltip");
            }
        }

        /// <summary>
        /// If the file is hidden.
        /// </summary>
        public bool IsHidden
        {
            get { return isHidden; }
            set { SetValue(ref isHidden, value); }
        }

        /// <summary>
        /// If file is being renamed.
        /// </summary>
        public bool Renaming
        {
            get { return renaming; }
            set { SetValue(ref renaming, value); }
        }

        /// <summary>
        /// Replace existing file attachment with a new one.
        /// </summary>
        /// <param name="path">The new file attachment.</param>
        public void Replace(string path)
        {
            // Path has to be assigned before Name, so the Name setter's extension check uses the
            // new file's extension. Replacing "report.doc" with "C:\new\draft.PDF" gives
            // "report.pdf".
            Path = path;
            Name = System.IO.Path.GetFileNameWithoutExtension(Name) + System.IO.Path.GetExtension(path);
            Status = LocalFileStatus.Push;
            FileModifiedUtc = File.GetLastWriteTimeUtc(path);
            EditUtc = DateTime.UtcNow;
            FileSize = 0L;
            Hash = string.Empty;
            // The file starts as unavailable with zero size and an empty hash, and only gets real
            // values if the new path exists.
            IsAvailable = false;
            if (File.Exists(path))
            {
                IsAvailable = true;
                FileSize = new FileInfo(path).Length;
                using (var stream = GetStream())
                {
                    Hash = Seltevel.Utils.Hash.ComputeHash(stream);
                }
            }

            // If no transfer is running, a Progress is shown briefly. A background continuation
            // clears it after about 1.1 seconds to give a short visual cue of the change.
            if (Progress == null)
            {
                Progress = new Progress();
                Task.Run(async () => { await Task.Delay(1100); }).ContinueWith(t => Progress = null);
            }

            // update local attachments and todo extensions as well.
            RaisePropertyChanged("ALL", nameof(Extension), "FormattedFileSize", "UpdateLocal", "Hash");
        }

        /// <summary>
        /// Gets the file stream for this attachment.
        /// </summary>
        /// <returns>The file stream.</returns>
        public Stream GetStream()
        {
            // The caller owns the returned stream and must dispose it. It throws if Path does not
            // exist.
            return new FileStream(Path, FileMode.Open, FileAccess.Read);
        }

        public override bool Equals(object obj)
        {
            if (obj is FileAttachment other)
            {
                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // Two items are equal when their name, id and path all match, so two items made
                // from paths without a record (id 0) with the same name and path count as equal.
                return other.Name == Name && other.Id == Id && other.Path == Path;
            }

            return false;
        }
    }

    /// <summary>
    /// Interaction logic for FileAttachmentListView.xaml
    /// </summary>
    public partial class FileAttachmentListView : UserControl
    {
        public FileAttachmentListView()
        {
            InitializeComponent();
        }

        void txtName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This checks the Visibility of the user control itself, not of the sender.
            if (Visibility == Visibility.Visible)
            {
                // Focus is deferred to Render priority, so the text box has been laid out before
                // it is scrolled into view and focused.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (sender as FrameworkElement)?.BringIntoView();
                    Keyboard.Focus(sender as IInputElement);
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        void txtName_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }
    }

    /// <summary>
    /// VM implementation for the file attachment list.
    /// </summary>
    public class FileAttachmentListViewModel : ViewModel
    {
        private readonly ILogger log;
        private readonly IApplicationState applicationState;

        /// <summary>
        /// Constructor intended for design tools only.
        /// </summary>
        [Obsolete("For UI design tools only.")]
        public FileAttachmentListViewModel()
        {
            // The design-time selector starts in editing mode, so the designer shows the editable
            // layout.
            FileAttachmentSelector = new FileAttachmentSelector
            {
                IsEditing = true,
            };
        }

        public FileAttachmentListViewModel(
            ILogger logger, IApplicationState applicationState, IFileSynchronizer fileSynchronizer)
        {
            log = logger;
            this.applicationState = applicationState;
            FileSynchronizer = fileSynchronizer;
        }

        public IFileAttachmentSelector FileAttachmentSelector { get; set; }
        
        public IFileSynchronizer FileSynchronizer { get; set; }

        [CommandHandler]
        public void ToggleLinked(object parameter)
        {
            if (parameter is FileAttachment file)
            {
                // A null IsLinked means the file cannot be linked, so the toggle does nothing. A
                // file that is not available always ends up unlinked rather than toggled.
                if (file.IsLinked != null && file.CanUnlink)
                {
                    file.IsLinked = file.IsAvailable && !file.IsLinked.Value;
                }
            }
        }

        [CommandHandler]
        public void RemoveAttachment(object parameter)
        {
            var file = parameter as FileAttachment;
            if (file != null)
            {
                // The removal goes through the selector, and with no selector set the command does
                // nothing.
                FileAttachmentSelector?.Remove(file);
            }
        }

        [CommandHandler]
        public async Task OpenFileAttachment(object parameter)
        {
            var file = parameter as FileAttachment;
            if (file == null)
            {
                return;
            }

            // A missing local file is handled in one of two ways. An unavailable file lets the
            // user pick a replacement, and an available one is downloaded through FileAction.
            if (!File.Exists(file.Path))
            {
                if (!file.IsAvailable)
                {
                    // offer user chance to get new link
                    try
                    {
                        // The picker opens in the folder of the old path. Any failure, including a
                        // path that cannot be parsed, is swallowed, so the command never throws
                        // here.
                        var newFile = Host.UI.ShowOpenFilePickerDialog("Browse " + file.Name, Path.GetDirectoryName(file.Path))?.FirstOrDefault();
                        if (!string.IsNullOrEmpty(newFile))
                        {
                            file.Replace(newFile);
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
                else
                {
                    await FileAction(file);
                }
            }
            else
            {
                try
                {
                    // An existing file is opened through the shell's default handler for its type,
                    // and any failure to launch it is ignored.
                    Process.Start(file.Path);
                }
                catch
                {
                    // ignored
                }
            }
        }

        private delegate void Explorer_OpenFile(string path);

        [CommandHandler]
        public async Task FileAction(object parameter)
        {
            var attachment = parameter as FileAttachment;
            // A running Progress stops a second pull of the same file from starting. Only files
            // with status Pull are downloaded.
            if (attachment == null || attachment.Progress != null || attachment.Status != LocalFileStatus.Pull)
            {
                return;
            }

            attachment.Progress = new Progress();
            try
            {
                // The pull is looked up by the attachment's Id, so items built from a file version
                // (id -1) or from a path (id 0) pass no real record id.
                await FileSynchronizer.PullContentAsync(Host, attachment.Id, attachment.Progress)
                    .ContinueWith(t =>
                    {
                        // The continuation runs whether the pull succeeded or failed, so progress
                        // is always cleared and the status follows what is on disk afterwards.
                        attachment.Progress = null;
                        attachment.Status = File.Exists(attachment.Path) ? LocalFileStatus.Current : LocalFileStatus.Pull;
                        // Rethrows any error from the pull, so it reaches the catch below and is
                        // logged after the state has been reset.
                        t.GetAwaiter().GetResult();
                    });
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the command's task finishes normally
                // for the UI.
                log.Error("Failed to pull file content", e);
            }
        }
    }
}
