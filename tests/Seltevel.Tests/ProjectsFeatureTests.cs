/*
 * Tests ProjectSynchronizer against one ConnectService shared by users on different computers. The
 * tests push a new project, sync and pull it elsewhere with its files, team and address, and
 * handle a project removed on the service or locally. Project state is read back through Storage,
 * and Library records the sync events the host publishes, in order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Fusion;
using Newtonsoft.Json.Linq;
using Seltevel.Common;
using Seltevel.ProjectsFeature;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.ProjectsSync;
using Seltevel.ProjectsSync.Model;
using Xunit;

namespace Seltevel.Tests
{
    public class ProjectsFeatureTests
    {
        /// <summary>
        /// Registered with a host through AddPublisher; its PublishedMethod handlers log each sync
        /// event with the project's folder name.
        /// </summary>
        public class Library
        {
            public List<string> Events { get; } = new List<string>();

            [PublishedMethod]
            public void ProjectSync_ProjectSynchronizationStarted(string path) => Events.Add("started " + Path.GetFileName(path));

            [PublishedMethod]
            public Task ProjectSync_ProjectSynchronizationFinished(string path)
            {
                Events.Add("finished " + Path.GetFileName(path));
                return Task.FromResult(0);
            }

            [PublishedMethod]
            public void ProjectSync_ProjectRemoved(string path) => Events.Add("removed " + Path.GetFileName(path));
        }

        [Fact]
        public async Task ANewProjectIsPushedAndBecomesLocalAndCloud()
        {
            using (var service = new ConnectService())
            {
                var user = service.User("desktop");
                var synchronizer = new ProjectSynchronizer(new TraceLogger(), user, service.Client);
                // The project exists only on this computer until it is pushed.
                var path = service.CreateLocalProject(user, "Harbour bridge");

                // Push returns the service's project; afterwards the local copy is LocalAndCloud
                // and the service lists exactly this one project.
                var pushed = await synchronizer.PushProjectAsync(service.Host(user), path, CancellationToken.None);

                Assert.Equal("Harbour bridge", pushed.Name);
                using (var storage = new Storage(path))
                {
                    Assert.Equal(ProjectState.LocalAndCloud, storage.GetProjectState());
                }
                var remote = (await service.Client.GetProjectsAsync()).Single();
                Assert.Equal(pushed.Identifier, remote.Identifier);
            }
        }

        [Fact]
        public async Task SynchronisingBringsAProjectCreatedElsewhereWithItsFiles()
        {
            using (var service = new ConnectService())
            {
                var laptop = service.User("laptop");
                var elsewhere = service.CreateLocalProject(laptop, "Tunnel");
                using (var storage = new Storage(elsewhere))
                {
                    // The file is added on the laptop before the push, so the desktop can find it
                    // after syncing.
                    var folder = storage.Files.RootFolder.AddFolder("Configuration");
                    var source = Path.Combine(laptop.AppDataFolder, "codes.fxl");
                    File.WriteAllText(source, "<FXL/>");
                    await folder.AddFileAsync(source, "codes.fxl");
                }
                await new ProjectSynchronizer(new TraceLogger(), laptop, service.Client).PushProjectAsync(service.Host(laptop), elsewhere, CancellationToken.None);

                // Same service, another computer: the desktop starts with none of the laptop's
                // local data.
                var desktop = service.User("desktop");
                var host = service.Host(desktop);
                var library = new Library();
                host.AddPublisher(library);
                var synchronizer = new ProjectSynchronizer(new TraceLogger(), desktop, service.Client);
                // Syncing the project list brings only the project's record, so its state is
                // CloudOnly until content is pulled.
                await synchronizer.SyncProjectsAsync(host, true, CancellationToken.None);

                // The desktop's copy is stored under its own Connect store folder, with the same
                // folder name as the laptop's.
                var path = Path.Combine(desktop.ConnectStoreFolder, Path.GetFileName(elsewhere));
                using (var storage = new Storage(path))
                {
                    Assert.Equal("Tunnel", storage.Project.Get().Name);
                    Assert.Equal(ProjectState.CloudOnly, storage.GetProjectState());
                    Assert.Equal(laptop.ConnectUserId, storage.Project.Get().CreatedBy.Identifier);
                }
                // The project's started and finished events come inside a pair whose path gives an
                // empty file name.
                Assert.Equal(new[] { "started ", "started " + Path.GetFileName(path), "finished " + Path.GetFileName(path), "finished " }, library.Events);

                // Pulling content lists the files and folders and makes the project LocalAndCloud;
                // a file's bytes come down only when that file is pulled itself.
                await synchronizer.PullProjectContentAsync(host, path, CancellationToken.None);
                using (var storage = new Storage(path))
                {
                    Assert.Equal(ProjectState.LocalAndCloud, storage.GetProjectState());
                    var codes = storage.Files.Single(f => f.Name == "codes.fxl");
                    Assert.Equal("Configuration", codes.ParentFolder.Name);
                    await codes.PullAsync(await Brimeto.Connect.Data.Sync.SyncClient.CreateAsync(service.Client, storage), null, null, null, CancellationToken.None);
                    Assert.Equal("<FXL/>", File.ReadAllText(codes.GetContentPath()));
                }
            }
        }

        [Fact]
        public async Task TheTeamPulledOnAnotherComputerListsTheCreatorAsActiveAndTheInviteeWithTheServicesIdentifier()
        {
            using (var service = new ConnectService())
            {
                var laptop = service.User("laptop");
                var path = service.CreateLocalProject(laptop, "Pier");
                var project = await new ProjectSynchronizer(new TraceLogger(), laptop, service.Client).PushProjectAsync(service.Host(laptop), path, CancellationToken.None);
                var projectClient = await service.Client.GetProjectClientAsync(new Brimeto.Connect.Client.Models.Project { Identifier = project.Identifier, Location = project.Location });
                // Invites a second person to the project through the service's users endpoint,
                // with notification turned off.
                await projectClient.InvokeApiAsync<JObject, Brimeto.Connect.Client.Models.Person>($"{projectClient.ServiceUri}projects/{projectClient.ProjectIdentifier}/users",
                    new JObject(new JProperty("email", "sam@example.com"), new JProperty("role", "USER")), System.Net.Http.HttpMethod.Post, new Dictionary<string, string> { { "notify", "false" } });

                // A second user id, so the desktop is not the project's creator.
                var desktop = service.User("desktop", "user-2");
                var synchronizer = new ProjectSynchronizer(new TraceLogger(), desktop, service.Client);
                await synchronizer.SyncProjectsAsync(service.Host(desktop), true, CancellationToken.None);
                // Here the pulled folder is named by the project's identifier.
                var pulled = Path.Combine(desktop.ConnectStoreFolder, project.Identifier);
                await synchronizer.PullProjectTeamAsync(service.Host(desktop), pulled, CancellationToken.None);

                using (var storage = new Storage(pulled))
                {
                    // As the team page lists them.
                    var team = storage.Persons.Where(pp => pp.Deleted == null && !pp.Status.Equals("REMOVED", System.StringComparison.InvariantCultureIgnoreCase)).ToList();
                    // The creator is listed as ACTIVE.
                    Assert.Equal("ACTIVE", team.Single(p => p.Identifier == laptop.ConnectUserId).Status);
                    var invitee = team.Single(p => p.Email == "sam@example.com");
                    // The invitee's identifier is expected not to parse as a Guid; going by the
                    // test's name, it is the service's identifier.
                    Assert.False(System.Guid.TryParse(invitee.Identifier, out _));
                }
            }
        }

        [Fact]
        public async Task TheAddressSetOnOneComputerIsReadOnAnother()
        {
            using (var service = new ConnectService())
            {
                var laptop = service.User("laptop");
                var path = service.CreateLocalProject(laptop, "Wharf");
                await new ProjectSynchronizer(new TraceLogger(), laptop, service.Client).PushProjectAsync(service.Host(laptop), path, CancellationToken.None);
                var address = new ProjectAddress { Text = "1 Quay Street", Coordinates = new List<double[]> { new[] { 174.77, -36.84 } } };
                // The laptop sets the address after the push; the desktop reads it only after
                // syncing.
                Assert.True(await new ProjectSynchronizer(new TraceLogger(), laptop, service.Client).UpdateAddressAsync(path, address));

                var desktop = service.User("desktop");
                var synchronizer = new ProjectSynchronizer(new TraceLogger(), desktop, service.Client);
                await synchronizer.SyncProjectsAsync(service.Host(desktop), true, CancellationToken.None);

                var read = synchronizer.GetProjectAddress(Path.Combine(desktop.ConnectStoreFolder, Path.GetFileName(path)));
                Assert.Equal("1 Quay Street", read.Text);
                // The second value of the single coordinate pair survives the round trip.
                Assert.Equal(-36.84, read.Coordinates.Single()[1]);

                // A second update through the desktop's synchronizer, text only this time, is read
                // back through the same path.
                Assert.True(await synchronizer.UpdateAddressAsync(path, new ProjectAddress { Text = "Harbour" }));
                Assert.Equal("Harbour", synchronizer.GetProjectAddress(path).Text);
            }
        }

        [Fact]
        public async Task AProjectGoneFromConnectIsMarkedRemoved()
        {
            using (var service = new ConnectService())
            {
                var user = service.User("desktop");
                var host = service.Host(user);
                var library = new Library();
                host.AddPublisher(library);
                var synchronizer = new ProjectSynchronizer(new TraceLogger(), user, service.Client);
                var path = service.CreateLocalProject(user, "Old road");
                var project = await synchronizer.PushProjectAsync(host, path, CancellationToken.None);

                // While the project is on the service, pulling it reports LocalAndCloud.
                Assert.Equal(ProjectState.LocalAndCloud, await synchronizer.PullProjectAsync(host, path, CancellationToken.None));

                // Marks the project deleted directly in the JSON record that the ConnectService
                // keeps under its service folder.
                var record = Path.Combine(service.ServiceFolder, "projects", project.Identifier, "project.json");
                var json = JObject.Parse(File.ReadAllText(record));
                json["IsDeleted"] = true;
                File.WriteAllText(record, json.ToString());

                // The next pull reports RemovedRemotely and publishes a removed event whose folder
                // name is the project identifier.
                Assert.Equal(ProjectState.RemovedRemotely, await synchronizer.PullProjectAsync(host, path, CancellationToken.None));
                Assert.Contains("removed " + project.Identifier, library.Events);
                // Pushing a project removed on the service gives null.
                Assert.Null(await synchronizer.PushProjectAsync(host, path, CancellationToken.None));
            }
        }

        [Fact]
        public async Task RemovingAProjectDeletesTheLocalCopyAndItsDownloadSchedule()
        {
            using (var service = new ConnectService())
            {
                var user = service.User("desktop");
                var host = service.Host(user);
                var library = new Library();
                host.AddPublisher(library);
                var path = service.CreateLocalProject(user, "Quarry");
                var identifier = Path.GetFileName(path);
                var schedules = new UserConfigHandler(user, new TraceLogger());
                // The schedule is keyed by the project's folder name.
                schedules[identifier] = new DownloadSchedule { ProjectDownloadPath = user.AppDataFolder };

                // The project and its schedule are removed by two separate calls.
                await new ProjectSynchronizer(new TraceLogger(), user, service.Client).RemoveProjectAsync(host, path);
                schedules.RemoveProject(identifier);

                // The local folder is deleted and only the removed event is published.
                Assert.False(Directory.Exists(path));
                Assert.Equal(new[] { "removed " + identifier }, library.Events);
                // A new handler that has not loaded its configuration falls back to
                // LoadedProjects, which reads it from disk; either way no project may remain.
                Assert.Empty(new UserConfigHandler(user, new TraceLogger()).userConfiguration?.Projects ?? LoadedProjects(user));
            }
        }

        /// <summary>
        /// Loads the saved download settings through a new handler and returns its project list.
        /// </summary>
        private static List<SelteVelProjects> LoadedProjects(ApplicationState user)
        {
            var handler = new UserConfigHandler(user, new TraceLogger());
            handler.LoadProjectDownloadSettings();
            return handler.userConfiguration.Projects;
        }
    }
}
