/*
 * Drives the team tab of project setup: it lists the project's members from local project storage
 * after pulling them from the remote service, lets the user invite members, remove them or change
 * their role, and sorts the list by column. Initialize clears the list and loads the team on a
 * worker task, so changes to ListItems during loading are marshalled to the UI dispatcher; the
 * load also reruns after each invite dialog. Member removal and role changes go through a project
 * client built from the stored project, with the remote call bracketed by Seltevel_ProjectSave
 * invocations passing true, then false. Sorting keeps one current column, with name descending as
 * the fallback order.
 */
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Seltevel.OtherAPIs;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.Team;
using Seltevel.Utils;
using Fusion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Brimeto.Connect.Data.Sync;

/*
 * Project Setup Team Tab controller
 */
namespace Seltevel.ProjectSetup
{
    public class ProjectSetupTeamViewModel : ProjectSetupBaseViewModel
    {
        /// <summary>
        /// Fills three sample rows and the five sorters so the designer has data; the injected
        /// services and sortDescriptors stay unset.
        /// </summary>
        [Obsolete("Used by the xaml designer, only")]
        public ProjectSetupTeamViewModel()
        {
            var person1 = new Person
            {
                Email = "alex.sample@company.example",
                FirstName = "Alex",
                LastName = "Sample",
                Status = "ACTIVE",
                Role = "ADMIN",
                ThumbnailUrl = ""
            };

            var person2 = new Person
            {
                Email = "unknown.person@world.example",
                FirstName = "Unknown",
                LastName = "Person",
                Status = "REMOVED",
                Role = "ADMIN",
                ThumbnailUrl = ""
            };
            var person3 = new Person
            {
                Email = "new.user@user.example",
                FirstName = "New",
                LastName = "User",
                Status = "PENDING",
                Role = "USER",
                ThumbnailUrl = ""
            };
            var thumbnail1 = new Thumbnail();

            this.ListItems = new ObservableCollection<TeamListItem>();
            this.ListItems.Add(new TeamListItem(true, person1, thumbnail1, "555-555-5555"));
            this.ListItems.Add(new TeamListItem(true, person2, thumbnail1, "+1 555 010 0199"));
            this.ListItems.Add(new TeamListItem(false, person3, thumbnail1, "123456"));

            this.PersonNameSorter = new SortingColumnDescriptor<TeamListItem>("TC.Common.Name", (item) => item.Name);
            this.EmailSorter = new SortingColumnDescriptor<TeamListItem>("TC.Team.UserEmail", (item) => item.Email);
            this.StatusSorter = new SortingColumnDescriptor<TeamListItem>("TC.Common.Status", (item) => item.Status);
            this.RoleSorter = new SortingColumnDescriptor<TeamListItem>("TC.Team.Role", (item) => item.Role.UserRoleText);
            this.PhoneSorter = new SortingColumnDescriptor<TeamListItem>("TC.Team.UserPhone", (item) => item.Phone);
        }
        /// <summary>
        /// Every column sorter, used by ChangeSorting to clear all sort directions when the column
        /// changes.
        /// </summary>
        private readonly List<SortingColumnDescriptor<TeamListItem>> sortDescriptors;
        private readonly IBrimetoConnectClient connectClient;

        public ObservableCollection<TeamListItem> ListItems{ get; private set; }
        public SortingColumnDescriptor<TeamListItem> PersonNameSorter { get; private set; }
        public SortingColumnDescriptor<TeamListItem> EmailSorter { get; private set; }
        public SortingColumnDescriptor<TeamListItem> StatusSorter { get; private set; }
        public SortingColumnDescriptor<TeamListItem> RoleSorter { get; private set; }
        public SortingColumnDescriptor<TeamListItem> PhoneSorter { get; }

        /// <summary>
        /// The column the list is ordered by; ResetToDefaultSorting points it back to
        /// PersonNameSorter.
        /// </summary>
        private SortingColumnDescriptor<TeamListItem> currentSorter;
        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            private set { base.SetValue(ref isLoading, value); }
        }

        private readonly IProjectSynchronizer projectSynchronizer;

        public ProjectSetupTeamViewModel(
            IApplicationState applicationState,
            IAttributesClient attributesClient,
            Common.ILogger logger,
            ConnectAPI.ITodoSync todoSync,
            IFileSynchronizer fileSync,
            IBrimetoConnectClient connectClient,
            ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            ICoordinatesApiClient coordinatesAPIClient,
            IProjectSynchronizer projectSynchronizer) : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.connectClient = connectClient;
            this.projectSynchronizer = projectSynchronizer;
            this.ListItems = new ObservableCollection<TeamListItem>();

            this.PersonNameSorter = new SortingColumnDescriptor<TeamListItem>("TC.Common.Name", (item) => item.Name);
            this.EmailSorter = new SortingColumnDescriptor<TeamListItem>("TC.Team.UserEmail", (item) => item.Email);
            this.StatusSorter = new SortingColumnDescriptor<TeamListItem>("TC.Common.Status", (item) => item.Status);
            this.RoleSorter = new SortingColumnDescriptor<TeamListItem>("TC.Team.Role", (item) => item.Role.UserRoleText);
            this.PhoneSorter = new SortingColumnDescriptor<TeamListItem>("TC.Team.UserPhone", (item) => item.Phone);

            this.sortDescriptors = new List<SortingColumnDescriptor<TeamListItem>>()
            {
                this.PersonNameSorter,
                this.EmailSorter,
                this.StatusSorter,
                this.RoleSorter,
                this.PhoneSorter,
            };
            // The list starts out with name as the current column, sorted descending.
            this.ResetToDefaultSorting();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Cleared synchronously here, before the background load starts, so no old rows stay
            // visible while loading.
            this.ListItems.Clear();
            // LoadTeam runs on a thread-pool task and is not awaited; the continuation passes any
            // fault to LogErrors.
            Task.Run(async () =>
            {
                await LoadTeam().ContinueWith(t => t.LogErrors(aot, "ProjectSetupTeamViewModel.Initialize fault"));
            });
        }

        private async Task LoadTeam()
        {
            try
            {
                // IsLoading is raised inside try, so the finally lowers it even if storage or sync
                // fails.
                IsLoading = true;
                using (var store = new Storage(this.aos.CurrentProjectPath))
                {
                    // The list is cleared on the UI thread because this method runs from a worker
                    // task as well as from the invite commands.
                    Application.Current.Dispatcher.Invoke(() => this.ListItems.Clear());
                    // A sync client bound to this storage pulls the remote persons into it, so the
                    // query below reads refreshed local data.
                    var rs = await SyncClient.CreateAsync(this.connectClient, store);
                    await store.Persons.PullAsync(rs);

                    // Deleted or REMOVED persons are left out, with the status compared
                    // case-insensitively; e.g. statuses ACTIVE, pending and Removed give two rows.
                    var teamList = store.Persons.Where(pp => pp.Deleted == null && !pp.Status.Equals("REMOVED", StringComparison.InvariantCultureIgnoreCase)).ToArray();

                    // Members are handled one at a time: each needs its own profile call for the
                    // phone number and its own AddMember sync, so rows appear one by one in
                    // storage order.
                    foreach (var person in teamList)
                    {
                        var profile = await this.connectClient.GetProfileAsync(person.Identifier);
                        await AddMember(person, true, profile.Phone);
                    }
                }
            }
            catch (Exception ex)
            {

                // A deleted project triggers the project-deleted handler with onException true;
                // the error is logged in either case.
                if (ex.isProjectDeleted())
                {
                    await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(aos.CurrentProjectPath, true));
                }

                aot.Error("Problem loading team", ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Opens a second storage on the same path, pulls the Person thumbnails, and passes whether
        /// the current user's role is ADMIN, compared case-insensitively, as the new row's first
        /// argument.
        /// </summary>
        private async Task AddMember(Person person, bool loadImage, string phone)
        {
            using (var store = new Storage(this.aos.CurrentProjectPath))
            {
                var rs = await SyncClient.CreateAsync(this.connectClient, store);
                await store.Thumbnails.PullAsync<Person>(rs);

                Thumbnail thumbnail = null;
                if (loadImage)
                {
                    // SingleOrDefault gives null when no thumbnail has the person's URL and throws
                    // when more than one does; with loadImage false the row gets no thumbnail.
                    thumbnail = store.Thumbnails.SingleOrDefault(tt => tt.Url == person.ThumbnailUrl);
                }

                var currentUser = store.Persons.Get(store.CurrentUserIdentifier);

                var item = new TeamListItem(currentUser.Role.Equals("ADMIN", StringComparison.InvariantCultureIgnoreCase), person, thumbnail, phone);

                // The row is added on the UI thread, since this runs during a load started off
                // that thread.
                Application.Current.Dispatcher.Invoke(() => this.ListItems.Add(item));
            }
        }

        /// <summary>
        /// The fallback order is the name column descending, set to false rather than null.
        /// </summary>
        private void ResetToDefaultSorting()
        {
            this.currentSorter = this.PersonNameSorter;
            this.currentSorter.IsSortingByAscending = false;
        }

        [CommandHandler(MeasurePerformance = false)]
        public async Task ShowInviteUserDialog(object parameter)
        {
            try
            {
                // After ShowDialog returns, the team is reloaded so new invitations show; a
                // failure of either step is logged, not shown.
                this.Host.UI.ShowDialog("Team.UserInviteDialog");
                await LoadTeam();
            }
            catch (Exception ex)
            {
                aot.Error("Problem showing user invite dialog", ex);
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public async Task ShowInviteUserCsvDialog(object parameter)
        {
            try
            {
                // Same flow as the single invite: the CSV dialog, then a full reload.
                this.Host.UI.ShowDialog("Team.UserInviteCsvDialog");
                await LoadTeam();
            }
            catch (Exception ex)
            {
                aot.Error("Problem showing user invite (by csv) dialog", ex);
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public async Task OnDelete(object parameter)
        {
            // Only a row still in the list is handled; any other parameter does nothing.
            if (parameter is TeamListItem item && this.ListItems.Contains(item))
            {
                try
                {
                    bool isCurrentUser = false;
                    using (var storage = new Storage(this.aos.CurrentProjectPath))
                    {
                        // The person is looked up in local storage by the row's Id; matching the
                        // stored current user identifier decides whether the user is leaving the
                        // project.
                        var person = storage.Persons.Get(item.Id);
                        isCurrentUser = storage.CurrentUserIdentifier == person.Identifier;

                        var confirm = true;
                        if (isCurrentUser)
                        {
                            // Only leaving the project asks for confirmation, with No as the
                            // default button; removing anyone else goes ahead at once.
                            confirm = "Yes" == this.Host.UI.ShowMessageDialog("Are you sure you want to leave the project?", "Confirmation", "Geometry.Alert", new[] { "Yes", "No" }, "No");
                        }

                        if (confirm)
                        {
                            var p = storage.Project.Get();
                            // The project client is built from the stored project's identifier and
                            // location.
                            var projectClient = await this.connectClient.GetProjectClientAsync(new Brimeto.Connect.Client.Models.Project { Identifier = p.Identifier, Location = p.Location });

                            await RemoveUserInProject(projectClient, person, isCurrentUser, item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The failure dialog is shown on the UI thread; an
                    // InvalidServiceOperationException shows its own message, any other exception
                    // a generic one.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        string message = "Unexpected error removing user";
                        if (ex is InvalidServiceOperationException)
                            message = ((InvalidServiceOperationException)ex).Message;
                        this.Host.UI.ShowMessageDialog(message, "Delete failed");
                    });

                    aot.Warn("Problem deleting person " + item?.Name + " from store", ex);
                }

            }
        }

        /// <summary>
        /// Only ACTIVE members, matched case-sensitively, are removed on the service; for other
        /// statuses, such as PENDING, the row is still dropped or the view changed without a
        /// service call.
        /// </summary>
        private async Task RemoveUserInProject(IProjectClient projectClient, Person person, bool isCurrentUser, TeamListItem removeableUser)
        {

            if (person.Status == "ACTIVE")
            {
                // The finally keeps the true/false pair around RemoveAsync, so false follows even
                // when the service call throws.
                Host.Invoke<Seltevel_ProjectSave>(m => m.Invoke(true));
                try
                {
                    // User has logged in and is a member of the project - remove from project
                    await projectClient.Members.RemoveAsync(person.Identifier);
                }
                finally
                {
                    Host.Invoke<Seltevel_ProjectSave>(m => m.Invoke(false));
                }
            }

            // Leaving the project switches to the project list; removing another member just drops
            // that row from this tab's list.
            if (isCurrentUser)
                Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.ListProjects, null));
            else
                Application.Current.Dispatcher.Invoke(() => { return this.ListItems.Remove(removeableUser); });
        }

        [CommandHandler]
        public void ChangeSorting(object parameter)
        {
            // Any parameter that is not a team column sorter is ignored.
            if (parameter is SortingColumnDescriptor<TeamListItem> sortedBy)
            {
                // Switching column first clears every sorter's direction to null, so only the new
                // column carries one.
                if (sortedBy != currentSorter)
                {
                    this.sortDescriptors.ForEach((sort) => sort.IsSortingByAscending = null);
                    this.currentSorter = sortedBy;
                }

                sortedBy.AssignSortOrder();
                IEnumerable<TeamListItem> newItems;

                // If AssignSortOrder leaves the clicked column with a null order,
                // ResetToDefaultSorting makes name descending the current order.
                if (sortedBy.IsSortingByAscending == null)
                {
                    this.ResetToDefaultSorting();
                }

                // True sorts ascending; false sorts descending. Both orderings are materialised
                // with ToList because they read ListItems lazily and the list is cleared next.
                if (currentSorter.IsSortingByAscending == true)
                {
                    newItems = this.ListItems.OrderBy(currentSorter.KeyValueSelector).ToList();
                }
                else
                {
                    newItems = this.ListItems.OrderByDescending(currentSorter.KeyValueSelector).ToList();
                }

                // The same collection is refilled rather than replaced, since ListItems is an
                // auto-property that raises no change notification.
                this.ListItems.Clear();
                this.ListItems.AddRange(newItems);
            }
        }

        /// <summary>
        /// Called by the view only for role changes made by the user; saves the new role on the
        /// service, then pulls persons again so local storage holds it, all inside App.Busy.
        /// </summary>
        internal async Task OnRoleChanged(Person person, UserRoleItem newRoleItem, UserRoleItem priorRoleItem)
        {
            try
            {
                using (App.Busy())
                {
                    using (var storage = new Storage(this.aos.CurrentProjectPath))
                    {
                        var p = storage.Project.Get();
                        var projectClient = await this.connectClient.GetProjectClientAsync(new Brimeto.Connect.Client.Models.Project { Identifier = p.Identifier, Location = p.Location });
                        Host.Invoke<Seltevel_ProjectSave>(m => m.Invoke(true));
                        try
                        {
                            // Only the new role's UserRoleValue is sent to the service.
                            await projectClient.Members.SetRoleAsync(person.Identifier, newRoleItem.UserRoleValue);
                        }
                        finally
                        {
                            Host.Invoke<Seltevel_ProjectSave>(m => m.Invoke(false));
                        }

                        // Refresh the data since it was changed
                        var rs = await SyncClient.CreateAsync(this.connectClient, storage);
                        await storage.Persons.PullAsync(rs);

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown, not logged: a service rejection gets a fixed sentence before
                // its own message, and any other error a generic text.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    string message = "Unexpected error applying role change";
                    if (ex is InvalidServiceOperationException)
                        message = "The role change could not be saved. " + ((InvalidServiceOperationException)ex).Message;
                    this.Host.UI.ShowMessageDialog(message, "Role change failed");
                });
            }
        }

        /// <summary>
        /// Delegate types given to Host.Invoke to call the matching handlers.
        /// </summary>
        private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);
        private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);
        private delegate Task ProjectsFeature_PushProject(string projectPath);

    }
}
