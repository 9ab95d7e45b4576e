/*
 * Each operation opens a Storage at a project folder and builds a remote client with
 * SyncClient.CreateAsync. It then pulls or pushes parts of the project and records a ProjectState
 * in the store. The host is told through the private delegate types. The batch sync, content pull
 * and push wrap their work in Started and Finished calls, with Finished in a finally so listeners
 * see it on failure or cancellation. A null path marks the whole SyncProjectsAsync run.
 * SyncProjectState stops early at LocalOnly and at both removed states, and the image, address and
 * licence pushes skip LocalOnly projects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;
using Fusion;
using Newtonsoft.Json;
using Seltevel.Common;

namespace Seltevel.ProjectsFeature.ConnectAPI
{
    /// <summary>
    /// Keeps the local stores of the projects (under the Connect store folder) in step with Connect, and tells the
    /// project library through the ProjectSync_* published methods.
    /// </summary>
    public class ProjectSynchronizer : IProjectSynchronizer
    {
        private const string NotificationSettingsKey = "NotificationSettings.";
        private readonly ILogger log;
        private readonly IApplicationState applicationState;
        private readonly IBrimetoConnectClient connectClient;

        public ProjectSynchronizer(ILogger logger, IApplicationState applicationState, IBrimetoConnectClient connectClient)
        {
            this.log = logger;
            this.applicationState = applicationState;
            this.connectClient = connectClient;
        }

        /// <summary>
        /// Each delegate type stands for a published ProjectSync_* method with its signature; only
        /// Finished returns a Task for the host to await.
        /// </summary>
        private delegate void ProjectSync_ProjectSynchronizationStarted(string path);
        private delegate Task ProjectSync_ProjectSynchronizationFinished(string path);
        private delegate void ProjectSync_ProjectRemoved(string path);
        private delegate void ProjectSync_ProjectThumbnailsDownloaded(IEnumerable<string> projectFolders);

        /// <summary>
        /// Brings the projects Connect holds into the library: a local store for each new one (cloud only), their records,
        /// team and image; projects that Connect no longer holds are marked removed.
        /// </summary>
        public async Task SyncProjectsAsync(IHost host, bool isInitial, CancellationToken cancellationToken)
        {
            // This outer Started(null) is matched by the Finished(null) in the finally, which is
            // sent even when GetProjectsAsync throws.
            await host.Invoke<ProjectSync_ProjectSynchronizationStarted>(m => m(null)).ConfigureAwait(false);
            try
            {
                var remoteProjects = (await connectClient.GetProjectsAsync().ConfigureAwait(false)).ToList();
                var pulled = new List<string>();
                foreach (var remote in remoteProjects)
                {
                    // The token is checked once per project, before its work. A cancel keeps the
                    // projects already done and skips the rest, the removal pass and the
                    // thumbnails call.
                    cancellationToken.ThrowIfCancellationRequested();
                    // A project's store is the folder named by its remote Identifier;
                    // LocalProjectPaths lists the same folders, so the Except below can match
                    // them.
                    var path = Path.Combine(applicationState.ConnectStoreFolder, remote.Identifier);
                    await host.Invoke<ProjectSync_ProjectSynchronizationStarted>(m => m(path)).ConfigureAwait(false);
                    // A project seen for the first time gets a store holding the current person
                    // and a record with only Identifier and Location. It is marked CloudOnly,
                    // which PullProjectContentAsync later turns into LocalAndCloud.
                    if (!Storage.Exists(path))
                    {
                        // The new storage is disposed before SyncProjectState opens the folder
                        // again.
                        using (var storage = Storage.Create(path, CurrentPerson(), new Project { Identifier = remote.Identifier, Location = remote.Location }))
                        {
                            storage.SetProjectState(ProjectState.CloudOnly);
                        }
                    }

                    await SyncProjectState(path, cancellationToken).ConfigureAwait(false);
                    await PullProjectTeamAsync(host, path, cancellationToken).ConfigureAwait(false);
                    pulled.Add(path);
                    await host.Invoke<ProjectSync_ProjectSynchronizationFinished>(m => m(path)).ConfigureAwait(false);
                }

                // Local stores that the remote list did not name are synced once more, so a failed
                // record pull can mark them RemovedRemotely. OrdinalIgnoreCase makes folder "ABC"
                // match identifier "abc".
                foreach (var path in LocalProjectPaths().Except(pulled, StringComparer.OrdinalIgnoreCase))
                {
                    await SyncProjectState(path, cancellationToken).ConfigureAwait(false);
                }

                // Sent only when the whole loop completes, with the paths pulled in this run.
                await host.Invoke<ProjectSync_ProjectThumbnailsDownloaded>(m => m(pulled)).ConfigureAwait(false);
            }
            finally
            {
                await host.Invoke<ProjectSync_ProjectSynchronizationFinished>(m => m(null)).ConfigureAwait(false);
            }
        }

        public async Task<ProjectState> PullProjectAsync(IHost host, string projectPath, CancellationToken cancellationToken)
        {
            var state = await SyncProjectState(projectPath, cancellationToken).ConfigureAwait(false);
            // Only the two removed states tell the host ProjectRemoved; any other state is
            // returned without a call.
            if (state == ProjectState.RemovedRemotely || state == ProjectState.UserRemoved)
            {
                await host.Invoke<ProjectSync_ProjectRemoved>(m => m(projectPath)).ConfigureAwait(false);
            }
            return state;
        }

        /// <summary>
        /// Brings the project record from Connect and tells whether the project is still there for the user.
        /// </summary>
        public async Task<ProjectState> SyncProjectState(string projectPath, CancellationToken cancellationToken)
        {
            using (var storage = new Storage(projectPath))
            {
                var state = storage.GetProjectState();
                // These states are final here: no remote call is made and nothing is saved.
                if (state == ProjectState.LocalOnly || state == ProjectState.RemovedRemotely || state == ProjectState.UserRemoved)
                {
                    return state;
                }

                // Without a remote client, the state is returned unsaved.
                var remote = await SyncClient.CreateAsync(connectClient, storage, cancellationToken).ConfigureAwait(false);
                if (remote == null)
                {
                    return state;
                }

                // A false result from pulling the record is taken as the project being gone
                // remotely.
                if (!await storage.Project.PullAsync(remote).ConfigureAwait(false))
                {
                    state = ProjectState.RemovedRemotely;
                }
                else
                {
                    // The address comes back as it was sent, where StorageExtensions keeps it.
                    var project = storage.Project.Get();
                    // A null address leaves the stored property as it was.
                    if (project.Address != null)
                    {
                        storage.SetProperty(project, "ProjectAddress", project.Address);
                    }

                    await storage.Persons.PullAsync(remote).ConfigureAwait(false);
                    // The team is pulled first, so this lookup sees the current membership. A
                    // missing user, or one with Deleted set, means UserRemoved.
                    var user = storage.Persons.Get(storage.CurrentUserIdentifier);
                    if (user == null || user.Deleted != null)
                    {
                        state = ProjectState.UserRemoved;
                    }
                    else if (state == ProjectState.Uninitialized)
                    {
                        state = ProjectState.LocalAndCloud;
                    }
                }

                // Reached on every path past the early returns; for example, CloudOnly with the
                // user present is saved unchanged.
                storage.SetProjectState(state);
                return state;
            }
        }

        /// <summary>
        /// Brings the project's team, files, folders, todos and image from Connect; a cloud-only project becomes local and cloud.
        /// </summary>
        public async Task PullProjectContentAsync(IHost host, string projectPath, CancellationToken cancellationToken)
        {
            // The return on a null remote client still runs the finally, so Finished always
            // follows Started.
            await host.Invoke<ProjectSync_ProjectSynchronizationStarted>(m => m(projectPath)).ConfigureAwait(false);
            try
            {
                using (var storage = new Storage(projectPath))
                {
                    var remote = await SyncClient.CreateAsync(connectClient, storage, cancellationToken).ConfigureAwait(false);
                    if (remote == null)
                    {
                        return;
                    }

                    await storage.Persons.PullAsync(remote).ConfigureAwait(false);
                    // Each conflict handed to the callback is logged as a warning with the
                    // entity's identifier.
                    await storage.Files.PullAsync(remote, null, e => log.Warn("Conflict pulling " + e.Entity?.Identifier, e), cancellationToken).ConfigureAwait(false);
                    await storage.Todos.PullAsync(remote).ConfigureAwait(false);
                    await storage.Comments.PullAsync(remote).ConfigureAwait(false);
                    await storage.Project.PullImageAsync(remote, Path.Combine(projectPath, Constants.ProjectImageName)).ConfigureAwait(false);
                    // Reached only after every pull succeeds; an exception leaves the project
                    // CloudOnly.
                    if (storage.GetProjectState() == ProjectState.CloudOnly)
                    {
                        storage.SetProjectState(ProjectState.LocalAndCloud);
                    }
                }
            }
            finally
            {
                await host.Invoke<ProjectSync_ProjectSynchronizationFinished>(m => m(projectPath)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This sends no Started or Finished, unlike the content pull; SyncProjectsAsync calls it
        /// inside its own per-project bracket. It also pulls the team's person thumbnails.
        /// </summary>
        public async Task PullProjectTeamAsync(IHost host, string projectPath, CancellationToken cancellationToken)
        {
            using (var storage = new Storage(projectPath))
            {
                var remote = await SyncClient.CreateAsync(connectClient, storage, cancellationToken).ConfigureAwait(false);
                if (remote != null)
                {
                    await storage.Persons.PullAsync(remote).ConfigureAwait(false);
                    await storage.Thumbnails.PullAsync<Person>(remote).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Creates the project in Connect (or updates its record) and sends its files; the project becomes local and cloud.
        /// </summary>
        /// <returns>The project; null when Connect no longer holds it.</returns>
        public async Task<Project> PushProjectAsync(IHost host, string path, CancellationToken cancellationToken)
        {
            await host.Invoke<ProjectSync_ProjectSynchronizationStarted>(m => m(path)).ConfigureAwait(false);
            try
            {
                using (var storage = new Storage(path))
                {
                    var remote = await SyncClient.CreateAsync(connectClient, storage, cancellationToken).ConfigureAwait(false);
                    // The record is pushed before the files.
                    await storage.Project.PushAsync(remote).ConfigureAwait(false);
                    await storage.Files.PushAsync(remote, null, e => log.Warn("Conflict pushing " + e.Entity?.Identifier, e), cancellationToken).ConfigureAwait(false);
                    // Any other state becomes LocalAndCloud, so a LocalOnly project changes state
                    // after its first push.
                    if (storage.GetProjectState() != ProjectState.LocalAndCloud)
                    {
                        storage.SetProjectState(ProjectState.LocalAndCloud);
                    }
                    return storage.Project.Get();
                }
            }
            catch (Exception exception) when (exception.isProjectDeleted())
            {
                // Only exceptions for which isProjectDeleted holds become a null result; others
                // propagate after the finally has told the host.
                log.Warn($"The project at {path} is no longer in Connect", exception);
                return null;
            }
            finally
            {
                await host.Invoke<ProjectSync_ProjectSynchronizationFinished>(m => m(path)).ConfigureAwait(false);
            }
        }

        public async Task PushProjectImageAsync(IHost host, string projectPath, CancellationToken cancellationToken)
        {
            using (var storage = new Storage(projectPath))
            {
                var remote = await SyncClient.CreateAsync(connectClient, storage, cancellationToken).ConfigureAwait(false);
                var image = Path.Combine(projectPath, Constants.ProjectImageName);
                // The image is pushed only when all three conditions hold; otherwise nothing
                // happens and no error is raised.
                if (remote != null && storage.GetProjectState() != ProjectState.LocalOnly && File.Exists(image))
                {
                    await storage.Project.PushImageAsync(remote, image).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Deletes the local copy of the project; the project in Connect stays.
        /// </summary>
        public async Task RemoveProjectAsync(IHost host, string path)
        {
            // The deletion runs on the thread pool. Attributes are cleared first because
            // Directory.Delete fails on read-only files.
            await Task.Run(() =>
            {
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(path, true);
            }).ConfigureAwait(false);
            // The host hears of the removal only after the deletion succeeds.
            await host.Invoke<ProjectSync_ProjectRemoved>(m => m(path)).ConfigureAwait(false);
        }

        public ProjectAddress GetProjectAddress(string projectPath)
        {
            using (var storage = new Storage(projectPath))
            {
                // The result is never null: a missing address gives an empty ProjectAddress.
                return storage.GetProjectAddress() ?? new ProjectAddress();
            }
        }

        /// <summary>
        /// Keeps the project's address, and sends it to Connect with the project record when the project is there.
        /// </summary>
        public async Task<bool> UpdateAddressAsync(string projectPath, ProjectAddress address)
        {
            using (var storage = new Storage(projectPath))
            {
                var project = storage.Project.Get();
                // The address is kept twice: as JSON on the record, flagged IsModified for the
                // push, and through SetProjectAddress, which GetProjectAddress reads. Both are
                // saved before any remote call.
                project.Address = address == null ? null : JsonConvert.SerializeObject(address);
                project.IsModified = true;
                storage.Project.Update(project);
                storage.SetProjectAddress(address);
                var remote = await SyncClient.CreateAsync(connectClient, storage).ConfigureAwait(false);
                if (remote != null && storage.GetProjectState() != ProjectState.LocalOnly)
                {
                    await storage.Project.PushAsync(remote).ConfigureAwait(false);
                }
            }
            // True whenever no exception is thrown.
            return true;
        }

        public Task<ProjectSettings> GetProjectSettingsAsync(string projectPath)
        {
            using (var storage = new Storage(projectPath))
            {
                // A synchronous read wrapped in a completed task; the store is disposed before the
                // caller gets the task.
                return Task.FromResult(storage.Project.Get().Settings);
            }
        }

        /// <summary>
        /// Gives the project the licence, in Connect too unless it is local only.
        /// </summary>
        public async Task<bool> UpdateLicenseAsync(string projectPath, string licenseId)
        {
            using (var storage = new Storage(projectPath))
            {
                var project = storage.Project.Get();
                project.LicenseIdentifier = licenseId;
                storage.Project.Update(project);
                if (storage.GetProjectState() != ProjectState.LocalOnly)
                {
                    await storage.Project.PushAsync(await SyncClient.CreateAsync(connectClient, storage).ConfigureAwait(false)).ConfigureAwait(false);
                }
                return true;
            }
        }

        public async Task RemovePersonFromProject(string projectPath, string personIdentifier)
        {
            using (var storage = new Storage(projectPath))
            {
                var project = storage.Project.Get();
                // The member is removed through a project client built from the stored Identifier
                // and Location. The local team is then pulled again to show the change.
                var projectClient = await connectClient.GetProjectClientAsync(new Brimeto.Connect.Client.Models.Project { Identifier = project.Identifier, Location = project.Location }).ConfigureAwait(false);
                await projectClient.Members.RemoveAsync(personIdentifier).ConfigureAwait(false);
                await storage.Persons.PullAsync(await SyncClient.CreateAsync(connectClient, storage).ConfigureAwait(false)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets how the user is told of the object's activities in the project; instantly, unless the user changed it.
        /// </summary>
        public Task<NotificationSettings> GetProjectNotificationSettingsAsync(string projectPath, string objectName, string activityName)
        {
            using (var storage = new Storage(projectPath))
            {
                // A missing property gives the default of instant notification; the key depends
                // only on objectName.
                return Task.FromResult(storage.TryGetProperty(storage.Project.Get(), NotificationSettingsKey + objectName, out var settings)
                    ? JsonConvert.DeserializeObject<NotificationSettings>(settings)
                    : new NotificationSettings { InstantNotification = true });
            }
        }

        public Task SetProjectNotificationSettingsAsync(string projectPath, string objectName, NotificationSettings notificationSettings)
        {
            using (var storage = new Storage(projectPath))
            {
                // Overwrites any earlier settings for the object, then returns a completed task.
                storage.SetProperty(storage.Project.Get(), NotificationSettingsKey + objectName, JsonConvert.SerializeObject(notificationSettings));
            }
            return Task.FromResult(0);
        }

        private IEnumerable<string> LocalProjectPaths()
        {
            var folder = applicationState.ConnectStoreFolder;
            // Only subfolders that Storage.Exists accepts are listed; a missing store folder gives
            // an empty list.
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Where(Storage.Exists).ToList() : new List<string>();
        }

        private Person CurrentPerson()
        {
            var user = applicationState.CurrentTIDUser;
            // With no CurrentTIDUser, the identifier falls back to ConnectUserId, and the names
            // and email are null.
            return new Person { Identifier = user?.UniqueId ?? applicationState.ConnectUserId, FirstName = user?.GivenName, LastName = user?.FamilyName, Email = user?.Email };
        }
    }
}
