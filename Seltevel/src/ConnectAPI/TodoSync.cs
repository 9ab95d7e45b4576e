/*
 * Keeps the current project's local to-do store in step with the Brimeto Connect service: it
 * pushes local to-dos and comments, pulls all to-dos or one to-do with its comments, downloads a
 * to-do's file attachments, and reports the current user's access to a to-do. Each operation opens
 * its own Storage on the application state's current project path. All but the access check build
 * a SyncClient from that storage, and a null client ends the operation without error. Push and
 * pull signal the host from their finally blocks, so listeners are told even after a failure or
 * early return. Attachment pulls run one at a time through a single semaphore, which Dispose
 * disposes.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Seltevel.Common;
using Fusion;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data.Sync;
using Brimeto.Connect.Data;
using System.Collections.Generic;
using System.Threading;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ConnectAPI
{
    public class TodoSync : ITodoSync, IDisposable
    {
        private readonly IBrimetoConnectClient connectClient;
        private readonly IApplicationState applicationState;
        private readonly IFileSynchronizer fileSync;
        private readonly ILogger log;

        /// <summary>
        /// These delegate types are used only as type arguments to host.Invoke, together with a
        /// lambda that calls the delegate: pre-pull, pulled with a to-do identifier, and pushed.
        /// </summary>
        delegate void ToDoSync_PrePull();
        delegate void ToDoSync_Pulled(string todoIdentifier);

        delegate Task ToDoSync_Pushed();

        /// <summary>
        /// The initial count of 1 lets only one PullAttachmentsAsync run at once; later callers
        /// wait in WaitAsync.
        /// </summary>
        private SemaphoreSlim pullMutex = new SemaphoreSlim(1);
        private bool disposedValue;

        public TodoSync(IApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient, IFileSynchronizer fileSync)
        {
            this.connectClient = connectClient;
            this.applicationState = applicationState;
            this.fileSync = fileSync;
            this.log = logger;
        }

        /// <summary>
        /// Returns "FULL_ACCESS" for an admin, the creator or an assignee, and "READ" in every
        /// other case; the storage is opened without a SyncClient, so only local data decides.
        /// </summary>
        public string GetCurrentUserAccessLevel(string todoId)
        {
            using (var storage = new Storage(this.applicationState.CurrentProjectPath, null))
            {
                var currentUser = storage.Persons.Get(storage.CurrentUserIdentifier);
                // The role is checked before the to-do is looked up, so an admin gets full access
                // even for an identifier missing from local storage; the comparison ignores case.
                if ("ADMIN".Equals(currentUser?.Role, StringComparison.InvariantCultureIgnoreCase))
                {
                    return "FULL_ACCESS";
                }

                var todo = storage.Todos.Get(todoId);
                // An unknown to-do or a current user missing from storage falls back to read-only
                // rather than throwing.
                if (todo == null || currentUser == null)
                {
                    return "READ";
                }

                if (todo.CreatedBy.Identifier == currentUser.Identifier)
                {
                    return "FULL_ACCESS";
                }

                if (todo.AssignedTo.Any(pp => pp.Identifier == currentUser.Identifier))
                {
                    return "FULL_ACCESS";
                }
            }

            return "READ";
        }

        public async Task PushAsync(IHost host, CancellationToken cancellationToken)
        {
            try
            {
                using (var storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    var syncClient = await SyncClient.CreateAsync(this.connectClient, storage).ConfigureAwait(false);
                    if (syncClient == null)
                    {
                        return;
                    }

                    // Both pushes run inside the license-checked action for the file-attachment
                    // limit, with to-dos pushed before comments.
                    await LicenseCheckedTask.RunAction(host, LicenseLimitType.FileAttachment, async () =>
                    {
                        await storage.Todos.PushAsync(syncClient, null, null, cancellationToken).ConfigureAwait(false);
                        await storage.Comments.PushAsync(syncClient, null, null, cancellationToken).ConfigureAwait(false);
                    });
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Failed to sync Todo's", ex);
                // The error is logged and then rethrown, so the caller still sees the failure.
                throw;
            }
            finally
            {
                // Runs on success, failure and the null-client return alike, so the pushed signal
                // is always sent.
                host.Invoke<ToDoSync_Pushed>(m => m()).ConfigureAwait(false);
            }
        }

        public async Task PullAsync(IHost host)
        {
            try
            {
                // The pre-pull signal goes out before storage is opened, and therefore also
                // precedes a null-client return.
                host.Invoke<ToDoSync_PrePull>(m => m()).ConfigureAwait(false);

                using (var storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    var syncClient = await SyncClient.CreateAsync(this.connectClient, storage);
                    if (syncClient == null)
                    {
                        return;
                    }
                    await storage.Todos.PullAsync(syncClient);
                    await storage.Comments.PullAsync(syncClient);
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Problem pulling Todos", ex);
                throw;
            }
            finally
            {
                // A null identifier marks the end of a full pull; the single-to-do overload passes
                // its own identifier instead.
                host.Invoke<ToDoSync_Pulled>(m => m(null)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Refreshes only a to-do already held in local storage and returns null when there is no
        /// client, no cached to-do, or the pull itself yields null.
        /// </summary>
        public async Task<Brimeto.Connect.Data.Models.Todo> PullAsync(IHost host, string todoId)
        {
            Brimeto.Connect.Data.Models.Todo pulled = null;

            try
            {
                using (var storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    var syncClient = await SyncClient.CreateAsync(this.connectClient, storage).ConfigureAwait(false);
                    if (syncClient == null)
                    {
                        return pulled;
                    }

                    var cachedTodo = storage.Todos.Get(todoId);
                    if (cachedTodo != null)
                    {
                        pulled = await storage.Todos.PullAsync(syncClient, cachedTodo).ConfigureAwait(false);
                        if (pulled != null)
                        {
                            // Comments are pulled only when the to-do pull returned a result.
                            await storage.Comments.PullAsync(syncClient, cachedTodo).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Problem pulling Todo", ex);
                throw;
            }
            finally
            {
                host.Invoke<ToDoSync_Pulled>(m => m(todoId)).ConfigureAwait(false);
            }

            return pulled;
        }

        public async Task PullAttachmentsAsync(IHost host, string todoId, Progress progress, IEnumerable<long> attachedFileIds = null)
        {
            // The wait sits before the try, so the finally releases the semaphore only after it
            // was acquired, including on the null-client return.
            await this.pullMutex.WaitAsync();
            try
            {
                //get full todo with AttachedFileIds
                using (var storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    var syncClient = await SyncClient.CreateAsync(this.connectClient, storage).ConfigureAwait(false);
                    if (syncClient == null)
                    {
                        return;
                    }

                    var cachedTodo = storage.Todos.Get(todoId);
                    if (cachedTodo != null)
                    {
                        // For example, two files named "plan.pdf" with revisions 2 and null group
                        // together, the null counts as 1, and only revision 2 is downloaded;
                        // attachment targets with an id of 0 or less are skipped.
                        var attachments = storage.Attachments.GetTargets<Brimeto.Connect.Data.Models.LocalFile>(cachedTodo)      //attachments entity descriptors
                            .Where(aa => aa.Id > 0)                   //implementations limited to local file, assumption
                            .Select(aa => storage.Files.Get(aa.Id))   // grab file
                            .GroupBy(ff => ff.Name)                   //just in case
                            .Select(grouping => grouping.MaxBy(groupItems => groupItems.Revision ?? 1));

                        foreach (var f in attachments)
                        {
                            // Files download one after another; failures are logged inside the
                            // helper, so one failed file does not stop the rest.
                            await DownloadFileAttachmentAsync(host, f, attachedFileIds, progress);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to pull ToDo attachments", ex);
                throw;
            }
            finally
            {
                this.pullMutex.Release();
            }
        }

        /// <summary>
        /// Downloads one attachment unless progress is cancelled or the file is not in
        /// attachedFileIds, where a null list means every file; exceptions are logged and not
        /// rethrown.
        /// </summary>
        private async Task DownloadFileAttachmentAsync(IHost host, Brimeto.Connect.Data.Models.LocalFile f, IEnumerable<long> attachedFileIds, Progress progress)
        {
            try
            {
                using (var storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    //If progress is cancelled then do not proceed with full file download
                    if (!progress.CancellationToken.IsCancellationRequested)
                    {
                        if (attachedFileIds == null || attachedFileIds.Contains(f.Id))
                        {
                            //dont attempt to download if marked locally as deleted
                            if (storage.GetState(f.Id) == EntityState.Deleted)
                            {
                                f.Delete();
                                return;
                            }

                            //delete local download
                            f.Discard();

                            //other files downloading
                            progress?.Report("Downloading " + f.Name, true);

                            // The file's local copy is discarded first, so the content is
                            // downloaded fresh from the service.
                            await this.fileSync.PullContentAsync(host, f.Id, progress).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error($"Failed to download todo file attachment name={f.Name}, rev={f.Revision}, id={f.Identifier}, version={f.Version}", ex);
            }
        }

        /// <summary>
        /// The disposedValue flag makes repeated calls harmless; the semaphore is disposed only on
        /// the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.pullMutex.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }
    }
}
