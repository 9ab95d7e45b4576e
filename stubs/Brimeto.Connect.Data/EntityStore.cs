// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Connect.Data.Models;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// The entities of one kind in a project's store.
    /// </summary>
    public class EntityStore<T> : IEnumerable<T> where T : Entity
    {
        private readonly Func<StorageData, List<T>> list;

        internal EntityStore(Storage storage, Func<StorageData, List<T>> list)
        {
            Storage = storage;
            this.list = list;
        }

        internal Storage Storage { get; }

        public T Get(long id)
        {
            return Attach(Snapshot().FirstOrDefault(e => e.Id == id));
        }

        public T Get(string identifier)
        {
            return identifier == null ? null : Attach(Snapshot().FirstOrDefault(e => e.Identifier == identifier));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Snapshot().Select(Attach).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal T Add(T entity)
        {
            lock (Storage.Data)
            {
                entity.Id = Storage.NextId();
                entity.Created = entity.Created == default(DateTimeOffset) ? DateTimeOffset.UtcNow : entity.Created;
                entity.Modified = DateTimeOffset.UtcNow;
                list(Storage.Data).Add(entity);
            }
            Storage.Save();
            return Attach(entity);
        }

        internal void Remove(T entity)
        {
            lock (Storage.Data)
            {
                list(Storage.Data).Remove(entity);
            }
            Storage.Save();
        }

        internal T Attach(T entity)
        {
            if (entity != null)
            {
                entity.Storage = Storage;
            }
            return entity;
        }

        private List<T> Snapshot()
        {
            lock (Storage.Data)
            {
                return list(Storage.Data).ToList();
            }
        }
    }
}
