using System.Threading.Tasks;

namespace Seltevel.Attachments
{
    /// <summary>
    /// Adds a file to a selector: checks it and brings it into the project first.
    /// </summary>
    public interface IFileAdditionHandler
    {
        /// <summary>
        /// Returns a task, because checking the file and bringing it into the project can take
        /// time.
        /// </summary>
        Task HandleAddAsync(IFileAttachmentSelector selector, FileAttachment attachment);
    }
}
