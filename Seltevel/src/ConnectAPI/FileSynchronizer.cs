/*
 * Synchronizes the files of the current project between local storage and a remote sync service.
 * Each operation opens a Storage on applicationState.CurrentProjectPath and creates a remote
 * client from connectClient and that storage. It then pulls or pushes the file list, or the
 * contents of one file or file version. Progress callbacks send values from 0 to 100 as
 * percentages and any other value as a text-only report. Failures are logged, and after content
 * pulls, folder syncs and uploads, HandleProjectDeletedException lets the host react when the
 * project was deleted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Fusion;
using Seltevel.Common;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Sync;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ConnectAPI
{
    public class FileSynchronizer : IFileSynchronizer
    {
        private readonly IApplicationState applicationState;
        private readonly ILogger log;
        private readonly IBrimetoConnectClient connectClient;
        /// <summary>
        /// Transfer options shared by both content downloads; they are set once in the constructor
        /// and only read afterwards.
        /// </summary>
        private readonly FileTransferOptions downloadOptions;

        public FileSynchronizer(IApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient)
        {
            this.applicationState = applicationState;
            this.log = logger;
            this.connectClient = connectClient;

            // The buffer is 100 × 1,048,576 = 104,857,600 bytes.
            downloadOptions = new FileTransferOptions { BufferSize = 1048576 * 100 };
        }

        /// <summary>
        /// Pulls the file list only. Creating the client ignores cancellation because it gets
        /// CancellationToken.None, so only the pull honours cancellationToken. Per-entity failures
        /// go to SyncExceptionHandler, and anything else is logged and not rethrown.
        /// </summary>
        public async Task PullAsync(IHost host, CancellationToken cancellationToken)
        {
            try
            {
                using (Storage storage = new Storage(applicationState.CurrentProjectPath))
                {
                    IRemoteStorage remoteStorage = await SyncClient.CreateAsync(connectClient, storage,CancellationToken.None).ConfigureAwait(false);

                    storage.Project.Get();
                    await storage.Files.PullAsync(remoteStorage,null,SyncExceptionHandler,cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to pull files", e);
            }
        }

        /// <summary>
        /// Delegates to DownloadFile, which has no catch of its own, so its exceptions are logged
        /// here with the id and never reach the caller.
        /// </summary>
        public async Task PullContentAsync(IHost host, long identifier, Progress progress)
        {
            try
            {
                await DownloadFile(identifier, progress).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                log.Error(string.Format("Unable to pull file, id={0}",identifier), e);
            }
        }

        /// <summary>
        /// A null fileVersion returns without any report or log.
        /// </summary>
        public async Task PullContentAsync(IHost host, FileVersion fileVersion, Progress progress)
        {
            if (fileVersion == null)
                return;
            try
            {
                using (Storage storage = new Storage(applicationState.CurrentProjectPath))
                {
                    IRemoteStorage remoteStorage = await SyncClient
                        .CreateAsync(connectClient, storage, CancellationToken.None).ConfigureAwait(false);
                    if (remoteStorage == null)
                        return;

                    progress?.Report($"Downloading {fileVersion.Name}...");
                    
                    // A row must match both Version and Identifier. When none matches, nothing is
                    // downloaded, and more than one match makes SingleOrDefault throw, which ends
                    // in the catch below.
                    var dbFileVersion = storage.FileVersions.SingleOrDefault(vv =>
                        vv.Version == fileVersion.Version && vv.Identifier == fileVersion.Identifier);
                    if (dbFileVersion != null)
                        await dbFileVersion.PullAsync(remoteStorage, downloadOptions, null,
                                (m) =>
                                {
                                    // For example, m = 42 reports 42 percent with the current
                                    // text, while m = -1 keeps the text and drops the percentage.
                                    if (m >= 0 && m <= 100)
                                    {
                                        progress?.Report(progress.Text, m, progress.Cancelable);
                                    }
                                    else
                                        progress?.Report(progress.Text, progress.Cancelable);
                                }, progress.CancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // GetBaseException unwraps to the innermost exception, so a project-deleted error
                // wrapped by the async or sync layers is still recognised.
                HandleProjectDeletedException(host, e.GetBaseException(), applicationState.CurrentProjectPath);
                log.Error("Unable to pull fileVersion, id="+fileVersion.Identifier, e);
            }
        }

        /// <summary>
        /// Returns UploadFile's result, which is false when no sync client was created or when
        /// UploadFile caught an exception. Anything that still escapes is logged here and rethrown.
        /// </summary>
        public async Task<bool> PushAsync(IHost host, long identifier, Progress progress)
        {
            try
            {
                return await UploadFile(host, identifier, progress).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                log.Error(string.Format("Unable to push file, id={0}",identifier), e);
                throw;
            }
        }

        /// <summary>
        /// Runs a full pull before a full push, so remote changes are taken in before local ones
        /// are sent. Both steps use progress.CancellationToken, so progress must not be null.
        /// </summary>
        public async Task SyncFolders(IHost host, Progress progress)
        {
            try
            {
                using (Storage storage = new Storage(applicationState.CurrentProjectPath))
                {
                    IRemoteStorage syncClient = await SyncClient
                        .CreateAsync(connectClient, storage,CancellationToken.None)
                        .ConfigureAwait(false);

                    if (syncClient == null)
                        return;

                    await storage.Files.PullAsync(syncClient,null,null, progress.CancellationToken);
                    await storage.Files.PushAsync(syncClient, null,null,progress.CancellationToken);
                }
            }
            catch (Exception e)
            {
                HandleProjectDeletedException(host, e.GetBaseException(), applicationState.CurrentProjectPath);
                log.Error("Unable to sync folders", e);
            }
        }

        /// <summary>
        /// Returns quietly when no local record exists for the identifier. The progress calls are
        /// not null-conditional here, so callers must pass a progress object.
        /// </summary>
        private async Task DownloadFile(long identifier, Progress progress)
        {
            using (Storage storage = new Storage(applicationState.CurrentProjectPath))
            {
                LocalFile localFile = storage.Files.Get(identifier);
                if (localFile == null)
                    return;

                // this can happen if file is deleted/moved in Explorer
                if (localFile.GetStatus() == LocalFileStatus.DeletedLocal)
                {
                    localFile.Delete();// this is needed to remove local file
                    return;
                }

                // The client is created only after the local checks, so a missing or locally
                // deleted file never starts a remote session.
                IRemoteStorage syncClient = await SyncClient.CreateAsync(connectClient, storage,CancellationToken.None).ConfigureAwait(false);
                if (syncClient == null)
                    return;

                progress.Report($"Downloading {localFile.Name}...");

                await localFile.PullAsync(syncClient, downloadOptions, 
                    null,
                    (m) =>
                    {
                        if (m >= 0 && m <= 100)
                        {
                            progress.Report(progress.Text, m, progress.Cancelable);
                        }
                        else
                            progress.Report(progress.Text, progress.Cancelable);
                    }, progress.CancellationToken).ConfigureAwait(false);
            }
        }

        // Upploads the contents of the file
        private async Task<bool> UploadFile(IHost host, long identifier, Progress progress)
        {
            // Uploads one file. A local delete is propagated through a full sync, and any other
            // file is pushed after its parent folder is brought in line.
            try
            {
                // The client is built from a separate storage that GetSyncClient disposes, then
                // used with the new storage opened inside the action.
                var syncClient = await GetSyncClient().ConfigureAwait(false);
                if (syncClient == null)
                    return false;

                var success = false;
                // The work runs as the action given to LicenseCheckedTask.RunAction under the
                // SyncProject limit. success is written inside the lambda and read after the
                // await, so it stays false if the action does not set it.
                await LicenseCheckedTask.RunAction(host, LicenseLimitType.SyncProject, async () =>
                {
                    using (var storage = new Storage(applicationState.CurrentProjectPath))
                    {
                        LocalFile localFile = storage.Files.Get(identifier);
                        // For a deleted file, the push sends the deletion and the pull refreshes
                        // state. The result counts as success only if the entity ends up Removed.
                        if (storage.GetState(localFile) == EntityState.Deleted)
                        {
                            // if file is deleted, push it
                            await storage.Files.PushAsync(syncClient, null, SyncExceptionHandler, progress.CancellationToken);
                            await storage.Files.PullAsync(syncClient, null, null, progress.CancellationToken);

                            // should be deleted on the server as well
                            success = storage.GetState(localFile) == EntityState.Removed;
                        }
                        else
                        {
                            // storage folder (remote folder) needs to be sync first
                            localFile = await SynStorageFiles(storage, localFile, syncClient, progress, identifier);
                            // The localFile pushed here is the instance returned by
                            // SynStorageFiles, which may have been reloaded.
                            await localFile.PushAsync(syncClient, m =>  {
                                if (m >= 0 && m <= 100)
                                {
                                    progress.Report(progress.Text, m);
                                }
                                else
                                    progress.Report(progress.Text);
                            }, progress.CancellationToken).ConfigureAwait(false);

                            // Reached only when the push completed without throwing.
                            success = true;
                        }

                        localFile = null;
                    }
                });
                return success;
            }
            catch (Exception e)
            {
                HandleProjectDeletedException(host, e.GetBaseException(), applicationState.CurrentProjectPath);
                log.Error("Failed to upload file", e);
            }

            return false;
        }

        /// <summary>
        /// Acts only when the parent folder's state is Modified. It pulls and then pushes the whole
        /// file list, then reloads the file by identifier so the caller works with the refreshed
        /// entity.
        /// </summary>
        private async Task<LocalFile> SynStorageFiles(Storage storage, 
            LocalFile localFile, IRemoteStorage syncClient, Progress progress, long identifier)
        {
            var storageState = storage.GetState(localFile.ParentFolder);
            if (storageState == EntityState.Modified)
            {
                // The parent identifier from before the sync is kept so the loop below can tell
                // whether it has changed.
                var guidId = localFile.ParentFolder.Identifier;

                await storage.Files.PullAsync(syncClient, null,
                        null,
                        progress.CancellationToken);

                await storage.Files.PushAsync(syncClient, null,
                        null,
                        progress.CancellationToken);

                localFile = storage.Files.Get(identifier);
                int waits = 0;
                // Waits at most 10 times for 500 ms, which is 5 seconds. Waits counts 0 to 9
                // before the check fails at 10, and the loop exits early once neither parent
                // identifier equals guidId.
                while (waits++ < 10 && (localFile.ParentFolder.Identifier == guidId || localFile.Parent.Identifier == guidId))
                {
                    await Task.Delay(500);
                }
            }
            return localFile;
        }

        /// <summary>
        /// Undeletes the folder, then walks up through ParentFolder while each ancestor is
        /// DeletedLocal, stopping at the first one that is not. The chain must reach such an
        /// ancestor, because ParentFolder is read at every step.
        /// </summary>
        private void UndeleteFolderRecursively(LocalFile folder)
        {
            folder.Undelete();
            var parent = folder.ParentFolder;
            while (parent.GetStatus() == LocalFileStatus.DeletedLocal)
            {
                parent.Undelete();

                parent = parent.ParentFolder;
            }
        }

        /// <summary>
        /// The storage passed to CreateAsync is disposed as soon as the client has been returned.
        /// </summary>
        private async Task<IRemoteStorage> GetSyncClient()
        {
            using (var storage = new Storage(applicationState.CurrentProjectPath))
            {
                return await SyncClient.CreateAsync(connectClient, storage, CancellationToken.None)
                    .ConfigureAwait(false);
            }
        }

        // I am not altogether sure why this is all required, sometimes if a directoy or project is created then deleted
        //and then retsored, the project or directory in the transient storage doesnt match the remote stoare
        // I think that the transient storae was created after the delete. A better option may be to
        // perform an incremental sync, but this can acatually cause project data loss.
        private async Task SyncFoldersAsync(IStorage storage, IRemoteStorage syncClient, LocalFile localFile, CancellationToken cancellationToken)
        {
            // Uses the same pull-then-push rule as SynStorageFiles, but without reloading the file
            // or waiting for the identifier to change.
            var storageState = storage.GetState(localFile.ParentFolder);
            if (storageState == EntityState.Modified)
            {
                await storage.Files.PullAsync(syncClient, null, null,
                        cancellationToken);

                await storage.Files.PushAsync(syncClient, null, null,
                        cancellationToken);
            }
        }

        /// <summary>
        /// Passed as the per-entity handler to PullAsync and to the deleted-file push. It logs the
        /// message together with the failing entity.
        /// </summary>
        private void SyncExceptionHandler(SynchronizationException synchronizationException)
        {
            log.Error($"File sync failed: {synchronizationException.Message}, entity: {synchronizationException.Entity}.", synchronizationException);
        }

        /// <summary>
        /// The delegate type selects the host handler that Host.Invoke calls. onException is passed
        /// as true to mark a call from the failure path.
        /// </summary>
        private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);

        /// <summary>
        /// Calls the host only when the base exception counts as project-deleted by
        /// isProjectDeleted. Because the method is async void, callers go on to log without waiting
        /// for the host call to finish.
        /// </summary>
        private async void HandleProjectDeletedException(IHost Host, Exception baseX, string projectPath)
        {
            if (baseX.isProjectDeleted())
            {
                await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m(projectPath, true));
            }
        }
    }

    public static class ProgressExtensions
    {
        /// <summary>
        /// Uses the same range rule as the progress callbacks above, and any exception from Report
        /// is swallowed.
        /// </summary>
        public static void TryReport(this Progress progress, string text, double progressPercentage)
        {
            try
            {
                if (progressPercentage >= 0 && progressPercentage <= 100)
                {
                    progress.Report(text, progressPercentage);
                }
                else
                    progress.Report(text);
            }
            catch { } // Prevent reporting on upload failures during timeout.
        }

        /// <summary>
        /// The same as the overload above, but it also passes the cancelable flag to both kinds of
        /// report.
        /// </summary>
        public static void TryReport(this Progress progress, string text, double progressPercentage, bool cancelable)
        {
            try
            {
                if (progressPercentage >= 0 && progressPercentage <= 100)
                {
                    progress.Report(text, progressPercentage, cancelable);
                }
                else
                    progress.Report(text, cancelable);
            }
            catch { } // Prevent reporting on upload failures during timeout.
        }
    }
}
