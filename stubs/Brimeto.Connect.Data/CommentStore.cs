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

        /// <summary>
        /// Brings the service's comments (or those of the given todo) into the store.
        /// </summary>
        public Task PullAsync(IRemoteStorage remote, Todo todo = null)
        {
            return Task.Run(() => ((SyncClient)remote).PullComments(todo));
        }

        public Task PushAsync(IRemoteStorage remote, IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            return Task.Run(() => ((SyncClient)remote).PushComments(only, cancellationToken), cancellationToken);
        }
    }
}
