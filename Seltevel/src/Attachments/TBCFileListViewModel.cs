using Seltevel.Common;
using Seltevel.ConnectAPI;

namespace Seltevel.Attachments
{
    /// <summary>
    /// A file list with a title: the files TBC sent, as the add-files window lists them.
    /// </summary>
    public class TBCFileListViewModel : FileAttachmentListViewModel
    {
        public TBCFileListViewModel(ILogger logger, IApplicationState applicationState, IFileSynchronizer fileSynchronizer)
            : base(logger, applicationState, fileSynchronizer)
        {
        }

        public string Title { get; set; }

        public string tooltiptext { get; set; }

        /// <summary>
        /// Another name for the base FileAttachmentSelector. Getting or setting either one reads or
        /// writes the same value.
        /// </summary>
        public IFileAttachmentSelector ProjectFilesSelector
        {
            get { return FileAttachmentSelector; }
            set { FileAttachmentSelector = value; }
        }
    }
}
