/*
 * Plain input model for a job attachment: its id, tag list and folder location.
 */
namespace Seltevel.Common.JobService
{
    public class JobAttachmentInput
    {
        public string AttachmentId { get; set; }

        public string[] Tags { get; set; }

        public string FolderLocation { get; set; }
    }
}
