// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Sync;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// The project record of the store.
    /// </summary>
    public class ProjectStore
    {
        private readonly Storage storage;

        internal ProjectStore(Storage storage)
        {
            this.storage = storage;
        }

        public Models.Project Get()
        {
            var project = storage.Data.Project;
            if (project != null)
            {
                project.Storage = storage;
            }
            return project;
        }

        public void Update(Models.Project project)
        {
            lock (storage.Data)
            {
                project.IsModified = true;
                project.Modified = DateTimeOffset.UtcNow;
                storage.Data.Project = project;
            }
            storage.Save();
        }

        /// <summary>
        /// Records that the user opened the project.
        /// </summary>
        public void Visit(DateTimeOffset time)
        {
            storage.Data.Project.Statistics.LastVisited = time;
            storage.Save();
        }

        /// <summary>
        /// Brings the project record from the service; false when the service no longer holds the project.
        /// </summary>
        public Task<bool> PullAsync(IRemoteStorage remote)
        {
            return Task.Run(() => ((SyncClient)remote).PullProject());
        }

        /// <summary>
        /// Sends the project's image to the service, in place of the one it has.
        /// </summary>
        public Task PushImageAsync(IRemoteStorage remote, string imagePath)
        {
            return Task.Run(() => ((SyncClient)remote).PushImage(imagePath));
        }

        /// <summary>
        /// Brings the project's image from the service; false when the service has none.
        /// </summary>
        public Task<bool> PullImageAsync(IRemoteStorage remote, string imagePath)
        {
            return Task.Run(() => ((SyncClient)remote).PullImage(imagePath));
        }

        /// <summary>
        /// Sends the project record to the service, creating the project there when it is new.
        /// </summary>
        public Task PushAsync(IRemoteStorage remote)
        {
            return Task.Run(() => ((SyncClient)remote).PushProject());
        }
    }
}
