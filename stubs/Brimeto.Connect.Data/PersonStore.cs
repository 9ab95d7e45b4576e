// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

namespace Brimeto.Connect.Data
{
    public class PersonStore : EntityStore<Person>
    {
        internal PersonStore(Storage storage)
            : base(storage, d => d.Persons)
        {
        }

        /// <summary>
        /// Brings the project's team (persons and groups) from the service.
        /// </summary>
        public Task PullAsync(IRemoteStorage remote)
        {
            return Task.Run(() => ((SyncClient)remote).PullTeam());
        }
    }
}
