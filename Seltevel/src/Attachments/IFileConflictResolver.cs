using System.Collections.Generic;
using System.Threading.Tasks;
using Fusion;

namespace Seltevel.Attachments
{
    /// <summary>
    /// Adds a file to a project or job, asking the user how to resolve a clash with a file of the same name.
    /// </summary>
    public interface IFileConflictResolver
    {
        IHost Host { get; set; }

        IFileAttachmentSelector JobFileAttachmentSelector { get; set; }

        IFileAttachmentSelector ProjectFileAttachmentSelector { get; set; }

        /// <summary>
        /// Unless silent is set, the user is asked how to resolve a name clash. Both flags default
        /// to false.
        /// </summary>
        Task<Dictionary<long, List<long>>> AddWithConflictResolution(FileAttachment fileAttachment, IFileAttachmentSelector receivingSelector, bool silent = false, bool exportJobs = false);
    }
}
