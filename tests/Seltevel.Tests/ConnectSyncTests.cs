using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Fusion;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.ProjectSetup;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.TBC_IPC;
using SeltevelInterfaces;
using Xunit;

namespace Seltevel.Tests
{
    public class ConnectSyncTests
    {
        [Fact]
        public async Task AFileAndATodoPushedOnOneComputerArePulledOnAnother()
        {
            using (var service = new ConnectService())
            {
                var laptop = service.User("laptop");
                laptop.CurrentProjectPath = service.CreateLocalProject(laptop, "Bridge");
                await new ProjectSynchronizer(new TraceLogger(), laptop, service.Client).PushProjectAsync(service.Host(laptop), laptop.CurrentProjectPath, CancellationToken.None);
                long fileId;
                // The store is closed again before syncing. The synchronizers receive only the
                // state and the client, not this Storage.
                using (var storage = new Storage(laptop.CurrentProjectPath))
                {
                    var source = Path.Combine(laptop.AppDataFolder, "codes.fxl");
                    File.WriteAllText(source, "<FXL/>");
                    // AddFolder creates Configuration under the root. The returned file's Id is
                    // what PushAsync later takes.
                    fileId = (await storage.Files.RootFolder.AddFolder("Configuration").AddFileAsync(source, "codes.fxl")).Id;
                    storage.Todos.Insert(new Todo { Title = "Stake out the piers", Status = "NEW" });
                }
                IFileSynchronizer laptopFiles = new FileSynchronizer(laptop, new TraceLogger(), service.Client);
                // A successful push is expected to return true.
                Assert.True(await laptopFiles.PushAsync(service.Host(laptop), fileId, new Progress()));
                await ((ITodoSync)new TodoSync(laptop, new TraceLogger(), service.Client, laptopFiles)).PushAsync(service.Host(laptop));

                var desktop = service.User("desktop");
                var host = service.Host(desktop);
                var projects = new ProjectSynchronizer(new TraceLogger(), desktop, service.Client);
                await projects.SyncProjectsAsync(host, true, CancellationToken.None);
                // The folder name equals the project identifier on both computers, so the laptop's
                // folder name locates the project in the desktop's store.
                desktop.CurrentProjectPath = Path.Combine(desktop.ConnectStoreFolder, Path.GetFileName(laptop.CurrentProjectPath));
                IFileSynchronizer desktopFiles = new FileSynchronizer(desktop, new TraceLogger(), service.Client);
                // PullAsync alone is not enough to read the file; the test reads its content only
                // after PullContentAsync for that file's Id.
                await desktopFiles.PullAsync(host);
                await new TodoSync(desktop, new TraceLogger(), service.Client, desktopFiles).PullAsync(host);

                using (var storage = new Storage(desktop.CurrentProjectPath))
                {
                    var codes = storage.Files.Single(f => f.Name == "codes.fxl");
                    await desktopFiles.PullContentAsync(host, codes.Id, new Progress());
                    Assert.Equal("<FXL/>", File.ReadAllText(codes.GetContentPath()));
                    Assert.Equal("Stake out the piers", storage.Todos.Single().Title);
                }
            }
        }

        /// <summary>
        /// The desktop's ProgramServices is given laptop.Connect, so both computers use one service
        /// folder. Values set through the laptop's IAttributesClient are read through the
        /// desktop's.
        /// </summary>
        [Fact]
        public async Task AttributesSetOnOneComputerAreReadOnAnother()
        {
            using (var laptop = new ProgramServices(computer: "laptop"))
            using (var desktop = new ProgramServices(laptop.Connect, "desktop"))
            {
                laptop.State.CurrentProjectPath = laptop.Connect.CreateLocalProject(laptop.State, "Bridge");
                await new ProjectSynchronizer(new TraceLogger(), laptop.State, laptop.Connect.Client).PushProjectAsync(laptop.Host, laptop.State.CurrentProjectPath, CancellationToken.None);
                var attributes = laptop.Resolve<IAttributesClient>();
                var client = await attributes.CreateAttributeAsync(AttributeType.PROJECT, "Client");
                Assert.Equal("Harbour Board", (await attributes.SetProjectAttributeValueAsync(client.Id, "Harbour Board")).Value);
                var crew = await attributes.CreateAttributeAsync(AttributeType.TODO, "Crew");
                await attributes.SetToDoAttributeValueAsync("todo-1", crew.Id, "Crew 2");
                // Creating a second project attribute with an existing name is expected to give
                // null rather than a duplicate.
                Assert.Null(await attributes.CreateAttributeAsync(AttributeType.PROJECT, "Client"));

                await new ProjectSynchronizer(new TraceLogger(), desktop.State, desktop.Connect.Client).SyncProjectsAsync(desktop.Host, true, CancellationToken.None);
                desktop.State.CurrentProjectPath = Path.Combine(desktop.State.ConnectStoreFolder, Path.GetFileName(laptop.State.CurrentProjectPath));
                var read = desktop.Resolve<IAttributesClient>();
                Assert.Equal("Harbour Board", (await read.GetProjectAttributeAsync("Client")).Value);
                Assert.Equal("Crew 2", (await read.GetToDoAttributeAsync("todo-1", "Crew")).Value);
                Assert.Null((await read.GetToDoAttributeAsync("todo-2", "Crew")).Value);
                Assert.Null(await read.GetProjectAttributeAsync("Surveyor"));
            }
        }

        /// <summary>
        /// The file is added through the open project (Bridge) while IntermCurrentProjectPath names
        /// Tunnel. The test expects the file to land in Tunnel's store and not in Bridge's.
        /// </summary>
        [Fact]
        public async Task AFolderMadeUnderConfigurationAndAFileAddedForTbcGoIntoTheChosenProject()
        {
            using (var program = new ProgramServices())
            {
                var state = program.State;
                state.CurrentProjectPath = program.Connect.CreateLocalProject(state, "Bridge");
                var chosen = program.Connect.CreateLocalProject(state, "Tunnel");
                using (var storage = new Storage(chosen))
                {
                    // Tunnel gets a Configuration folder before it is pushed, for the file to be
                    // placed under.
                    storage.Files.RootFolder.AddFolder("Configuration");
                }
                await new ProjectSynchronizer(new TraceLogger(), state, program.Connect.Client).PushProjectAsync(program.Host, chosen, CancellationToken.None);
                state.IntermCurrentProjectPath = chosen;
                var source = Path.Combine(state.AppDataFolder, "codes.fxl");
                File.WriteAllText(source, "<FXL/>");

                long fileId;
                using (var storage = new Storage(state.CurrentProjectPath))
                {
                    // As the "New folder..." dialog does under the Configuration folder of the project's tree.
                    var tree = new ConnectFiles();
                    // The tree is built from the open project's root with an empty list. Its
                    // Configuration entry then supplies the path of the parent for the new Survey
                    // folder.
                    tree.AddSubFolder(storage.Files.RootFolder, new System.Collections.Generic.List<long>(), "Tunnel");
                    // With true, a missing folder is created, and created reports this. It is true
                    // here because Survey is new.
                    var survey = storage.CreateOrFindFolder(tree.SubFolders.Single(f => f.DisplayName == "Configuration").Path + "\\Survey", true, out var created);
                    Assert.True(created);
                    var file = await survey.AddFileAsync(source, "codes.fxl");
                    fileId = file.Id;
                    // ConnectPath is the file's path relative to the project root, joined with the
                    // platform separator.
                    Assert.Equal(Path.Combine("Configuration", "Survey", "codes.fxl"), new FileAttachment(file).ConnectPath);
                }
                Assert.True(await program.Resolve<IFileSynchronizer>().PushAsync(program.Host, fileId, new Progress()));

                using (var storage = new Storage(chosen))
                {
                    var codes = storage.Files.Single(f => f.Name == "codes.fxl");
                    Assert.Equal("Configuration", codes.ParentFolder.ParentFolder.Name);
                    Assert.True(codes.ParentFolder.ParentFolder.ParentFolder.IsRootFolder);
                    Assert.Equal(LocalFileStatus.Current, codes.GetStatus());
                }
                // The interim path is cleared first; the check below then confirms that Bridge's
                // own store never received codes.fxl.
                state.IntermCurrentProjectPath = null;
                using (var storage = new Storage(state.CurrentProjectPath))
                {
                    Assert.DoesNotContain(storage.Files, f => f.Name == "codes.fxl");
                }
            }
        }

        /// <summary>
        /// IPCService is used here without any process link. Registering a client fires
        /// OnClientConnect with the returned id. Metadata is reported with that id, and incoming
        /// files come from the OnRequestIncomingData handler, so HasIncomingData is true once a
        /// handler supplies files. IsConnected follows the sign-in: false with no TIDAuthToken,
        /// true once one is set.
        /// </summary>
        [Fact]
        public void TheTbcLinkRegistersClientsPassesMetadataAndFilesOnAndFollowsTheSignIn()
        {
            var state = new ApplicationState();
            var ipc = new IPCService(new TraceLogger(), state);
            ClientInfo connected = null;
            Guid? metadataFrom = null;
            ipc.OnClientConnect += e => connected = e.ClientInfo;
            ipc.OnMetadataReceived += (client, metadata) => metadataFrom = client;
            ipc.OnRequestIncomingData += e => e.Files = new[] { new SelteVelFile(@"C:\\Data\\survey.job", "survey", Guid.Empty, false) };

            var id = ipc.RegisterClient("TBC");
            ipc.SetMetadataFromClient(id, new SelteVelMetaData());

            Assert.Equal(id, connected.ClientId);
            Assert.Equal("TBC", connected.ClientName);
            Assert.Equal(id, metadataFrom);
            Assert.True(ipc.HasIncomingData());
            Assert.Equal("survey", ipc.GetIncomingFiles().Single().SelectionName);
            Assert.False(ipc.IsConnected());
            state.TIDAuthToken = "token";
            Assert.True(ipc.IsConnected());
        }
    }
}
