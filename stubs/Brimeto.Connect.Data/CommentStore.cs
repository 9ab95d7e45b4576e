// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

namespace Brimeto.Connect.Data
{
    public class CommentStore : EntityStore<Comment>
    {
        internal CommentStore(Storage storage)
            : base(storage, d => d.Comments)
        {
        }

        public Task PullAsync(IRemoteStorage remote)
        {
            return Task.Run(() => ((SyncClient)remote).PullComments());
        }

        public Task PushAsync(IRemoteStorage remote, IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            return Task.Run(() => ((SyncClient)remote).PushComments(only, cancellationToken), cancellationToken);
        }
    }
}
