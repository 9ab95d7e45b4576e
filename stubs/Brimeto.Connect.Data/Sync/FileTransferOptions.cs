// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Sync
{
    public class FileTransferOptions
    {
        /// <summary>
        /// Gets or sets the size of the buffer content is copied through, in bytes.
        /// </summary>
        public int BufferSize { get; set; } = 81920;
    }
}
