/*
 * Backs the attachment list: it tracks one file attachment selector, turns its changes into
 * notifications for the prompt text and the editing flag, and adds files picked in a dialog,
 * dropped on the view, or found in a chosen folder. Every added path goes through DoAddWithChecks,
 * which confirms the file opens for reading, rejects name-and-size matches among the selector's
 * additional reference files, and otherwise hands it to the selector with FileAdditionHandler.
 * Message dialogs shown from here go through Dispatcher.Invoke.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Fusion;
using System.ComponentModel;
using System.IO;
using static System.String;

#endregion

namespace Seltevel.Attachments
{
    public class AttachmentListViewModel : ViewModel
    {
        private readonly Seltevel.Common.ILogger log;
        
        readonly Common.IApplicationState applicationState;
        private IFileAttachmentSelector fileAttachmentSelector;
        /// <summary>
        /// Start folder for the pickers; it is set to the Personal folder on first use, then to the
        /// first path chosen, and kept for the view model's lifetime.
        /// </summary>
        private string initialDirectory;
        
        #region Constructors

        /// <summary>
        /// Designer-only constructor: the logger and application state stay unset, and the selector
        /// is built without application state.
        /// </summary>
        [Obsolete("for designer")]
        public AttachmentListViewModel()
        {
            FileAttachmentSelector = new FileAttachmentSelector {IsEditing = true };
        }

        public AttachmentListViewModel(Seltevel.Common.ILogger logger, Common.IApplicationState applicationState)
        {
            log = logger;
            this.applicationState = applicationState;
            // The selector starts in editing mode, so drops and the browse prompt are enabled
            // until it reports otherwise.
            FileAttachmentSelector = new FileAttachmentSelector(applicationState) { IsEditing = true };
        }

        #endregion
        
        public bool IsEditing => FileAttachmentSelector?.IsEditing ?? false;

        /// <summary>
        /// The file attachment selector we're acting on
        /// </summary>
        public IFileAttachmentSelector FileAttachmentSelector
        {
            get { return fileAttachmentSelector; }
            set
            {
                //unsubscribe if we're changing
                if(fileAttachmentSelector != null)
                {
                    fileAttachmentSelector.PropertyChanged -= FileAttachmentSelector_PropertyChanged;
                    fileAttachmentSelector.FilesChanged -= Files_CollectionChanged;
                }

                // Handlers are reattached only when SetValue returns true and the new value is
                // non-null.
                if(SetValue(ref fileAttachmentSelector, value))
                {
                    //subscribe
                    if (fileAttachmentSelector != null)
                    {
                        fileAttachmentSelector.FilesChanged += Files_CollectionChanged;
                        fileAttachmentSelector.PropertyChanged += FileAttachmentSelector_PropertyChanged;
                    }
                }

                // IsEditing is derived from the selector, so it is raised on every assignment.
                RaisePropertyChanged("IsEditing");
            }
        }

        public IFileAdditionHandler FileAdditionHandler { get; set; }

        private void FileAttachmentSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // FileTypesDescription depends on IsEditing, so an editing change must refresh both
            // bindings.
            if (string.Equals(e.PropertyName, "IsEditing"))
            {
                RaisePropertyChanged("IsEditing");
                RaisePropertyChanged("FileTypesDescription");
            } 
            else if (string.Equals(e.PropertyName, "FileTypesDescription"))
            {
                RaisePropertyChanged("FileTypesDescription");
            }
        }

        /// <summary>
        /// The prompt is blank once any file is attached, so every change to the file list
        /// refreshes it.
        /// </summary>
        private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("FileTypesDescription");
        }

        public string FileTypesDescription
        {
            get
            {
                if (FileAttachmentSelector == null)
                {
                    return string.Empty;
                }

                // Example: editing, zero files and an empty AttachmentsDescription give the
                // default prompt; one attached file, or a view-only selector, gives an empty
                // string.
                var filesAreAttached = FileAttachmentSelector.Files.Count > 0;
                var isViewOnly = !FileAttachmentSelector.IsEditing;
                if (filesAreAttached || isViewOnly)
                {
                    return string.Empty;
                }

                if (!string.IsNullOrEmpty(FileAttachmentSelector.AttachmentsDescription))
                {
                    return FileAttachmentSelector.AttachmentsDescription;
                }

                return "Drop files here, or click to browse";
            }
        }


        /// <summary>
        /// Collects paths from a picker dialog and passes each one through DoAddWithChecks; a
        /// cancelled or failed dialog adds nothing.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public void AddAttachment(object param)
        {
            if (initialDirectory == null)
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            
            IEnumerable<string> fileOrDirectoryPaths = null;
            try
            {
                // A non-string param, or the localized add-files label, opens the file picker
                // filtered by the selector's FileTypes; any other string opens the folder picker.
                if (!(param is string) || param as string == Host.UI.GetLocalizedText("FileTree.AddFiles"))
                {
                    fileOrDirectoryPaths = Host.UI.ShowOpenFilePickerDialog(Host.UI.GetLocalizedText("FileTree.AddFiles"), initialDirectory, null, true, FileAttachmentSelector.FileTypes.ToArray() );
                }
                else
                {
                    var folderPath = Host.UI.ShowFolderPickerDialog(Host.UI.GetLocalizedText("FileTree.AddFolder"), initialDirectory);
                    if (!string.IsNullOrEmpty(folderPath))
                    {
                        // Every file in the folder and all its subfolders is returned; no
                        // file-type filter is applied here.
                        fileOrDirectoryPaths = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
                    }
                }
            }
            catch(Exception e)
            {
                // A failure in the dialog or the folder scan leaves fileOrDirectoryPaths null, so
                // after the message the method returns without adding anything.
                log.Error("Failed to open file picker dialog", e);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return Host.UI.ShowMessageDialog("There was an unexpected problem with the File Open dialog. Please try again, and if the problem persists, try dragging and dropping the file instead.", "File Open Dialog Error", "Geometry.Alert", null, null, null);
                });
            }

            if (fileOrDirectoryPaths == null || !fileOrDirectoryPaths.Any())
            {
                return;
            }

            // The first chosen path becomes initialDirectory for the next picker call.
            initialDirectory = Path.GetFullPath(fileOrDirectoryPaths.First());
            foreach (var fileOrDirectoryPath in fileOrDirectoryPaths)
            {
                DoAddWithChecks(fileOrDirectoryPath);
            }
        }
        

        /// <summary>
        /// Called to when we're being drag over
        /// </summary>
        /// <param name="dragEventArgs"></param>
        /// <returns></returns>
        public DragDropEffects DoDragOver(DragEventArgs dragEventArgs)
        {
            // A null event argument yields no drop files and therefore None.
            var dataObject = dragEventArgs?.Data;

            // compute valid extensions
            var dropFiles = GetDropFiles(dataObject);
            // Extensions are compared lowercase and without the leading dot, so a match needs them
            // stored that way; an empty list accepts any extension.
            var validExtensions = FileAttachmentSelector.FileTypes.SelectMany(tt => tt.Extensions);
            // Lowercased names of the attached files, used for the view-only case below.
            var existingFileNames = FileAttachmentSelector.Files.Select(ff => ff.Name.ToLowerInvariant()).ToArray();

            // now see if any dropped files meet all the conditions
            var fileValid = dropFiles.Any(filePath =>
            {
                var fileExt = Path.GetExtension(filePath).ToLowerInvariant().TrimStart('.');
                // Example: editing with extensions {pdf}, a drop of Report.PDF gives pdf and is
                // accepted; when not editing, only a file whose lowercased name is already
                // attached passes. One passing file is enough for Copy.
                if ((FileAttachmentSelector.IsEditing || existingFileNames.Contains(Path.GetFileName(filePath).ToLowerInvariant())) && fileExt != null)
                {
                    if (validExtensions == null || !validExtensions.Any() || validExtensions.Contains(fileExt)) return true;
                }
                return false;
            });

            // if any dropped files match the conditions, allow them to be copied in
            if (!fileValid)
            {
                return DragDropEffects.None;
            }

            return DragDropEffects.Copy;
        }

        /// <summary>
        /// Called to actually process the dropped data
        /// </summary>
        /// <param name="dragEventArgs">Drop event args</param>
        public void DoDrop(DragEventArgs dragEventArgs)
        {
            // Each dropped path goes to DoAddWithChecks without the extension or editing test used
            // in DoDragOver.
            if (dragEventArgs.Data != null)
            {
                foreach (var path in GetDropFiles(dragEventArgs.Data))
                {
                    DoAddWithChecks(path);
                }
            }
        }

        /// <summary>
        /// Gets the dropped file strings from the dropped data
        /// </summary>
        /// <param name="data">Dropped data</param>
        /// <returns>Enumerable collection of strings</returns>
        private IEnumerable<string> GetDropFiles(IDataObject data)
        {
            // Lazy iterator: FileDrop data may be one string or a string array; any other format
            // or a null data object yields nothing.
            if (data != null)
            {
                if (data.GetDataPresent(DataFormats.FileDrop))
                {
                    var fileData = data.GetData(DataFormats.FileDrop);
                    if (fileData is string data1)
                    {
                        yield return data1;
                    }
                    else if (fileData is string[] fileDataArray)
                    {
                        foreach (var str in fileDataArray)
                        {
                            yield return str;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the add, as well as checks for generating warnings
        /// </summary>
        /// <param name="path">Path string to add</param>
        private void DoAddWithChecks(string path)
        {
            // Null or empty paths are skipped silently.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Opening and closing the stream first makes a locked file fail with IOException
            // before any attachment is built or added.
            try
            {
                //check that the file can be opened for reading
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                { }

                var addfile = new FileAttachment(path);

                // A file counts as a duplicate when an additional reference file has an equal Name
                // and the same FileSize; it is then rejected with a message instead of added.
                if (FileAttachmentSelector.AdditionalReferenceFiles != null && FileAttachmentSelector.AdditionalReferenceFiles.Any(i => i.Name.Equals(addfile.Name) && i.FileSize == addfile.FileSize))
                {
                    // Dispatcher.Invoke runs the dialog on the UI thread, which WPF requires when
                    // the caller is on another thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return Host.UI.ShowMessageDialog($"The file {Path.GetFileName(path)} has already added as a reference to the project", "File Collision", "Geometry.Alert", null, null, null);
                    });
                    return;
                }
                  
                FileAttachmentSelector.Add(FileAdditionHandler, addfile);
            }
            catch(IOException)
            {
                // IOException, including from the open test above, is reported to the user as a
                // lock; other exceptions are only logged, with no message.
                log.Info($"Failed to add file at '{path}' due to lack of permission");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    return Host.UI.ShowMessageDialog($"Unable to add file {Path.GetFileName(path)} because another process has the file locked.", "File Open Dialog Error", "Geometry.Alert", null, null, null);
                });
            }
            catch(Exception e)
            {
                log.Error($"Failed to add file at '{path}' due to unexpected error", e);
            }
        }

        /// <summary>
        /// Opens the add-connect-files dialog with the selector's Files, or null when no selector
        /// is set; failures are logged, not rethrown.
        /// </summary>
        [CommandHandler]
        public void ShowConnectFilesView()
        {
            try
            {
                Host.UI.ShowDialog("ProjectSetup.AddConnectFilesToProject", this.FileAttachmentSelector?.Files);
            }
            catch(Exception e)
            {
                log.Error("Failed to show add connect files window", e);
            }
        }

    }

    public class AttachmentListViewParam
    {
        public IFileAttachmentSelector Selector { get; set; }

        public IFileAdditionHandler FileAdditionHandler { get; set; }
    }

}
