// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// The pictures of the team's persons, by their URL.
    /// </summary>
    public class ThumbnailStore : IEnumerable<Thumbnail>
    {
        private readonly Storage storage;

        internal ThumbnailStore(Storage storage)
        {
            this.storage = storage;
        }

        public Thumbnail Get(string url)
        {
            return this.FirstOrDefault(t => t.Url == url);
        }

        /// <summary>
        /// Brings the pictures of the entities of the given kind (persons) from where their URLs point.
        /// </summary>
        public Task PullAsync<T>(IRemoteStorage remote) where T : Person
        {
            return Task.Run(() => ((SyncClient)remote).PullThumbnails());
        }

        public IEnumerator<Thumbnail> GetEnumerator()
        {
            lock (storage.Data)
            {
                return storage.Data.Thumbnails.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
