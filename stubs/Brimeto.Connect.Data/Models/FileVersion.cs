// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Sync;
using Newtonsoft.Json;

namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// A version of a file in the service; its content is kept under the store's .versions folder once pulled.
    /// </summary>
    public class FileVersion : Entity
    {
        /// <summary>
        /// Gets or sets the version number in the service.
        /// </summary>
        public long Version { get; set; }

        /// <summary>
        /// Gets or sets the revision of the file, counted from 1.
        /// </summary>
        public int? Revision { get; set; }

        public string Name { get; set; }

        public string Hash { get; set; }

        public long Size { get; set; }

        [JsonProperty]
        internal long FileId { get; set; }

        public string GetContentPath()
        {
            return Path.Combine(Storage.Folder, ".versions", FileId.ToString(), Version + "_" + Name);
        }

        public Task PullAsync(IRemoteStorage remote, FileTransferOptions options, string targetPath, Action<int> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var destination = targetPath ?? GetContentPath();
                ((SyncClient)remote).DownloadVersion(Identifier, Version, destination, options, progress, cancellationToken);
            }, cancellationToken);
        }
    }
}
