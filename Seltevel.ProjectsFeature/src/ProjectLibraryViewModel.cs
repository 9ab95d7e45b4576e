/*
 * Keeps the project library screen's list of projects in step with the project storage folders on
 * disk and with the project synchronizer. Initialize starts a connectivity timer and runs DoInit
 * in the background. DoInit restores the persisted sort and view settings, loads local projects
 * into Projects, builds the region list, syncs everything when no project exists yet, and finally
 * offers to remove storages whose version is not supported. Commands create, open, star, sync,
 * remove, re-sort and re-image projects. Synchronizer callbacks add, update, re-sort and remove
 * items. Projects, the isCreating flag, the cancellation source and the wrong-version path list
 * are shared across UI, timer and thread-pool threads.
 */
using Seltevel.Common;
using Seltevel.Common.Analytics;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.ProjectsSync.Interface;
using Fusion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Brimeto.Connect.Client;
using Brimeto.Connect.Client.Models;
using TCDataModels = Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// Ordering of Projects always goes through Compare, so any code that inserts or re-sorts items
    /// follows the current sort option and direction. Visibility of each item is recomputed by
    /// SetProjectItemVisibility from SelectedRegion and SearchText.
    /// </summary>
    public class ProjectLibraryViewModel : ViewModel, IDisposable
    {
        public bool IsDebug { get; private set; }

        #region Instance variables

        /// <summary>
        /// Maps each sort option to the localization key that SortSelectionText returns. An option
        /// missing from this table makes SortSelectionText return an empty string.
        /// </summary>
        private readonly Dictionary<ProjectSortOption, string> sortOptionTexts = new Dictionary<ProjectSortOption, string>()
        {
            { ProjectSortOption.Name, "Projects.SortByName" },
            { ProjectSortOption.LastModified, "Projects.SortByLastModified" },
            { ProjectSortOption.LastVisited, "Projects.SortByLastVisited" },
            { ProjectSortOption.LocalOrCloudOnly, "Projects.SortByLocalOrCloudOnly" },
            { ProjectSortOption.StarredOrUnStarred, "Projects.SortByStarredOrUnStarred" }
        };

        /// <summary>
        /// Backing field read by Compare through CurrentSortOption. DoInit assigns it directly, so
        /// restoring the saved value does not write it back to settings.
        /// </summary>
        private ProjectSortOption currentSortOption;
        private readonly IApplicationState applicationState;
        private readonly IProjectSynchronizer projectSynchronizer;
        private readonly SynchronizerProgressViewModel projectLibraryProgressIndicator;
        private readonly IBrimetoConnectClient connectClient;
        private readonly IUserConfigHandler UserConfigHandler;
        /// <summary>
        /// Created in Initialize and released only in Dispose; its callback runs on a thread-pool
        /// thread.
        /// </summary>
        private Timer connectivityTimer;
        private RegionItem selectedRegion;
        private bool showAsThumbnail;
        /// <summary>
        /// Filled by CreateProjectItemByPath whenever opening a storage throws
        /// VersionMismatchException. DoInit checks it after loading, and
        /// RemoveProjectsWithWrongVersion empties it once the folders are deleted.
        /// </summary>
        private readonly List<string> projectPathsWithWrongVersion = new List<string>();
        private bool sortAscending;
        private string searchText;

        private readonly ProjectProperty<bool> favoriteProperty;
        private readonly ILogger log;
        /// <summary>
        /// Starting location for the image picker in UpdateProjectImage; after a pick it holds the
        /// full path of the chosen image.
        /// </summary>
        private string lastFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        /// <summary>
        /// Cancelled by OpenProject. Its token is passed only to the whole-library sync that DoInit
        /// starts when no local projects exist.
        /// </summary>
        private CancellationTokenSource syncCancellationTokenSource = new CancellationTokenSource();
        private CancellationToken syncCancellationToken;
        /// <summary>
        /// True while CreateProject is between its dialog and the selection of the new project.
        /// OpenProject does nothing while it is set. It is volatile because continuations on other
        /// threads clear it.
        /// </summary>
        private volatile bool isCreating = false;
        /// <summary>
        /// Null until the first timer check. Readers treat null as connected (?? true), and
        /// CheckConnectivity only refreshes items when a known state changes.
        /// </summary>
        private bool? currentConnectivityState;
        private bool disposedValue;

        #endregion

        #region UI design time constructor

        /// <summary>
        /// Fills three sample projects and three regions for designers. Only applicationState is
        /// assigned, so the injected services stay null.
        /// </summary>
        [Obsolete("For UI design tools only.")]
        public ProjectLibraryViewModel()
        {
            applicationState = new DesignTimeApplicationState();

            Projects = new ObservableCollection<ProjectItem>(new[]
            {
                new ProjectItem(){Name = "Project 1", IsFavorite = true, Description="Short description", CreatedBy = new TCDataModels.Person(){Email="Sample1@email.com"} },
                new ProjectItem(){Name = "Project 2", CreatedBy = new TCDataModels.Person(){Email="Sample2@email.com"}},
                new ProjectItem(){Name = "Project 3", Description="Long description that will need to be truncated when viewed in the tile", CreatedBy = new TCDataModels.Person(){Email="Sample3@email.com"}, IsLocked = true}
            });

            RegionItems = new ItemsSource<RegionItem>(
                new RegionItem[]
                {
                    new RegionItem(){Region = "all"},
                    new RegionItem(){Region = "northAmerica"},
                    new RegionItem(){Region = "asia"},
                });
            // Choosing the first region runs the SelectedRegion setter, which clears the search
            // text and applies visibility to the sample items.
            SelectedRegion = RegionItems.First();
        }

        #endregion

        /// <summary>
        /// Only stores the dependencies. Nothing is loaded until Initialize runs.
        /// </summary>
        public ProjectLibraryViewModel(ILogger logger, IApplicationState applicationState, IProjectSynchronizer projectSynchronizer, SynchronizerProgressViewModel projectLibraryProgressIndicator, IBrimetoConnectClient connectClient, IUserConfigHandler userConfig)
        {
            this.log = logger;
            this.UserConfigHandler = userConfig;
            this.applicationState = applicationState;
            this.projectSynchronizer = projectSynchronizer;
            this.projectLibraryProgressIndicator = projectLibraryProgressIndicator;
            this.connectClient = connectClient;
            // Reads and writes a per-project "IsFavorite" value, addressed by project folder,
            // through the application state.
            favoriteProperty = new ProjectProperty<bool>(this.applicationState, "IsFavorite");
        }

        #region Window lifetime management

        /// <summary>
        /// Returns without waiting for DoInit, so Projects can still be null or empty while the
        /// view first appears.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The first connectivity check runs after half a second, then one runs every ten
            // seconds.
            connectivityTimer = new Timer(CheckConnectivity, null, TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(10));

#pragma warning disable 4014
            // Fire-and-forget. Any fault from DoInit, including a bad saved setting, is only
            // logged by the continuation.
            Task.Run(async () =>
#pragma warning restore 4014
            {
                await DoInit().ContinueWith(t => t.LogErrors(log, "ProjectLibraryViewModel.Initialize fault"));
            });
        }

        /// <summary>
        /// Order matters: settings are read before LoadLocalProjects so the first Sort uses the
        /// saved option and direction. Regions are set before the empty-library sync. The
        /// wrong-version prompt comes last, after loading has filled projectPathsWithWrongVersion.
        /// </summary>
        private async Task DoInit()
        {
            if (!string.IsNullOrEmpty(Host.Settings["CurrentSortOption"]))
            {
                ProjectSortOption value;
                // If the saved text is not a member name, TryParse leaves value at the enum's
                // default, and that becomes the sort option.
                Enum.TryParse(Host.Settings["CurrentSortOption"], false, out value);
                currentSortOption = value;
            }
            else
            {
                currentSortOption = ProjectSortOption.LastVisited;
            }

            if (!string.IsNullOrEmpty(Host.Settings["SortAscending"]))
            {
                // The value was written by SortAscending with the invariant culture as "True" or
                // "False". Any other text makes bool.Parse throw and ends DoInit, and the throw is
                // then logged.
                sortAscending = bool.Parse(Host.Settings["SortAscending"]);
            }
            else
            {
                sortAscending = true;
            }

            LoadLocalProjects();

            if (!string.IsNullOrEmpty(Host.Settings["UseThumbnailProjectList"]))
            {
                // Assigning through the property writes the same value back to settings.
                ShowAsThumbnail = bool.Parse(Host.Settings["UseThumbnailProjectList"]);
            }

            // After this, SelectedRegion is the "all" entry and RegionItems also holds the
            // configured or default regions.
            await InitializeRegions();

            // A library with no local projects triggers a full sync. The token is kept in the
            // field so that opening a project cancels this sync.
            if (Projects.Count == 0)
            {
                syncCancellationToken = syncCancellationTokenSource.Token;
                await projectSynchronizer.SyncProjectsAsync(Host, true, syncCancellationToken).ContinueWith(t => t.LogErrors(log, "Sync all projects failed"));
            }

            // Only runs the prompt when at least one storage failed with a version mismatch during
            // the load above.
            if (projectPathsWithWrongVersion.Any())
            {
                RemoveProjectsWithWrongVersion();
            }
        }

        /// <summary>
        /// Timer callback, running on a thread-pool thread.
        /// </summary>
        private void CheckConnectivity(object state)
        {
            if (!IsVisible)
            {
                // Save call cost by only checking if this view is showing
                return;
            }

            // Both the managed network check and the native connected-state check must report
            // true.
            var areConnected = NetworkInterface.GetIsNetworkAvailable() && HaveInternetConnectivity();

            try
            {
                // On the first tick currentConnectivityState is null, so it is only recorded.
                // After that, items are refreshed only when the state flips. An item can sync only
                // while online and when its Region is one of RegionItems. For example, a project
                // in "asia" is disabled if the configured regions lack "asia".
                if (currentConnectivityState.HasValue && currentConnectivityState.Value != areConnected)
                {
                    Projects.ForEach(projectItem =>
                    {
                        projectItem.CanSynchronize = areConnected && RegionItems.Select(rr => rr.Region).Contains(projectItem.Region);
                    });
                }

            }
            catch (Exception)
            {
            }

            currentConnectivityState = areConnected;
            // The progress indicator mirrors the latest result on every tick while the view is
            // visible.
            projectLibraryProgressIndicator.ConnectionAvailable = areConnected;
        }

        /// <summary>
        /// Calls the native InternetGetConnectedState through NativeMethods. The returned
        /// connection flags are discarded and only the boolean result is used.
        /// </summary>
        private bool HaveInternetConnectivity()
        {
            int value;
            return NativeMethods.InternetGetConnectedState(out value, 0);
        }

        /// <summary>
        /// Returns the region list for the selector. It starts from two defaults and returns them
        /// at once when the last check was offline; an unknown state counts as online. Otherwise it
        /// reads the client configuration if none is loaded yet and takes each entry's Location.
        /// Any failure keeps the defaults. For example, a configuration with two entries located
        /// "europe" and "asia" yields ["europe", "asia"].
        /// </summary>
        private async Task<IEnumerable<string>> GetRegionsAsync()
        {
            var regions = new[] { "northAmerica", "asia" }.AsEnumerable();
            if (!(currentConnectivityState ?? true))
            {
                return regions;
            }

            try
            {
                if (connectClient.Configuration == null)
                {
                    await connectClient.ReadConfigurationAsync();
                }

                regions = connectClient.Configuration
                    .Select(region => region.Location)
                    .ToList();
            }
            catch
            {
                // return default regions and do nothing
            }

            return regions;
        }

        #endregion

        #region Exposed properties

        /// <summary>
        /// Set by the view. It gates both the timer's connectivity check and the prompts after a
        /// whole-library sync.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Persists the enum member name, which DoInit parses back. The setting is written even
        /// when SetValue reports no change. The setter does not re-sort; SortProjectsBy does that.
        /// </summary>
        public ProjectSortOption CurrentSortOption
        {
            get { return currentSortOption; }
            set
            {
                SetValue(ref currentSortOption, value);
                Host.Settings["CurrentSortOption"] = value.ToString();
            }
        }

        public bool SortAscending
        {
            get { return sortAscending; }
            set
            {
                SetValue(ref sortAscending, value);
                // The invariant culture keeps the stored text as "True" or "False", which
                // bool.Parse in DoInit reads back.
                Host.Settings["SortAscending"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool ShowAsThumbnail
        {
            get { return showAsThumbnail; }
            set
            {
                SetValue(ref showAsThumbnail, value);
                Host.Settings["UseThumbnailProjectList"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns a localization key rather than display text. SortProjectsBy raises its change
        /// notification because this property has no setter.
        /// </summary>
        public string SortSelectionText
        {
            get { return sortOptionTexts.ContainsKey(currentSortOption) ? sortOptionTexts[currentSortOption] : string.Empty; }
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                // Visibility is recomputed only when the text actually changed.
                if (SetValue(ref searchText, value))
                {
                    SetProjectItemVisibility();
                }
            }
        }

        public IEnumerable<RegionItem> RegionItems { get; set; }
        /// <summary>
        /// Changing region clears the search first. That assignment already refreshes visibility if
        /// the text was non-empty, and the explicit call covers the case where it was already
        /// empty.
        /// </summary>
        public RegionItem SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                if (SetValue(ref selectedRegion, value))
                {
                    SearchText = string.Empty;
                    SetProjectItemVisibility();
                }
            }
        }

        /// <summary>
        /// LoadLocalProjects replaces this collection as a whole and raises PropertyChanged; every
        /// other method changes it in place. Several methods lock on the current instance.
        /// </summary>
        public ObservableCollection<ProjectItem> Projects { get; private set; }
        #endregion

        #region Exposed functionality

        /// <summary>
        /// Flow: check the license limit, show the create dialog, trim the name, create and push
        /// the project under a busy scope while timing it, then select it. Every exit path resets
        /// isCreating, either directly or in the selection continuation.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async Task CreateProject()
        {
            // OwnedProjectCount opens every local storage. A free-plan user who already owns one
            // project gets the project-limit message instead of the dialog.
            if (applicationState.UserLicenseType == LicenseType.FreePlan && OwnedProjectCount > 0)
            {
                Host.Invoke((License_LimitReached m) => m.Invoke(LicenseLimitType.MaxProjects));
                return;
            }

            isCreating = true;
            TCDataModels.Project newProject = null;
            var watch = new Stopwatch();

            try
            {
                // The dialog receives every listed region except the "all" pseudo-region.
                var result = Host.UI.ShowDialog("Projects.CreateProject", RegionItems.Where(rr => !string.Equals(rr.Region, "all")).Select(rr => rr.Region));
                if (result is TCDataModels.Project project)
                {
                    project.Name = project.Name.Trim();
                    newProject = project;
                    TCDataModels.Project addedProject = null;
                    // The measured time covers storage creation and the push to remote inside
                    // AddNewProject, and it is sent even when the push failed.
                    using (App.Busy())
                    {
                        watch.Start();
                        addedProject = await AddNewProject(project);
                        watch.Stop();

                        AnalyticsFacade.SendProjectCreateEvent(watch.ElapsedMilliseconds, project.Location);
                    }

                    if (addedProject != null)
                    {
                        // addedProject carries the identifier returned by the push.
                        // ProjectIdentifierChanged has already re-keyed the item to it, so the
                        // lookup by that identifier finds the item.
                        ProjectItem projectItem = Projects.SingleOrDefault(pp => pp.Identifier == addedProject.Identifier);
                        // isCreating is cleared only when the selection message completes, which
                        // keeps OpenProject blocked until then.
                        await Host.Invoke((ProjectsFeature_ProjectSelected m) => m.Invoke(addedProject, projectItem.ProjectFolder)).ContinueWith(t => isCreating = false);
                    }
                    else
                    {
                        isCreating = false;
                    }
                }
                else
                {
                    isCreating = false;
                }
            }
            catch (Exception e)
            {
                // Errors are logged with whatever name and identifier the dialog produced. No
                // message is shown to the user.
                log.Error($"Unexpected problem creating project, Name='{newProject?.Name}', Identifier='{newProject?.Identifier}'", e);
                isCreating = false;
            }
        }

        /// <summary>
        /// Process.Start on a folder path hands it to the shell, which opens the folder. Anything
        /// other than a ProjectItem with a folder is ignored.
        /// </summary>
        [CommandHandler]
        public void OpenProjectFolder(object parameter)
        {
            ProjectItem projectItem = parameter as ProjectItem;
            if (projectItem != null && !string.IsNullOrWhiteSpace(projectItem.ProjectFolder))
            {
                Process.Start(projectItem.ProjectFolder);
            }
        }

        [CommandHandler]
        public void OpenProject(object parameter)
        {
            // we need to cancel the sync task in existing running for this project
            if (isCreating)
            {
                return;
            }
            ProjectItem projectItem = parameter as ProjectItem;

            if (projectItem == null)
            {
                return;
            }
            // Cancels the whole-library sync started by DoInit before the project's storage is
            // opened.
            syncCancellationTokenSource.Cancel();
            using (Brimeto.Connect.Data.Storage storage = new Brimeto.Connect.Data.Storage(projectItem.ProjectFolder))
            {
                storage.Clear(Brimeto.Connect.Data.ClearOptions.IgnoreConflicts);
                TCDataModels.Project project = storage.Project.Get();
                // The lock check comes after the storage was opened and cleared. A locked project
                // shows the project-limit message instead of being selected.
                if (projectItem.IsLocked)
                {
                    Host.Invoke((License_LimitReached m) => m.Invoke(LicenseLimitType.MaxProjects));
                    return;
                }
                Host.Invoke((ProjectsFeature_ProjectSelected m) => m.Invoke(project, projectItem.ProjectFolder));
            }
        }

        /// <summary>
        /// The item's IsFavorite has already been changed by the view. This saves it to the project
        /// folder and moves the item, which matters when sorting by starred state.
        /// </summary>
        [CommandHandler]
        public void UpdateFavoriteState(object parameter)
        {
            ProjectItem item = parameter as ProjectItem;
            if (item != null)
            {
                favoriteProperty.SaveToPath(item.IsFavorite, item.ProjectFolder);
                Projects.AddOrUpdatePosition(item, Compare);
            }
        }

        /// <summary>
        /// Projects removed remotely or by the user are ignored. LocalOnly projects are pushed as a
        /// whole, and any other state pulls content. Both run fire-and-forget without cancellation,
        /// and faults are only logged.
        /// </summary>
        [CommandHandler]
        public void Synchronize(object parameter)
        {
            ProjectItem projectItem = parameter as ProjectItem;
            if (projectItem == null || projectItem.ProjectState == ProjectState.RemovedRemotely || projectItem.ProjectState == ProjectState.UserRemoved)
            {
                return;
            }
            if (projectItem.ProjectState == ProjectState.LocalOnly)
            {
#pragma warning disable 4014
                Task.Run(async () =>
#pragma warning restore 4014
                {
                    return await projectSynchronizer.PushProjectAsync(Host, projectItem.ProjectFolder, CancellationToken.None);
                }).ContinueWith(t => t.LogErrors(log, "Push project to remote failed"));
            }
            else
            {
#pragma warning disable 4014
                Task.Run(async () =>
#pragma warning restore 4014
                {
                    await projectSynchronizer.PullProjectContentAsync(Host, projectItem.ProjectFolder, CancellationToken.None);
                }).ContinueWith(t => t.LogErrors(log, "Pull project content failed"));
            }
        }

        /// <summary>
        /// The direct cast throws if the parameter is not a ProjectItem. The remote state is pulled
        /// first on a thread-pool thread, and the dialogs and list changes are then marshalled to
        /// the UI dispatcher.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public void RemoveProject(object parameter)
        {
            ProjectItem doomed = (ProjectItem) parameter;

#pragma warning disable 4014
            Task.Run(async () =>
#pragma warning restore 4014
            {
                // ConfigureAwait(false) lets the rest continue off the UI thread, which is why the
                // dialogs go through Dispatcher.Invoke.
                var pState = await projectSynchronizer.PullProjectAsync(Host, doomed.ProjectFolder, CancellationToken.None).ConfigureAwait(false);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A project already gone remotely only needs an explanation and removal from
                    // the list; no confirmation is asked.
                    if (pState == ProjectState.RemovedRemotely || pState == ProjectState.UserRemoved)
                    {
                        Host.UI.ShowMessageDialog($"Project {doomed.Name} has already been removed.");
                        this.Projects.Remove(doomed);
                    }
                    else
                    {
                        object result = Host.UI.ShowDialog("Projects.DeleteProject", doomed);
                        // Removal happens only when the dialog returns a boxed true; null, false
                        // or other values keep the project.
                        if (result != null && result is bool && (bool)result)
                        {
                            // Drops the project from the user configuration and from the visible
                            // list.
                            this.UserConfigHandler.RemoveProject(doomed.Identifier);
                            this.Projects.Remove(doomed);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Flips and persists the direction, then re-sorts in place because Compare reads
        /// SortAscending.
        /// </summary>
        [CommandHandler]
        public void ChangeSortDirection()
        {
            SortAscending = !SortAscending;

            lock (Projects)
            {
                Projects.Sort(Compare);
            }
        }

        [CommandHandler]
        public void SortProjectsBy(object parameter)
        {
            ProjectSortOption sortOption;
            // An unparseable parameter leaves sortOption at the enum's default value, and a null
            // parameter throws on ToString.
            Enum.TryParse(parameter.ToString(), false, out sortOption);
            CurrentSortOption = sortOption;

            RaisePropertyChanged("SortSelectionText");

            lock (Projects)
            {
                Projects.Sort(Compare);
            }
        }

        /// <summary>
        /// Lets the user pick an image file, copies it into the project, pushes it, then announces
        /// the updated project. Any failure, including a wrong parameter type, is logged and
        /// swallowed.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async Task UpdateProjectImage(object parameter)
        {
            try
            {
                ProjectItem projectItem = (ProjectItem)parameter;
                if (projectItem != null)
                {
                    var title = Host.UI.GetLocalizedText("Projects.SetProjectImage");
                    var fileType = new FileType(Host.UI.GetLocalizedText("TC.Common.ImageFiles"), Constants.ImageFiles);

                    string image = null;

                    try
                    {
                        // On a picker failure the user sees a message on the UI dispatcher. image
                        // stays null, so the rest of the method is skipped.
                        image = Host.UI.ShowOpenFilePickerDialog(title, lastFolder, null, false, fileType).FirstOrDefault();
                    }
                    catch (Exception e)
                    {
                        log.Error("Failed to open file picker dialog", e);
                        Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog(
                            "There was an unexpected problem with the File Open dialog. Please try again.",
                            "File Open Dialog Error",
                            "Geometry.Alert"));
                    }

                    // Constants.ImageFiles holds extensions without the dot. For example,
                    // "C:\pics\Logo.PNG" gives ".PNG", which becomes "png" before the lookup.
                    if (!string.IsNullOrWhiteSpace(image) && Constants.ImageFiles.Contains(Path.GetExtension(image).TrimStart('.').ToLowerInvariant()))
                    {
                        lastFolder = Path.GetFullPath(image);
                        await UpdateProjectImage(projectItem, image);

                        // The project is re-read from storage after the image push so the
                        // ProjectUpdated message carries the stored state.
                        using (var storage = new Brimeto.Connect.Data.Storage(projectItem.ProjectFolder))
                        {
                            var project = storage.Project.Get();
                            Host.Invoke((ProjectsFeature_ProjectUpdated m) => m.Invoke(project, projectItem.ProjectFolder));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to update project image", e);
            }
        }
        #endregion

        #region Functionality
        /// <summary>
        /// Scans the store folder recursively for ".storage" entries and builds an item from each
        /// entry's parent directory. It replaces Projects with the sorted result and raises the
        /// change notification. The progress indicator shows synchronizing while the scan runs.
        /// </summary>
        private void LoadLocalProjects()
        {
            projectLibraryProgressIndicator.IsSynchronizing = true;
            var watch = new Stopwatch();
            try
            {
                watch.Start();
                var projects = new List<ProjectItem>();

                var folder = new DirectoryInfo(applicationState.ConnectStoreFolder);
                // A missing store folder is created. The DirectoryInfo was made before it existed,
                // and the enumeration then runs on the new, empty folder.
                if (!folder.Exists)
                {
                    Directory.CreateDirectory(applicationState.ConnectStoreFolder);
                }

                // The last-access order only affects which folder is read first; the Sort below
                // decides the final order.
                foreach (var path in folder.EnumerateFileSystemInfos(".storage", SearchOption.AllDirectories).OrderByDescending(ff => ff.LastAccessTime))
                {
                    var projectItem = CreateProjectItemByPath(Path.GetDirectoryName(path.FullName));
                    if (projectItem != null)
                    {
                        projects.Add(projectItem);
                    }
                }

                Projects = new ObservableCollection<ProjectItem>(projects);
                Projects.Sort(Compare);
                RaisePropertyChanged("Projects");
            }
            finally
            {
                // The analytics event and the indicator reset run even when the scan throws.
                watch.Stop();
                AnalyticsFacade.SendProjectListLoadEvent(watch.ElapsedMilliseconds);
                projectLibraryProgressIndicator.IsSynchronizing = false;
            }
        }

        /// <summary>
        /// Called when the synchronizer removes a project. It matches folders ignoring case;
        /// SingleOrDefault throws if two items share a folder.
        /// </summary>
        public void ProjectRemoved(string projectFolder)
        {
            lock (Projects)
            {
                ProjectItem match = Projects.SingleOrDefault(pp => pp.ProjectFolder.Equals(projectFolder, StringComparison.InvariantCultureIgnoreCase));
                if (match != null)
                {
                    Projects.Remove(match);
                }
            }
        }

        /// <summary>
        /// Folders that have no item in the list are skipped.
        /// </summary>
        public void ProjectThumbnailsPulled(IEnumerable<string> projectFolders)
        {
            foreach (var path in projectFolders)
            {
                var item = GetProjectItemByPath(path);
                if (item != null)
                {
                    UpdateProjectItemThumbnail(item);
                }
            }
        }

        /// <summary>
        /// An empty path means the whole library is syncing and only the global indicator is set. A
        /// path marks the matching item, or first loads and inserts an item for a project not yet
        /// listed.
        /// </summary>
        public void ProjectSynchronizationStarted(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                projectLibraryProgressIndicator.IsSynchronizing = true;
            }
            if (!string.IsNullOrEmpty(path))
            {
                ProjectItem projectItem = GetProjectItemByPath(path);
                if (projectItem != null)
                {
                    projectItem.IsSynchronizing = true;
                }
                else
                {
                    ProjectItem item = CreateProjectItem(path);
                    if (item != null)
                    {
                        item.IsSynchronizing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ProjectSynchronizationStarted. It clears the global indicator for an empty path,
        /// and for a known item with existing storage it refreshes the lock, state and
        /// synchronizing flag. Exceptions are logged.
        /// </summary>
        public async Task ProjectSynchronizationFinished(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    projectLibraryProgressIndicator.IsSynchronizing = false;
                }

                if (!string.IsNullOrEmpty(path))
                {
                    ProjectItem projectItem = GetProjectItemByPath(path);
                    if (projectItem != null && Brimeto.Connect.Data.Storage.Exists(path))
                    {
                        using (Brimeto.Connect.Data.Storage storage = new Brimeto.Connect.Data.Storage(projectItem.ProjectFolder))
                        {
                            TCDataModels.Project project = storage.Project.Get();
                            // A project whose access level is "NO_ACCESS" is shown as locked.
                            projectItem.IsLocked = project.AccessLevel == "NO_ACCESS";
                            projectItem.ProjectState = storage.GetProjectState();
                        }
                        projectItem.IsSynchronizing = false;
                    }
                }
                // When a whole-library sync ends while the view is visible, an empty list opens
                // the create-project flow and otherwise licenses are checked. All other cases just
                // re-sort, since item states may have changed.
                if (IsVisible && string.IsNullOrEmpty(path))
                {
                    if (!Projects.Any())
                    {
                        await CreateProject();
                    }
                    else
                    {
                        await CheckProjectLicenses();
                    }
                }
                else
                {
                    Projects.Sort(Compare);
                }
            }
            catch (Exception e)
            {
                log.Error("Problem handling project sync completion", e);
            }

        }

        /// <summary>
        /// Returns the first item with that identifier, or null.
        /// </summary>
        private ProjectItem GetProjectItemByIdentifier(string identifier)
        {

            lock (Projects)
            {
                ProjectItem projectItem = Projects.FirstOrDefault(allProjectItem => allProjectItem.Identifier == identifier);
                return projectItem;
            }
        }

        /// <summary>
        /// Uses exact, case-sensitive string equality on the folder, unlike the case-insensitive
        /// match in ProjectRemoved.
        /// </summary>
        private ProjectItem GetProjectItemByPath(string path)
        {

            lock (Projects)
            {
                ProjectItem projectItem = Projects.FirstOrDefault(allProjectItem => allProjectItem.ProjectFolder == path);
                return projectItem;
            }
        }


        /// <summary>
        /// Returns null when the folder holds no storage, when the storage has no project, when the
        /// version does not match (the path is then recorded) or when any other error occurs (it is
        /// then logged). The item starts with the last known connectivity, treating unknown as
        /// online, and reads its favorite flag from the folder.
        /// </summary>
        private ProjectItem CreateProjectItemByPath(string path)
        {
            ProjectItem retVal = null;
            if (Brimeto.Connect.Data.Storage.Exists(path))
            {
                try
                {
                    using (Brimeto.Connect.Data.Storage storage = new Brimeto.Connect.Data.Storage(path))
                    {
                        var project = storage.Project.Get();
                        if (project != null)
                        {
                            retVal = new ProjectItem(project, path, applicationState, currentConnectivityState ?? true);
                            retVal.ProjectState = storage.GetProjectState();
                            retVal.IsFavorite = favoriteProperty.GetFromPath(path);
                        }
                    }
                }
                catch (Brimeto.Connect.Data.VersionMismatchException)
                {
                    projectPathsWithWrongVersion.Add(path);
                }
                catch (Exception e)
                {
                    log.Error($"Failed to load local project at path {path}", e);
                    return null;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gives the project a new GUID identifier, the "northAmerica" location if none was chosen,
        /// and current UTC timestamps for missing statistics. It then creates a LocalOnly storage
        /// under the store folder and inserts the item into Projects before pushing. The return
        /// value is the pushed project, or null when the storage yields no project or the push
        /// fails. The local item stays listed either way.
        /// </summary>
        internal async Task<TCDataModels.Project> AddNewProject(TCDataModels.Project project)
        {
            TCDataModels.Project newProject = null;
            ProjectItem item = null;

            project.Identifier = Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(project.Location))
            {
                project.Location = "northAmerica";
            }
            if (!project.Statistics.LastVisited.HasValue)
            {
                project.Statistics.LastVisited = DateTimeOffset.UtcNow;
            }

            if (!project.Statistics.Updated.HasValue)
            {
                project.Statistics.Updated = DateTimeOffset.UtcNow;
            }

            // The project folder is named by the new identifier, for example
            // "<ConnectStoreFolder>\3f2a...".
            var path = Path.Combine(applicationState.ConnectStoreFolder, project.Identifier);
            using (Brimeto.Connect.Data.Storage storage = Brimeto.Connect.Data.Storage.Create(path, GetPerson(), project))
            {
                storage.SetProjectState(ProjectState.LocalOnly);
                TCDataModels.Project lp = storage.Project.Get();
                if (lp != null)
                {
                    // The statistics chosen above are copied onto the stored project, to-dos are
                    // unrestricted, and the project is written back before the item is built from
                    // it.
                    lp.Statistics.LastVisited = project.Statistics.LastVisited;
                    lp.Statistics.Updated = project.Statistics.Updated;
                    lp.Settings.TodosAreRestricted = false;
                    storage.Project.Update(lp);
                    item = new ProjectItem(lp, path, applicationState, currentConnectivityState ?? true)
                    {
                        ProjectState = ProjectState.LocalOnly
                    };
                }
            }

            if (item != null)
            {
                Projects.AddOrUpdatePosition(item, Compare);
                try
                {
                    // The remote side may return a different identifier, so the local item is
                    // re-keyed when the two differ.
                    newProject = await projectSynchronizer.PushProjectAsync(Host, path, CancellationToken.None);
                    if (newProject != null)
                    {
                        if (newProject?.Identifier != item.Identifier)
                        {
                            ProjectIdentifierChanged(item.Identifier, newProject.Identifier);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("Project library add-new-project problem", e);
                    // The push can run off the UI thread, so the error message is shown through
                    // the dispatcher.
                    Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog(
                        "There was an unexpected problem uploading your Project to Connect. Please consult Sync Manager FAQs to address this issue.",
                        "Project Upload Error"));
                }

            }

            return newProject;
        }

        /// <summary>
        /// Updates the listed item to the remote identifier and re-places it in sort order. Lookups
        /// by identifier, such as the one in CreateProject, depend on this.
        /// </summary>
        private void ProjectIdentifierChanged(string oldId, string newId)
        {
            ProjectItem item = GetProjectItemByIdentifier(oldId);
            if (item != null)
            {
                item.Identifier = newId;
                Projects.AddOrUpdatePosition(item, Compare);
            }
        }

        /// <summary>
        /// With no signed-in user, the creator is a placeholder with a fresh GUID. Otherwise the
        /// user's id, names and email are copied. Both get the "ADMIN" role.
        /// </summary>
        private TCDataModels.Person GetPerson()
        {
            if (applicationState.CurrentTIDUser == null)
            {
                return new TCDataModels.Person() { Identifier = Guid.NewGuid().ToString(), Role = "ADMIN" };
            }
            else
            {
                return new TCDataModels.Person() { Identifier = applicationState.CurrentTIDUser.UniqueId, FirstName = applicationState.CurrentTIDUser.GivenName, LastName = applicationState.CurrentTIDUser.FamilyName, Email = applicationState.CurrentTIDUser.Email, Role = "ADMIN" };
            }
        }

        /// <summary>
        /// Copies the chosen file into the project folder under Constants.ProjectImageName,
        /// overwriting any previous image. The copy is skipped when the file already is that image.
        /// It then refreshes the item's thumbnail and pushes the image. A missing file does
        /// nothing.
        /// </summary>
        private async Task UpdateProjectImage(ProjectItem projectItem, string imagePath)
        {
            if (!string.IsNullOrWhiteSpace(imagePath) && File.Exists(imagePath))
            {
                var folder = projectItem.ProjectFolder;
                var targetImagepath = Path.Combine(folder, Constants.ProjectImageName);

                if (imagePath != targetImagepath)
                {
                    File.Copy(imagePath, targetImagepath, true);
                }

                UpdateProjectItemThumbnail(projectItem);
                await projectSynchronizer.PushProjectImageAsync(Host, folder, CancellationToken.None);
            }
        }

        private void UpdateProjectItemThumbnail(ProjectItem projectItem)
        {
            projectItem.SetProjectImage();
        }

        /// <summary>
        /// Date and starred options are negated, so ascending puts the newest or starred first;
        /// LocalOrCloudOnly follows the ProjectState enum order. SortAscending false flips that
        /// primary result. Ties fall back to name and then creation time, and these tie-breaks are
        /// not flipped. For example, with LastVisited, A visited after B gives CompareTo 1, then
        /// -1, so A sorts first; descending gives 1 and A sorts after B.
        /// </summary>
        private int Compare(ProjectItem first, ProjectItem second)
        {
            int compareValue;
            switch (CurrentSortOption)
            {
                case ProjectSortOption.LastModified:
                    compareValue = -(first.Modified.CompareTo(second.Modified));
                    break;
                case ProjectSortOption.LastVisited:
                    compareValue = -(first.LastVisited.CompareTo(second.LastVisited));
                    break;
                case ProjectSortOption.LocalOrCloudOnly:
                    compareValue = first.ProjectState.CompareTo(second.ProjectState);
                    break;
                case ProjectSortOption.StarredOrUnStarred:
                    compareValue = -(first.IsFavorite.CompareTo(second.IsFavorite));
                    break;
                default:
                    compareValue = string.Compare(first.Name, second.Name, StringComparison.InvariantCulture);
                    break;
            }
            compareValue = SortAscending ? compareValue : -compareValue;

            if (compareValue == 0)
            {
                compareValue = string.Compare(first.Name, second.Name, StringComparison.InvariantCulture);
            }
            if (compareValue == 0)
            {
                compareValue = first.Created.CompareTo(second.Created);
            }
            return compareValue;
        }

        /// <summary>
        /// An item is visible only when it belongs to the selected region and matches the search
        /// text. Null items are skipped, and an empty or null list does nothing.
        /// </summary>
        private void SetProjectItemVisibility()
        {
            if (Projects != null && Projects.Any())
            {
                lock (Projects)
                {
                    Projects.Where(projectItem => projectItem != null)
                        .ForEach(projectItem =>
                        {
                            projectItem.Visible = projectItem.IsInRegion(SelectedRegion?.Region) && projectItem.IsTextSearchMatch(SearchText);
                        });
                }
            }
        }

        /// <summary>
        /// The "all" entry is set and selected before awaiting the regions, so the selector already
        /// has a valid choice during the fetch. Only the final list raises a change notification.
        /// </summary>
        private async Task InitializeRegions()
        {
            RegionItems = new[]
                {
                    new RegionItem() { Region = "all" } // "all" is not a real region returned from GetRegionsAsync()
                };
            SelectedRegion = RegionItems.First();

            var regions = await GetRegionsAsync();
            RegionItems = RegionItems.Concat(regions.Select(region => new RegionItem() { Region = region }));
            RaisePropertyChanged(nameof(RegionItems));
        }

        /// <summary>
        /// Unlike LoadLocalProjects, this looks only at direct subfolders of the store and returns
        /// new items without touching Projects. It still records version-mismatched folders in
        /// projectPathsWithWrongVersion. The result is ordered by most recent visit, then name,
        /// then creation time.
        /// </summary>
        internal IList<ProjectItem> GetLocalProjects()
        {
            var retVal = new List<ProjectItem>();
            var connectStorage = applicationState.ConnectStoreFolder;
            if (!string.IsNullOrEmpty(connectStorage))
            {
                var connectStorageDirectory = new DirectoryInfo(connectStorage);

                if (!connectStorageDirectory.Exists)
                {
                    Directory.CreateDirectory(connectStorage);
                }

                foreach (var folder in connectStorageDirectory.EnumerateDirectories())
                {
                    ProjectItem projectItem = CreateProjectItemByPath(folder.FullName);
                    if (projectItem != null)
                    {
                        retVal.Add(projectItem);
                    }
                }
            }

            return retVal.OrderByDescending(p => p.LastVisited).ThenBy(p => p.Name).ThenBy(p => p.Created).ToList();
        }

        /// <summary>
        /// Asks the user to remove the unsupported local data or close. Any answer other than the
        /// remove button, including the default, ends the process with exit code -1.
        /// </summary>
        private void RemoveProjectsWithWrongVersion()
        {
            string show = Host.UI.ShowMessageDialog(
                buttons: new[] { "Projects.RemoveLocalData", "Projects.CloseApplication" },
                text: "Projects.RemoveNotSupportedVersions",
                defaultButton: "Projects.CloseApplication"
                );

            if (show == "Projects.RemoveLocalData")
            {
                foreach (var path in projectPathsWithWrongVersion)
                {
                    ForceDeleteDirectoryContents(path);
                }
                projectPathsWithWrongVersion.Clear();
            }
            else
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Clears the read-only flag on every file so the recursive delete can remove them,
        /// ignoring per-file failures. It then deletes the folder itself, returning false if that
        /// fails.
        /// </summary>
        private bool ForceDeleteDirectoryContents(string path)
        {
            var retVal = true;
            foreach (var file in Directory.GetFiles(path, "*.*", SearchOption.AllDirectories))
            {
                try
                {
                    var attributes = File.GetAttributes(file);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
                    }
                }
                catch (Exception)
                {

                }
            }
            try
            {

                Directory.Delete(path, true);
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        #endregion

        #region Limits
        /// <summary>
        /// Counts local projects whose creator is the storage's current user. Each call rescans the
        /// store and opens every storage, so it is costly on large libraries.
        /// </summary>
        private int OwnedProjectCount
        {
            get
            {
                int count = 0;
                foreach (ProjectItem local in GetLocalProjects())
                {
                    using (Brimeto.Connect.Data.Storage storage = new Brimeto.Connect.Data.Storage(local.ProjectFolder))
                    {
                        TCDataModels.Person user = storage.Persons.Get(storage.CurrentUserIdentifier);
                        if (local.CreatedBy.Identifier == user.Identifier)
                        {
                            count += 1;
                        }
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Any listed item with the same identifier is removed first, so a re-created item replaces
        /// it rather than duplicating it. The new item is then inserted at its sorted position.
        /// </summary>
        private ProjectItem CreateProjectItem(string projectFolder)
        {
            ProjectItem projectItem = CreateProjectItemByPath(projectFolder);
            if (projectItem != null)
            {
                lock (Projects)
                {
                    ProjectItem existing = Projects.FirstOrDefault(item => item.Identifier == projectItem.Identifier);
                    if (existing != null)
                    {
                        Projects.Remove(existing);
                    }
                }
                Projects.AddOrUpdatePosition(projectItem, Compare);
            }

            return projectItem;
        }

        private async Task CheckProjectLicenses()
        {
            // The client is cast to IUsersController to fetch licenses. After
            // ConfigureAwait(false), the checks and the reload may run on a thread-pool thread.
            var licenses = await ((IUsersController)connectClient).GetLicensesAsync().ConfigureAwait(false);
            foreach (ProjectItem projectItem in GetLocalProjects())
            {
                CheckProjectLicense(licenses, projectItem.ProjectFolder);
            }

            // Reloading rebuilds Projects from disk so license choices saved by
            // CheckProjectLicense show up, and visibility is reapplied to the new items.
            LoadLocalProjects();
            SetProjectItemVisibility();
        }

        /// <summary>
        /// Acts only when at least two licenses exist, the project is LocalOnly and it has no
        /// license yet. It then shows the license-selection dialog and writes the project back to
        /// storage. With fewer than two licenses there is no choice to make.
        /// </summary>
        private void CheckProjectLicense(IEnumerable<License> licenses, string projectPath)
        {
            if (licenses == null || licenses.Count() < 2)
            {
                return;
            }

            using (Brimeto.Connect.Data.Storage storage = new Brimeto.Connect.Data.Storage(projectPath))
            {
                if (storage.GetProjectState() != ProjectState.LocalOnly)
                {
                    return;
                }

                var project = storage.Project.Get();
                if (project.LicenseIdentifier == null)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() => Host.UI.ShowDialog("Projects.LicenseSelection", new { Project = project, Licenses = licenses }));
                    storage.Project.Update(project);
                }
            }
        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Standard dispose pattern: only the connectivity timer is released, and later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (connectivityTimer != null)
                    {
                        connectivityTimer.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// These delegate types give the signatures used when Host.Invoke sends license, selection
        /// and update messages.
        /// </summary>
        private delegate void License_LimitReached(LicenseLimitType limitType);

        private delegate Task ProjectsFeature_ProjectSelected(TCDataModels.Project project, string projectPath);

        private delegate void ProjectsFeature_ProjectUpdated(TCDataModels.Project project, string projectPath);
    }
}
