using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seltevel.Attachments;

namespace Seltevel.Jobs
{
    /// <summary>
    /// What the job files view ("Seltevel.JobFilesView") and the TBC file list ("Attachments.TBCFileListView") are opened with.
    /// The additions, updates and deletions are the files the job's save still has to apply.
    /// </summary>
    public class JobFilesViewParameter
    {
        public string JobName { get; set; }

        public string Title { get; set; }

        public string ToolTip { get; set; }

        public IFileAttachmentSelector JobFilesSelector { get; set; }

        public IFileAttachmentSelector ProjectFilesSelector { get; set; }

        public ConnectAttachmentConfig ProjectConnectAttachmentConfig { get; set; }

        public Func<object, Task> CurrentLinkedItemAction { get; set; }

        public Action<object> NewlyAddedFileList { get; set; }

        public Dictionary<long, List<long>> Shares { get; set; }

        /// <summary>
        /// Created with the object and never replaced, so callers add to this list and never need a
        /// null check.
        /// </summary>
        public List<FileAttachment> JobFileAdditions { get; } = new List<FileAttachment>();

        /// <summary>
        /// Keyed by attachment, so a file updated several times appears here once, unlike the
        /// addition and deletion lists, which are plain lists and can hold duplicates.
        /// </summary>
        public ConcurrentDictionary<FileAttachment, int> JobFileUpdates { get; } = new ConcurrentDictionary<FileAttachment, int>();

        public List<FileAttachment> JobFileDeletions { get; } = new List<FileAttachment>();
    }
}
