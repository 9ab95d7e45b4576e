// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

namespace Brimeto.Connect.Data
{
    public class FileStore : EntityStore<LocalFile>
    {
        internal FileStore(Storage storage)
            : base(storage, d => d.Files)
        {
        }

        public LocalFile RootFolder => this.FirstOrDefault(f => f.IsRootFolder);

        /// <summary>
        /// Brings the service's files and folders into the store: new ones (content is pulled file by file), renamed, moved,
        /// new versions and deletions. A file changed on both sides keeps its local change and is reported to the handler.
        /// </summary>
        public Task PullAsync(IRemoteStorage remote, IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            return Task.Run(() => ((SyncClient)remote).PullFiles(only, onError, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Sends the store's new, changed, renamed, moved and deleted files and folders to the service. A file changed in
        /// the service since it was pulled is not sent, and is reported to the handler.
        /// </summary>
        public Task PushAsync(IRemoteStorage remote, IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            return Task.Run(() => ((SyncClient)remote).PushFiles(only, onError, cancellationToken), cancellationToken);
        }
    }
}
