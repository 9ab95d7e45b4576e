/*
 * Drives a dialog that invites people by email to the current project, gives them a role and can
 * add them to a group. Initialize starts LoadContent off the UI thread, and LoadContent marshals
 * back to the dispatcher. There it reads the current user's role from local project storage and
 * fetches groups and invite permission from the project service. InviteUsersAndClose then posts
 * one invitation per address and resolves identifiers for people returned without one. Next it
 * adds them to the chosen group, pulls the team, and closes the window with the new member
 * identifiers. IsLoading is true while either phase runs.
 */
using Seltevel;
using Seltevel.Common;
using Fusion;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Brimeto.Connect.Client;
using Brimeto.Connect.Client.Models;
using Brimeto.Connect.Data;

namespace Seltevel.Team
{
    public class UserInviteDialogViewModel : WindowViewModel
    {
        private readonly IApplicationState applicationState;
        private readonly IBrimetoConnectClient connectClient;
        private readonly ILogger log;

        private Group userGroup;
        private string emails;
        private bool isLoading;
        private bool isCurrentUserAdmin;
        /// <summary>
        /// Set only in LoadContent, and only for non-admins, from project settings; admins leave it
        /// false because AcceptableValues already admits them.
        /// </summary>
        private bool userCanInvite;

        [Obsolete("Used by the xaml designer, only")]
        public UserInviteDialogViewModel()
        {
            this.emails = "testuser@test.ing";
            this.Groups = new ObservableCollection<Group>() { new Group() { Name = "TestGroup" } };
            this.Group = this.Groups.First();
            this.Roles = new ObservableCollection<UserRoleItem>()
            {
                new UserRoleItem("ADMIN"),
                new UserRoleItem("USER")
            };
            this.Role = this.Roles.First();
        }

        public UserInviteDialogViewModel(IApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient) : base()
        {
            this.applicationState = applicationState;
            this.log = logger;
            this.connectClient = connectClient;
            this.Groups = new ObservableCollection<Group>();
            this.Roles = new ObservableCollection<UserRoleItem>();
        }

        public void SetPrincipalName(string value)
        {
            // Null or empty input changes nothing. A value containing '@' becomes the email list.
            // Any other value selects the first group whose name contains it case-insensitively;
            // for example, 'dev' selects a group named 'Developers'. If no group matches, or
            // groups have not loaded yet, Group becomes null.
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Contains("@"))
                {
                    this.Emails = value;
                    return;
                }

                this.Group = this.Groups.FirstOrDefault(gg => gg.Name.ToLowerInvariant().Contains(value.ToLowerInvariant()));
            }
        }

        public string Emails
        {
            get
            {
                return this.emails;
            }

            set
            {
                // AcceptableValues depends on Emails, so its change is announced too.
                if (SetValue(ref this.emails, value))
                {
                    this.RaisePropertyChanged(nameof(this.AcceptableValues));
                }
            }
        }

        public ObservableCollection<Group> Groups { get; private set; }

        public Group Group
        {
            get
            {
                return this.userGroup;
            }

            set
            {
                this.SetValue(ref this.userGroup, value);
            }
        }

        public UserRoleItem Role { get; set; }

        public ObservableCollection<UserRoleItem> Roles { get; private set; }

        public bool HaveGroups
        {
            get
            {
                // Groups are offered only to admins and only once at least one group has loaded;
                // LoadContent raises this after filling Groups.
                return this.Groups.Any() && this.IsCurrentUserAdmin;
            }
        }

        public bool AcceptableValues
        {
            get
            {
                // Example: a non-admin in a project with restricted invites has userCanInvite
                // false and gets false whatever is typed; whitespace-only Emails always gives
                // false. userCanInvite has no notification of its own, and LoadContent's final
                // all-properties notification refreshes this value.
                return (this.IsCurrentUserAdmin || this.userCanInvite) && !string.IsNullOrWhiteSpace(this.Emails);
            }
        }

        public bool IsCurrentUserAdmin
        {
            get
            {
                return this.isCurrentUserAdmin;
            }
            set
            {
                this.SetValue(ref this.isCurrentUserAdmin, value);
            }
        }

        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }
            private set
            {
                this.SetValue(ref this.isLoading, value);
            }
        }

        [CommandHandler]
        public async Task InviteUsersAndClose()
        {
            // Re-checks the condition the UI binds to, so a call made while inputs are
            // unacceptable does nothing.
            if (this.AcceptableValues)
            {
                try
                {
                    this.IsLoading = true;

                    IEnumerable<string> emailsCollection = this.GetEmailsCollection();

                    List<Person> addedMembers = new List<Person>();
                    // Storage is opened on the project path to read the project identifier and
                    // location that the project client is built from.
                    using (Storage storage = new Storage(this.applicationState.CurrentProjectPath))
                    {
                        Brimeto.Connect.Data.Models.Project project = storage.Project.Get();
                        var connectClient = this.connectClient;
                        var projectClient = await connectClient.GetProjectClientAsync(new Project()
                        {
                            Identifier = project.Identifier,
                            Location = project.Location
                        });

                        // Only successfully invited people come back; per-address failures are
                        // reported there and skipped.
                        addedMembers = await this.IncludeMembersInProject(projectClient, emailsCollection);

                        // People returned without an Identifier are looked up again in the full
                        // member list by case-insensitive email and replaced by that entry when it
                        // has an Identifier; the rest are dropped. Example: with three invites and
                        // one empty Identifier, that person is removed and re-added only if
                        // GetAllAsync lists the email with an Identifier.
                        List<Person> completelyNewMembers = addedMembers.Where(member => string.IsNullOrEmpty(member.Identifier)).ToList();
                        if (completelyNewMembers.Any())
                        {
                            var result = await projectClient.Members.GetAllAsync();
                            List<Person> pulledMembers = result.ToList();
                            var updatedNewMembers = completelyNewMembers.Select(newMember => pulledMembers.FirstOrDefault(item => item.Email.Equals(newMember.Email, StringComparison.InvariantCultureIgnoreCase)))
                                                                        .Where(updatedNewMember => updatedNewMember != null && !string.IsNullOrEmpty(updatedNewMember.Identifier)).ToList();
                            completelyNewMembers.ForEach(item => addedMembers.Remove(item));
                            addedMembers.AddRange(updatedNewMembers);
                        }

                        // Group is null when none was chosen or SetPrincipalName found no match;
                        // members then join the project only.
                        if (this.Group != null)
                        {
                            await projectClient.Groups.AddUsersAsync(this.Group.Identifier, addedMembers);
                        }

                        // The team pull is skipped when no invitation succeeded.
                        if (addedMembers.Any())
                        {
                            await this.Host.Invoke<ProjectsFeature_PullTeam>(m => m(this.applicationState.CurrentProjectPath));
                        }

                        // Close is marshalled to the dispatcher so it runs on the UI thread
                        // whatever thread the awaits resumed on; the window receives the new
                        // members' identifiers.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.Window.Close(addedMembers.Select(mm => mm.Identifier));
                        });
                    }
                }
                catch (Exception exception)
                {
                    // Any failure here, including a service error rethrown by
                    // IncludeMembersInProject, is logged and shown, and the window closes with
                    // null instead of identifiers.
                    this.log.Error("User invitation failed", exception);
                    this.Host.UI.ShowMessageDialog("User invitation failed.", null, "Geometry.Alert", new[] { "TC.Common.Close" }, null, null);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.Window.Close(null);
                    });
                }
                finally
                {
                    // Runs after either Close call, so IsLoading is reset on every path.
                    this.IsLoading = false;
                }
            }
        }

        private async Task<List<Person>> IncludeMembersInProject(IProjectClient projectClient, IEnumerable<string> emailsCollection)
        {
            List<Person> addedMembers = new List<Person>();
            // Addresses are posted one at a time, in order, all with the same selected role.
            foreach (string email in emailsCollection)
            {
                try
                {
                    JObject postData = new JObject();
                    postData.Add("email", email);
                    postData.Add("role", this.Role.UserRoleValue);
                    var person = await projectClient.InvokeApiAsync<JObject, Person>(string.Format($"{projectClient.ServiceUri}projects/{projectClient.ProjectIdentifier}/users"), postData, HttpMethod.Post, new Dictionary<string, string>() { { "notify", "false" } });
                    // A null response adds nobody but is not treated as an error.
                    if (person != null)
                    {
                        addedMembers.Add(person);
                    }
                }
                catch (InvalidServiceOperationException invalidException)
                {
                    // A license error raises the limit-reached handler and stops the loop: later
                    // addresses are not tried, and earlier ones stay in the result.
                    if (invalidException.ErrorCode == "UNAUTHORIZED_LICENSE")
                    {
                        this.Host.Invoke<License_LimitReached>(m => m(Common.LicenseLimitType.AndroidUser));
                        break;
                    }

                    // Someone already active in the project is skipped silently and not counted.
                    // Any other service error code is rethrown, ending the loop; the caller's
                    // catch then discards the members gathered so far.
                    if (invalidException.ErrorCode.Equals("USER_ACTIVE_IN_PROJECT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    throw;
                }
                catch (Exception exception)
                {
                    // Other failures affect only this address: the user is told which one, and the
                    // loop continues.
                    this.log.Error("User invitation failed", exception);
                    this.Host.UI.ShowMessageDialog("User invitation failed for " + email, null, "Geometry.Alert", new[] { "TC.Common.Close" }, null, null);
                }
            }

            return addedMembers;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // IsLoading is set before the background load starts and cleared in the continuation,
            // whether LoadContent succeeded or faulted.
            this.IsLoading = true;

            // The task is not awaited, so Initialize returns at once; faults are logged by
            // LogErrors in the continuation.
            Task.Run(async () =>
            {
                await this.LoadContent().ContinueWith(t =>
                {
                    t.LogErrors(this.log, "UserInviteDialogViewModel.Initialize fault");
                    this.IsLoading = false;
                });
            });
        }

        private IEnumerable<string> GetEmailsCollection()
        {
            if (!string.IsNullOrWhiteSpace(this.Emails))
            {
                return this.Emails.Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim()).ToList();
            }

            return new List<string>();
        }

        private async Task LoadContent()
        {
            // The load runs in a dispatcher delegate, so Groups, Roles and bound properties change
            // on the UI thread. Invoke<Task> returns the async delegate's task, and awaiting it
            // makes the outer continuation wait for the whole load.
            await Application.Current.Dispatcher.Invoke<Task>(async () =>
            {
                try
                {
                    using (Storage storage = new Storage(this.applicationState.CurrentProjectPath))
                    {
                        Brimeto.Connect.Data.Models.Person currentUser = storage.Persons.Get(storage.CurrentUserIdentifier);
                        // A missing current-user record yields false, so that user is treated as
                        // non-admin.
                        this.IsCurrentUserAdmin = "ADMIN".Equals(currentUser?.Role, StringComparison.InvariantCultureIgnoreCase);

                        Brimeto.Connect.Data.Models.Project project = storage.Project.Get();
                        var projectClient = await this.connectClient.GetProjectClientAsync(new Project()
                        {
                            Identifier = project.Identifier,
                            Location = project.Location
                        });
                        var result = await projectClient.Groups.GetAllAsync();
                        this.Groups.AddRange(result);
                        this.RaisePropertyChanged(nameof(this.HaveGroups));

                        string[] roles = new[] { "USER", "ADMIN" };
                        // userRole is always USER here, so the invitee role defaults to USER for
                        // admins and non-admins alike.
                        string userRole = roles.FirstOrDefault(item => item.Equals("USER", StringComparison.OrdinalIgnoreCase));
                        
                        // Non-admins are offered only the USER role, and their invite right comes
                        // from project settings: it is denied only when InvitesAreRestricted is
                        // true, so missing settings allow invites.
                        if (!this.isCurrentUserAdmin)
                        {
                            roles = new[] { "USER" };

                            await this.Host.Invoke<ProjectsFeature_GetProjectSettings>(async (m) =>
                            {
                                var projectSettings = await m(this.applicationState.CurrentProjectPath);
                                this.userCanInvite = !(projectSettings?.InvitesAreRestricted == true);
                            });
                        }

                        // Roles are filled after groups, so an error while fetching groups leaves
                        // the role list empty and Role unset.
                        this.Roles.AddRange(roles.Select(item => new UserRoleItem(item)));

                        if (!string.IsNullOrEmpty(userRole))
                        {
                            UserRoleItem viewmodelUserRole = this.Roles.FirstOrDefault(item => item.UserRoleValue.Equals(userRole, StringComparison.InvariantCultureIgnoreCase));
                            if (viewmodelUserRole != null)
                            {
                                this.Role = viewmodelUserRole;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.log.Error("Failed to initialize User Invite Dialog", exception);
                }
                finally
                {
                    // string.Empty announces that every property changed, refreshing bindings such
                    // as AcceptableValues even after a failure.
                    this.RaisePropertyChanged(string.Empty);
                }
            });
        }

        /// <summary>
        /// These delegate types are passed to Host.Invoke to pick the handler to call; only their
        /// signatures are declared here.
        /// </summary>
        private delegate void License_LimitReached(Common.LicenseLimitType limitType);

        private delegate Task ProjectsFeature_PullTeam(string projectPath);

        private delegate Task<Brimeto.Connect.Data.Models.ProjectSettings> ProjectsFeature_GetProjectSettings(string projectPath);
    }
}
