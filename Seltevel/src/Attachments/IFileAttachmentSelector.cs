/*
 * Contract for a set of file attachments. It exposes a read-only observable Files collection with
 * a FilesChanged event, and switches such as IsEditing, CanAdd and CanDelete. It also provides
 * methods to load attachments by identifier and to add, remove and clear them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Fusion;

namespace Seltevel.Attachments
{
    /// <summary>
    /// The files attached to a project setting or a job, which the attachment lists show and edit.
    /// </summary>
    public interface IFileAttachmentSelector : INotifyPropertyChanged
    {
        event NotifyCollectionChangedEventHandler FilesChanged;

        IEnumerable<FileType> FileTypes { get; set; }

        List<FileAttachment> AdditionalReferenceFiles { get; set; }

        ReadOnlyObservableCollection<FileAttachment> Files { get; }

        bool IsEditing { get; set; }

        bool CanDelete { get; set; }

        bool CanAdd { get; set; }

        bool CanShowLinks { get; set; }

        bool CanAddConnectFiles { get; set; }

        bool IsTBCAddFiles { get; set; }

        string AttachmentsDescription { get; set; }

        void Load(params string[] identifiers);

        /// <summary>
        /// This overload loads one identifier and returns the attachment. isLinked and canUnlink
        /// default to false.
        /// </summary>
        FileAttachment Load(string identifier, bool? isLinked = false, bool? canUnlink = false);

        /// <summary>
        /// Unlike TrustedAdd, Add is given an IFileAdditionHandler, whose HandleAddAsync checks a
        /// file and brings it into the project first.
        /// </summary>
        void Add(IFileAdditionHandler addHandler, params FileAttachment[] attachments);

        void TrustedAdd(FileAttachment attachment);

        void Remove(long id);

        void Remove(FileAttachment attachment);

        void Clear();
    }
}
