using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Seltevel.Common;
using Fusion;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Attachments
{
    /// <summary>
    /// Handles adding / removing <see cref="FileAttachment"/>s. That they are valid, unique etc
    /// </summary>
    public class FileAttachmentSelector : BindingSource, IFileAttachmentSelector
    {
        /// <summary>
        /// Defaults to a single unfiltered "All files" entry.
        /// </summary>
        public IEnumerable<FileType> FileTypes { get; set; } = new[] { new FileType("All files") };

        /// <summary>
        /// Optionally allows the association of additional file attachments with this selector.
        /// Used in the Workbook export to Connect selector to be able to store imported documents for
        /// each project.
        /// </summary>
        public List<FileAttachment> AdditionalReferenceFiles { get; set; } = new List<FileAttachment>();

        /// <summary>
        /// Ctor for designtime Xaml support
        /// </summary>
        [Obsolete("For design time support only.")]
        public FileAttachmentSelector()
        {
            // Files wraps a separate copy, and no CollectionChanged handler is attached, so
            // FilesChanged never fires. applicationState stays null here, so Load cannot be used.
            files = new ObservableCollection<FileAttachment>(new List<FileAttachment>
            {
                new FileAttachment {Name = "Pull.txt", Status = LocalFileStatus.Pull},
                new FileAttachment {Name = "Current.txt", Status = LocalFileStatus.Current}
            });

            Files = new ReadOnlyObservableCollection<FileAttachment>(new ObservableCollection<FileAttachment>(files));
        }
        public FileAttachmentSelector(IApplicationState applicationState)
        {
            this.applicationState = applicationState;

            files = new ObservableCollection<FileAttachment>();
            // FilesChanged is re-raised with the inner collection as sender.
            files.CollectionChanged += Files_CollectionChanged;

            // This is a live read-only view of files; changes go through this class's Add, Load
            // and Remove methods.
            Files = new ReadOnlyObservableCollection<FileAttachment>(files);
        }

        private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FilesChanged?.Invoke(sender, e);
        }

        #region Bindings

        public ReadOnlyObservableCollection<FileAttachment> Files { get; private set; }

        private bool isEditing = true;
        public bool IsEditing
        {
            get => isEditing;
            set => SetValue(ref isEditing, value);
        }

        private bool canDelete = true;
        public bool CanDelete
        {
            get => canDelete;
            set => SetValue(ref canDelete, value);
        }

        private bool canAdd = true;
        public bool CanAdd
        {
            get => canAdd;
            set => SetValue(ref canAdd, value);
        }
        
        private bool canShowLinks = true;
        public bool CanShowLinks
        {
            get => canShowLinks;
            set => SetValue(ref canShowLinks, value);
        }

        private bool canAddConnectFiles;
        public bool CanAddConnectFiles
        {
            get => canAddConnectFiles;
            set => SetValue(ref canAddConnectFiles, value);
        }

        private bool isTBCAddFiles;
        public bool IsTBCAddFiles
        {
            get => isTBCAddFiles;
            set => SetValue(ref isTBCAddFiles, value);
        }

        #endregion

        #region Load

        public event NotifyCollectionChangedEventHandler FilesChanged;

        private ObservableCollection<FileAttachment> files;
        private string attachmentsDescription;

        public string AttachmentsDescription
        {
            get => attachmentsDescription;
            set => SetValue(ref attachmentsDescription, value);
        }


        /// <summary>
        /// Adds attachments to this selector using matching File ids
        /// </summary>
        public void Load(params string[] identifiers)
        {
            // A null or empty list returns before any Storage is opened.
            if (identifiers == null || !identifiers.Any())
                return;

            var attachments = new List<FileAttachment>();
            // Storage is opened per call and disposed before anything is added. Empty ids, unknown
            // ids and files with Deleted status are skipped silently.
            using (var storage = new Storage(applicationState.CurrentProjectPath))
            {
                foreach (var i in identifiers)
                {
                    if (!string.IsNullOrEmpty(i))
                    {
                        var file = storage.Files.Get(i);
                        if (file != null && file.GetStatus() != LocalFileStatus.Deleted)
                            attachments.Add(new FileAttachment(file));
                    }
                }
            }

            // No duplicate filtering happens here, so loading an id already present adds it again.
            AddWithoutConflictChecks(attachments.ToArray());
        }

        /// <summary>
        /// Loads (adds) a single attachment into the selector
        /// </summary>
        /// <param name="identifier">The id of the file</param>
        /// <param name="isLinked">Indicates whether this attachment should be linked</param>
        /// <param name="canUnlink">Whether this attachment can be unlinked</param>
        /// <returns>The matching attachment or null</returns>
        public FileAttachment Load(string identifier, bool? isLinked = false, bool? canUnlink = false)
        {
            FileAttachment attachment = null;
            using (var storage = new Storage(applicationState.CurrentProjectPath))
            {
                if (!string.IsNullOrEmpty(identifier))
                {
                    var file = storage.Files.Get(identifier);
                    if (file != null && file.GetStatus() != LocalFileStatus.Deleted)
                        attachment = new FileAttachment(file) { IsLinked = isLinked, CanUnlink = canUnlink ?? true };
                }
            }

            if (attachment != null)
                AddWithoutConflictChecks(attachment);

            return attachment;
        }

        /// <summary>
        /// Adds the relevant attachments to this selector, checking for name collisions and resolving the
        /// actions required to overwrite based on the supplied add handler
        /// </summary>
        public void Add(IFileAdditionHandler addHandler, params FileAttachment[] attachments)
        {
            // A null handler throws ArgumentNullException.
            if (addHandler == null)
                throw new ArgumentNullException(nameof(addHandler), "Consider using an overload");

            AddWithConflictChecks(addHandler, attachments);
        }

        /// <summary>
        /// Add file attachments to the selectors list bypassing any conflict or local file version checks
        /// </summary>
        public void TrustedAdd(FileAttachment attachment)
        {
            AddWithoutConflictChecks(attachment);
        }

        /// <summary>
        /// Remove any selected attachments that match this id
        /// </summary>
        public void Remove(long id)
        {
            // ToArray snapshots the matches first, because Files is a live view of files and
            // removing while enumerating it would modify the collection mid-enumeration.
            Files.Where(aa => aa.Id == id).ToArray().ForEach(d => files.Remove(d));
        }

        /// <summary>
        /// Removes an attachment from this selector
        /// </summary>
        public void Remove(FileAttachment attachment)
        {
            files.Remove(attachment);
        }

        /// <summary>
        /// Clears the selector of all file attachments
        /// </summary>
        public void Clear()
        {
            files.Clear();
        }

        private void AddWithoutConflictChecks(params FileAttachment[] attachments)
        {
            files.AddRange(attachments);
        }

        /// <summary>
        /// Ensures that there are no conflicting versions
        /// - also knows how to add new LocalFiles to Connect and pull new LocalFile versions from Connect
        /// </summary>
        private void AddWithConflictChecks(IFileAdditionHandler addHandler, params FileAttachment[] attachments)
        {
            // Nothing is added here directly; whether and when each attachment enters files is
            // decided by the handler, which receives this selector.
            attachments.ForEach(aa => addHandler.HandleAddAsync(this, aa));
        }

        private readonly IApplicationState applicationState;

        #endregion
    }
}
