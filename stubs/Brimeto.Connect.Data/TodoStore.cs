// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

namespace Brimeto.Connect.Data
{
    public class TodoStore : EntityStore<Todo>
    {
        internal TodoStore(Storage storage)
            : base(storage, d => d.Todos)
        {
        }

        public Todo Insert(Todo todo)
        {
            todo.IsModified = true;
            todo.CreatedBy = todo.CreatedBy ?? Storage.Persons.Get(Storage.CurrentUserIdentifier);
            return Add(todo);
        }

        public Todo Update(Todo todo)
        {
            todo.IsModified = true;
            todo.Modified = DateTimeOffset.UtcNow;
            Storage.Save();
            return todo;
        }

        /// <summary>
        /// Brings the service's todos (or the given one) into the store, with their attachments; gives the given todo as pulled.
        /// </summary>
        public Task<Todo> PullAsync(IRemoteStorage remote, Todo todo = null)
        {
            return Task.Run(() =>
            {
                ((SyncClient)remote).PullTodos(todo);
                return todo == null ? null : Get(todo.Identifier);
            });
        }

        /// <summary>
        /// Sends the new and changed todos, with their attachments, to the service.
        /// </summary>
        public Task PushAsync(IRemoteStorage remote, IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            return Task.Run(() => ((SyncClient)remote).PushTodos(only, onError, cancellationToken), cancellationToken);
        }
    }
}
