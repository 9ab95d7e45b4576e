/*
 * Tracks edits to a project's file attachment list and saves them in batches. Events from the
 * attachment selector, for list changes and for changes to each attachment's properties, queue
 * attachments into the additions, updates and deletions maps. A 200 ms dispatcher timer stops
 * itself after a tick and then runs DeferredSave; each new change stops the timer and starts it
 * again, so a burst of edits becomes one save. DeferredSave holds a single-slot semaphore while
 * DoSavePage works through deletions, then additions, then updates, then pending job unlinks,
 * copying and clearing each map before using it so that later edits go into the next batch.
 * Initialization clears every queue and reattaches the change handler only when a project is open.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Fusion;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectSetup
{
    public class ProjectSetupFileBaseViewModel : ProjectSetupBaseViewModel, IFileAdditionHandler, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares it. The folder for a batch of added files other than
        /// feature code files; DoSaveAddPage sets it back to "Configuration" after each batch.
        /// </summary>
        public static string PathToSave { get; set; } = "Configuration";

        /// <summary>
        /// Set only by the constructor that takes parameters; HandleAddAsync reads it.
        /// </summary>
        private readonly IFileConflictResolver fileConflictResolver;
        /// <summary>
        /// Passed to the conflict resolver when a file is added.
        /// </summary>
        protected virtual bool ExportJobs { get; set; }

        /// <summary>
        /// The value is the settings the file gets tagged with. Entries with a null value are
        /// sorted by file extension in DoSaveAddPage.
        /// </summary>
        private ConcurrentDictionary<FileAttachment, SettingsData> additions = new ConcurrentDictionary<FileAttachment, SettingsData>();
        /// <summary>
        /// Only the keys are read, so this map and the next work as concurrent sets. AddOrUpdate
        /// with (k, v) =&gt; v keeps the first entry, so queuing the same attachment twice does no
        /// harm.
        /// </summary>
        private ConcurrentDictionary<FileAttachment, int> updates = new ConcurrentDictionary<FileAttachment, int>();
        private ConcurrentDictionary<FileAttachment, int> deletions = new ConcurrentDictionary<FileAttachment, int>();
        private ConcurrentDictionary<long, List<long>> jobUnlinks { get; set; } = new ConcurrentDictionary<long, List<long>>();

        /// <summary>
        /// A count of one lets only one DeferredSave run at a time.
        /// </summary>
        private SemaphoreSlim saveMutex = new SemaphoreSlim(1);
        private DispatcherTimer saveTimer;
        /// <summary>
        /// Not null while a save or delete is running; the change handlers spin until it is null
        /// before they queue anything.
        /// </summary>
        protected Progress saveProgress;

        private bool isInitializing;

        /// <summary>
        /// Builds the selector in editing mode from the inherited aos value. This constructor
        /// creates no save timer and no conflict resolver.
        /// </summary>
        public ProjectSetupFileBaseViewModel()
        {
            this.FileAttachmentSelector = new FileAttachmentSelector(this.aos) { IsEditing = true };
        }


        public ProjectSetupFileBaseViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger, ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, IFileConflictResolver fileConflictResolver, ICoordinatesApiClient coordinatesAPIClient) : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.fileConflictResolver = fileConflictResolver;
            this.FileAttachmentSelector = new FileAttachmentSelector(applicationState) { IsEditing = true };

            // This DispatcherTimer constructor starts the timer at once, which is why it is
            // stopped on the line after the next. DeferredSave is attached before the Stop
            // handler, so each tick runs the save and then stops the timer, making it fire once
            // per Start.
            this.saveTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Normal, DeferredSave, Dispatcher.CurrentDispatcher);
            this.saveTimer.Tick += (sender, args) => { (sender as DispatcherTimer).Stop(); };
            this.saveTimer.Stop();
        }


        public bool IsInitializing
        {
            get { return this.isInitializing; }
            set { SetValue(ref this.isInitializing, value); }
        }

        public Progress SaveProgress
        {
            get { return this.saveProgress; }
            set
            {
                this.SetValue(ref this.saveProgress, value);

                // Raising the change when the value is cleared makes the view fetch a new
                // AttachmentListViewParam after a save or delete has finished.
                if (value == null)
                    RaisePropertyChanged("AttachmentListViewParam");
            }
        }

        public IFileAttachmentSelector FileAttachmentSelector { get; set; }

        /// <summary>
        /// Each get builds a new object, so the view receives a fresh instance after every change
        /// notification.
        /// </summary>
        public AttachmentListViewParam AttachmentListViewParam
        {
            get
            {
                return new AttachmentListViewParam() { Selector = this.FileAttachmentSelector, FileAdditionHandler = this };
            }
        }

        /// <summary>
        /// Reloads the selector only when another sender changed files that share a ConnectTag with
        /// this page's settings. For example, a change tagged CoordinateSystemFileTag reloads a
        /// page whose SettingsItems include that tag, and is ignored otherwise.
        /// </summary>
        [PublishedMethod(InvokeIn.Background)]
        public async Task ProjectSetup_FilesChangedExternally(object sender, IEnumerable<SettingsData> settings)
        {
            if (sender != this && this.SettingsItems.Any(ss => settings.Select(xs => xs.ConnectTag).Contains(ss.ConnectTag)))
            {
                await this.InitFileSelector();
            }
        }

        /// <summary>
        /// Runs DoInit on the thread pool. IsInitializing stays true until DoInit ends, whether it
        /// succeeds or faults; a fault is logged.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.IsInitializing = true;
            Task.Run(async () =>
            {
                await this.DoInit().ContinueWith((t) =>
                {
                    t.LogErrors(this.aot, "project setup files base");
                    this.IsInitializing = false;
                });
            });
        }

        /// <summary>
        /// The work is marshalled onto the UI dispatcher. Invoke returns the task from the async
        /// lambda, and awaiting it waits for the whole reload.
        /// </summary>
        private async Task DoInit()
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {

                // The handler is detached first so that clearing the selector and the queues is
                // not treated as a user edit.
                this.FileAttachmentSelector.FilesChanged -= this.Files_CollectionChanged;
                this.FileAttachmentSelector.Clear();

                this.additions.Clear();
                this.updates.Clear();
                this.deletions.Clear();
                this.jobUnlinks.Clear();


                if (this.ProjectIsOpen)
                {
                    // Attaching the handler again before loading means any Add events raised
                    // during the load subscribe to each attachment's PropertyChanged. Loaded
                    // attachments with a nonzero Id are not queued as additions.
                    this.FileAttachmentSelector.FilesChanged += this.Files_CollectionChanged;

                    await this.InitFileSelector();

                    // The save notice is sent with false when the work ends and with true when a
                    // save starts.
                    this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(false));
                }
            });
        }

        /// <summary>
        /// Same reset as Initialize, but awaited inline rather than started on the thread pool.
        /// </summary>
        protected override async Task DoProjectSelected()
        {
            this.IsInitializing = true;
            await this.DoInit().ContinueWith((t) =>
            {
                t.LogErrors(this.aot, "project setup files base");
                this.IsInitializing = false;
            });
        }

        protected virtual Task InitFileSelector() { return Task.FromResult(0); }

        /// <summary>
        /// The progress is cleared first so the view gets AttachmentListViewParam again, and then a
        /// new one is set. If the argument is not a sequence of FileAttachment, only the progress
        /// is shown and cleared.
        /// </summary>
        public async Task DeleteFiles(object filelist)
        {
            this.SaveProgress = null;
            this.SaveProgress = new Progress();
            this.RaisePropertyChanged("SaveProgress");
            this.SaveProgress.Report("Deleting ...");

            try
            {
                if (filelist is IEnumerable<FileAttachment> files)
                    await this.RemoveDeletedFiles(this.SaveProgress, this.SettingsItems, files);
            }
            finally
            {
                this.SaveProgress = null;
            }
        }


        /// <summary>
        /// Used as the timer callback, so it is async void. When no project is open it only takes
        /// and releases the semaphore.
        /// </summary>
        private async void DeferredSave(object sender, EventArgs e)
        {
            await this.saveMutex.WaitAsync();

            if (this.ProjectIsOpen)
            {
                this.SaveProgress = new Progress();
                this.SaveProgress.Report("Saving ...");
                this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(true));

                // ContinueWith runs whether or not the save faults, so the progress and the save
                // notice are always reset.
                await this.DoSavePage().ContinueWith((t) =>
                {
                    t.LogErrors(this.aot, "Unexpected error saving project file changes");
                    this.SaveProgress = null;
                    this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(false));
                });
            }

            this.saveMutex.Release();
        }

        /// <summary>
        /// Queued additions that already have settings are sent as they are. Those with a null
        /// value are sorted by case-insensitive extension against the Config lists: a match in
        /// CoordinateSystemFileExtensions gets CoordinateSystemFileTag, a WMS match gets
        /// WebMapService, a feature code match gets FeatureCodeLibrary, and any other file gets
        /// untagged MultiFile settings. Returns the store ids of the files that were pushed.
        /// </summary>
        internal async Task<IEnumerable<long>> DoSaveAddPage()
        {
            // Snapshot the additions, then clear the queue so edits made during the upload queue a
            // new batch.
            var fullWorry = this.additions.Where(kv => kv.Value != null).ToArray();
            var addsNoWorry = this.additions.Except(fullWorry).Select(kv => kv.Key).ToArray();
            this.additions.Clear();



            var fxlSettings = addsNoWorry.Where(ff => Config.FeatureCodeExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)));
            var fxlFiles = fxlSettings.Select(aa => new TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new SettingsData[] { new SettingsData { ConnectTag = SettingsData.FeatureCodeLibrary, MultiFile = true } } });

            var wmsSettings = addsNoWorry.Where(ff => Config.WebMapServiceExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)));
            var wmsFiles = wmsSettings.Select(aa => new TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new SettingsData[] { new SettingsData { ConnectTag = SettingsData.WebMapService, MultiFile = true } } });

            var csSettings = addsNoWorry.Where(ff => Config.CoordinateSystemFileExtensions.Any(xx => xx.Equals(ff.Extension, StringComparison.InvariantCultureIgnoreCase)));
            var genSettings = addsNoWorry.Except(csSettings)
                                         .Except(fxlSettings)
                                         .Except(wmsSettings);


            var generalFiles = genSettings.Select(aa => new TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new SettingsData[] { new SettingsData { MultiFile = true } } });
            var csFiles = csSettings.Select(aa => new TaggedFile { Name = aa.Name, FilePath = aa.Path, StoreFileLocalId = aa.Id, Settings = new SettingsData[] { new SettingsData { ConnectTag = SettingsData.CoordinateSystemFileTag, MultiFile = true } } });

            var otherFiles = fullWorry.Select(kv => new TaggedFile { Name = kv.Key.Name, FilePath = kv.Key.Path, StoreFileLocalId = kv.Key.Id, Settings = new SettingsData[] { kv.Value } });

            // Feature code files are left out of this batch. They are uploaded on their own to
            // "Configuration" no matter what PathToSave holds.
            IEnumerable<TaggedFile> files = otherFiles.Concat(generalFiles).Concat(csFiles).Concat(wmsFiles).ToArray();

            var result = await this.AddOrUpdateAndTagFiles(this.SaveProgress, files, PathToSave);


            PathToSave = "Configuration";
           if (fxlFiles.Any())
            {

                var fResult = await this.AddOrUpdateAndTagFiles(this.SaveProgress, fxlFiles, "Configuration");
                // The two results are merged so the returned ids and the write-back below cover
                // both uploads.
                result.PushedFiles.AddRange(fResult.PushedFiles);
                result.FailedFiles.AddRange(fResult.FailedFiles);
            }
            var doneAdds = result.PushedFiles.Select(ff => ff.StoreFileLocalId).ToArray();



            // Copies each new store id back to the matching unsaved attachment, found by Id 0 and
            // a case-insensitive path. Once its Id is set, a later property change on that
            // attachment queues an update instead of an addition.
            result.PushedFiles.ForEach(changed =>
            {
                var fa = this.FileAttachmentSelector.Files.SingleOrDefault(aa => aa.Id == 0 && aa.Path.Equals(changed.FilePath, StringComparison.InvariantCultureIgnoreCase));

                if (fa != null)
                    fa.Id = changed.StoreFileLocalId;
            });

            return doneAdds;
        }

        /// <summary>
        /// Order is deletions, additions, updates, then job unlinks. Any exception is logged rather
        /// than rethrown, so DeferredSave's continuation still resets the progress.
        /// </summary>
        internal async Task DoSavePage()
        {
            try
            {
                IEnumerable<long> savedAdds = new List<long>();
                IEnumerable<long> savedUpdates = new List<long>();
                IEnumerable<long> savedDeletes = new List<long>();

                // See if any changes occurred that need saving
                if (this.deletions.Any())
                {
                    var threadCopy = this.deletions.Select(kv => kv.Key).ToArray();
                    this.deletions.Clear();

                    // Deletions report to their own Progress, not to SaveProgress.
                    using (var p = new Progress())
                    {
                        await this.RemoveDeletedFiles(p, this.SettingsItems, threadCopy);
                    }

                    savedDeletes = threadCopy.Select(aa => aa.Id).ToArray();
                }

                if (this.additions.Any())
                {
                    savedAdds = await this.DoSaveAddPage();
                }

                if (this.updates.Any())
                {
                    var threadCopy = this.updates.Select(kv => kv.Key).ToArray();
                    this.updates.Clear();

                    await this.SaveUpdatedFiles(this.SaveProgress, threadCopy);
                    // The ids are read from the copied array, not from the cleared queue.
                    savedUpdates = threadCopy.Select(ff => ff.Id);
                }

                if (this.jobUnlinks.Any())
                {
                    var copy = jobUnlinks.ToArray();

                    jobUnlinks.Clear();

                    copy.ForEach(async share =>
                    {
                        try
                        {
                            string shareTodoId;

                            using (var store = new Storage(this.aos.CurrentProjectPath))
                            {
                                var shareTodo = store.Todos.Get(share.Key);
                                // The identifier is kept so the pull after the storage is disposed
                                // can still use it.
                                shareTodoId = shareTodo.Identifier;
                                this.UnlinkTODOFile(store, share, shareTodo);
                            }

                            await this.todoSync.PushAsync(this.Host).ConfigureAwait(false);
                            await this.todoSync.PullAsync(this.Host, shareTodoId).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            this.aot.Error("Failed to unlink file attachment from job", ex);
                        }
                    });
                }


                // Unlinks alone do not trigger DoNotify; only saved deletes, adds or updates do.
                if (savedDeletes.Any() || savedAdds.Any() || savedUpdates.Any())
                {
                    this.DoNotify(savedAdds, savedDeletes, savedUpdates);
                }
            }

            catch (Exception ex)
            {
                this.aot.Error("Unexpected error saving project file changes", ex);
            }
        }

        /// <summary>
        /// File ids no longer found in storage are skipped.
        /// </summary>
        private void UnlinkTODOFile(Storage store, KeyValuePair<long, List<long>> unlinkList, Todo todo)
        {
            foreach (var item in unlinkList.Value)
            {
                var file = store.Files.Get(item);

                if (file != null)
                    store.Attachments.Unlink(todo, file);
            }
        }

        /// <summary>
        /// Hook for derived pages; the base does nothing.
        /// </summary>
        protected virtual Task DoNotify(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates)
        { return Task.FromResult(0); }

        protected virtual Task DoSpecialFileHandling(FileAttachment fileAttachment)
        { return Task.FromResult(0); }

        /// <summary>
        /// Reset is ignored. Otherwise the timer is stopped and the save notice is raised, and the
        /// work moves off the UI thread to wait for any running save. The timer is started only if
        /// something was queued; if it is not running afterwards, the save notice is reset to
        /// false.
        /// </summary>
        private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
                return;

            this.saveTimer.Stop();

            this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(true));
            Task.Run(() =>
            {
                SpinWait.SpinUntil(() => this.SaveProgress == null);

                if (this.UpdateTheCollection(e))
                    this.saveTimer.Start();

            }).ContinueWith((t) =>
            {
                if (!this.saveTimer.IsEnabled)
                {
                    this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(false));
                }
            });
        }

        /// <summary>
        /// Example: an added attachment with Id 0 and no Progress is queued with DefaultSetting.
        /// Removing it before the save only drops it from additions, so nothing reaches the store.
        /// Removing an attachment with Id 5 queues a deletion. Returns whether anything new needs
        /// saving.
        /// </summary>
        private bool UpdateTheCollection(NotifyCollectionChangedEventArgs e)
        {
            bool somethingToSave = false;

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                e.NewItems.Cast<FileAttachment>().ToArray().ForEach(aa =>
                {
                    if (aa.Id == 0 && aa.Progress == null)
                    {
                        this.additions.AddOrUpdate(aa, this.DefaultSetting, (k, v) => v);
                        somethingToSave = true;
                    }

                    // Every added attachment is watched, saved or not, so later edits queue
                    // updates.
                    aa.PropertyChanged += this.FileAttachment_PropertyChanged;
                });
            }

            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                e.OldItems.Cast<FileAttachment>().ToArray().ForEach(da =>
                {
                    da.PropertyChanged -= this.FileAttachment_PropertyChanged;

                    if (this.additions.ContainsKey(da))
                    {
                        this.additions.TryRemove(da, out _);
                    }

                    else if (da.Id > 0)
                    {
                        this.deletions.AddOrUpdate(da, 0, (k, v) => v);
                        somethingToSave = true;
                    }
                });
            }

            return somethingToSave;
        }

        /// <summary>
        /// Changes are ignored while the attachment has a Progress or is being renamed. Otherwise
        /// an attachment with Id 0 is queued as an addition and any other as an update, and the
        /// timer starts.
        /// </summary>
        private void FileAttachment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.saveTimer.Stop();

            this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(true));
            Task.Run(() =>
            {
                SpinWait.SpinUntil(() => this.SaveProgress == null);

                if (sender is FileAttachment attachment && attachment.Progress == null && !attachment.Renaming)
                {
                    if (attachment.Id == 0)
                        this.additions.AddOrUpdate(attachment, this.DefaultSetting, (k, v) => v);
                    else
                        this.updates.AddOrUpdate(attachment, 0, (k, v) => v);

                    this.saveTimer.Start();
                }

            }).ContinueWith((t) =>
            {
                if (!this.saveTimer.IsEnabled)
                {
                    this.Host.Invoke<Seltevel_ProjectSave>((m) => m.Invoke(false));
                }
            });
        }


        public async Task HandleAddAsync(IFileAttachmentSelector receivingAttachmentSelector, FileAttachment fileAttachment)
        {
            if (!this.ProjectIsOpen)
                return;

            this.fileConflictResolver.Host = this.Host;
            this.fileConflictResolver.ProjectFileAttachmentSelector = this.FileAttachmentSelector;

            await this.fileConflictResolver.AddWithConflictResolution(fileAttachment, this.FileAttachmentSelector, false, this.ExportJobs).ContinueWith(async t =>
            {
                if (t.Result != null && t.Result.Any())
                    t.Result.ForEach((k, v) =>
                    {
                        if (!this.jobUnlinks.ContainsKey(k))
                            this.jobUnlinks.AddOrUpdate(k, new List<long>(), (key, val) => val);

                        v.ForEach(val =>
                        {
                            if (!this.jobUnlinks[k].Any(vv => vv == val))
                                this.jobUnlinks[k].Add(val);
                        });
                    });

                await this.DoSpecialFileHandling(fileAttachment);
            }).Unwrap();
        }

        #region IDisposable
        private bool disposedValue = false;

        /// <summary>
        /// Disposes the semaphore and any active progress only once, and only when called through
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.saveMutex.Dispose();
                    this.saveProgress?.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion IDisposable
    }
}
