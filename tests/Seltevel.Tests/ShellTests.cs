/*
 * Tests the program's shell code: the combined datum grid writer, sign-in licence and country
 * checks in the main window view model, the update check, the feedback window, the login view
 * model's published calls, and the WPF resources in the built assemblies. `MainWindow` builds a
 * `MainWindowViewModel` from `ProgramServices` and a `ScriptedHost`, so shutdowns and messages can
 * be read from `host.Messages`. `SignedIn` gives a fixed token result, and `Shell` is a publisher
 * that records the published calls made through the host. `ResourcePaths` reads attribute
 * arguments from assembly metadata; the theory test checks each path against the compiled
 * resources.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using Brimeto.Connect.Client.Models;
using Brimeto.Identity;
using Seltevel.Common;
using Seltevel.ProjectsSync;
using Xunit;

namespace Seltevel.Tests
{
    public class ShellTests
    {
        [Fact]
        public void TheCombinedDatumGridHoldsEachNodesShiftsAndTheEllipsoid()
        {
            using (var folder = new TestFolder())
            {
                // Both grid files share this header; the writer copies it into the "Grid" line.
                const string extent = "-44 171 -43 172 2 2\n";
                var latitude = folder.File("lat.dgf", extent + "0.1 0.2 0.3 0.4");
                var longitude = folder.File("lon.dgf", extent + "1.1 1.2 1.3 1.4");
                var cdg = Path.Combine(folder.Path, "nz.cdg");

                new CombinedDataGridSerializer().Write(cdg, latitude, longitude, null, 6378137, 1 / 298.257222101);

                var lines = File.ReadAllLines(cdg);
                Assert.Equal("CDG 1", lines[0]);
                Assert.Equal(6378137, double.Parse(lines[1].Split(' ')[1], CultureInfo.InvariantCulture));
                Assert.Equal("Grid -44 171 -43 172 2 2", lines[3]);
                // Each node line pairs the latitude and longitude values in order, with 0 in the
                // third column when the third file is null; for example, the first node gives "0.1
                // 1.1 0".
                Assert.Equal(new[] { "0.1 1.1 0", "0.2 1.2 0", "0.3 1.3 0", "0.4 1.4 0" }, lines.Skip(4));
                // Rewrites the longitude header with a different first value; `Write` must refuse
                // grids whose headers disagree.
                File.WriteAllText(longitude, "-45 171 -43 172 2 2\n1.1 1.2 1.3 1.4");
                Assert.Throws<InvalidDataException>(() => new CombinedDataGridSerializer().Write(cdg, latitude, longitude, null, 6378137, 0.0033));
            }
        }

        /// <summary>
        /// For NZ, an invites limit of 5 gives Professional, 0 gives Unlimited and 20 gives
        /// Standard.
        /// </summary>
        [Theory]
        [InlineData("NZ", 5, LicenseType.Professional)]
        [InlineData("NZ", 0, LicenseType.Unlimited)]
        [InlineData("NZ", 20, LicenseType.Standard)]
        public async Task SigningInSetsTheLicenceFromTheInvitesLimit(string country, int invites, LicenseType expected)
        {
            // Every request, including the geo-IP lookup, gets this country.
            using (new LocalService(r => (200, "{\"geoip\":{\"Country_code\":\"" + country + "\"}}")))
            using (var program = new ProgramServices())
            {
                using (var main = MainWindow(program, out var host))
                {
                    await main.Login_UserAuthenticated(SignedIn(), new BrimetoConnectUser { UserId = "user-1" }, new[] { new License { InvitesLimit = invites } }, false, false);
                    // Signing in from an allowed country must not call `Shutdown` on the scripted
                    // host.
                    Assert.DoesNotContain("shutdown", host.Messages);
                }

                // Read after the view model is disposed; the licence and the token from `SignedIn`
                // stay in the program state.
                Assert.Equal(expected, program.State.UserLicenseType);
                Assert.Equal("token-1", program.State.TIDAuthToken);
            }
        }

        [Fact]
        public async Task SigningInFromABlockedCountryClosesTheProgram()
        {
            using (new LocalService(r => (200, "{\"geoip\":{\"Country_code\":\"CN\"}}")))
            using (var program = new ProgramServices())
            {
                using (var main = MainWindow(program, out var host))
                {
                    // Signing in from CN returns false, and the last recorded host call is the
                    // shutdown.
                    Assert.False(await main.Login_UserAuthenticated(SignedIn(), new BrimetoConnectUser { UserId = "user-1" }, new License[0], false, false));
                    Assert.Equal("shutdown", host.Messages.Last());
                }
                Assert.Equal(LicenseType.FreePlan, program.State.UserLicenseType);
            }
        }

        [Fact]
        public void TheMainWindowShowsAnUpdateOnlyWhenTheFeedOffersANewerVersion()
        {
            // The handler reads this variable on each request, so changing it changes the next
            // feed answer.
            var offered = "999.0";
            using (new LocalService(r => (200, $"<item><version>{offered}</version><url>http://localhost/setup.msi</url></item>")))
            using (var program = new ProgramServices())
            using (var main = MainWindow(program, out _))
            {
                // Building the main window already checked the feed, and 999.0 counts as newer.
                Assert.True(main.IsUpdateAvailable);
                offered = "0.0.1";
                // `UpdateService` is called statically; after the feed offers 0.0.1 the window no
                // longer reports an update.
                UpdateService.CheckForUpdates();
                Assert.False(main.IsUpdateAvailable);
            }
        }

        [Fact]
        public async Task FeedbackTheEmailServiceRefusesKeepsTheWindowOpen()
        {
            // The email service refuses every request with 500.
            using (new LocalService(r => (500, "{}")))
            using (var program = new ProgramServices())
            {
                var feedback = program.Resolve<FeedbackWindowViewModel>();
                // The `Window` records a close, so `Closed` staying false shows the view model did
                // not close it.
                var window = new ScriptedHost.Window();
                var host = new ScriptedHost(program.Host);
                feedback.Window = window;
                feedback.Host = host;
                feedback.Text = "The map is blank";

                await feedback.Send(null);

                Assert.False(window.Closed);
                Assert.Contains(host.Messages, m => m.Contains("could not be sent"));
            }
        }

        /// <summary>
        /// Publisher with methods under the names the login view model calls through the host; each
        /// call appends one line to `Calls`, so a test can check both the calls and their order.
        /// </summary>
        public class Shell
        {
            public List<string> Calls { get; } = new List<string>();

            [Fusion.PublishedMethod]
            public void Login_TIDAuthenticated(AuthenticationResult tidAuthResult) => Calls.Add("tid " + tidAuthResult.UserInfo.Email);

            [Fusion.PublishedMethod]
            public Task<bool> Login_UserAuthenticated(AuthenticationResult tidAuthResult, BrimetoConnectUser user, IEnumerable<License> connectLicenses, bool offline, bool isProxyError)
            {
                Calls.Add($"user {user.UserId} {connectLicenses.Count()} {offline}");
                // Always reports false, and the test does not depend on the value.
                return Task.FromResult(false);
            }

            [Fusion.PublishedMethod]
            public void Seltevel_UserSignedOut() => Calls.Add("signed out");
        }

        [Fact]
        public async Task SigningInHandsTheSessionAndTheConnectUserOnAndSigningOutEndsTheSession()
        {
            using (var program = new ProgramServices())
            {
                // Fresh token cache, so the sign-out check sees only what this test stored.
                var context = new AuthenticationContext(new ClientCredential("key", "secret", "ElsaTia"), new TokenCache());
                var login = new LoginViewModel(new TraceLogger(), context, program.Connect.Client);
                var shell = new Shell();
                // Registers the publisher before the first sign-in, so every published call lands
                // in `shell.Calls`.
                program.Host.AddPublisher(shell);
                login.Host = program.Host;

                await login.SignIn(null);
                var refreshed = await login.RefreshLogin();
                await login.SignOut();

                var user = refreshed.UserInfo;
                // After sign-out the cache is empty, and a further refresh returns null.
                Assert.Empty(context.TokenCache.ReadItems());
                // The connect user id comes from the refreshed result's UniqueId, with zero
                // licences and offline False.
                Assert.Equal(new[] { "tid " + user.Email, $"user {user.UniqueId} 0 False", "signed out" }, shell.Calls);
                Assert.Null(await login.RefreshLogin());
            }
        }

        [Theory]
        [InlineData("Seltevel.exe", "AppMain")]
        [InlineData("Seltevel.ProjectsFeature.dll", "ProjectsFeature")]
        public void TheResourceDictionariesStandWhereTheAttributesOfTheProgramAndTheFeatureNameThem(string file, string type)
        {
            // Loads the built file by name from the test's working folder.
            var assembly = System.Reflection.Assembly.LoadFrom(file);
            var pages = new Dictionary<string, byte[]>();
            // WPF compiles resource dictionaries into "<assembly name>.g.resources", keyed by
            // lower-cased paths ending in .baml; `GetResourceData` returns the raw bytes for each
            // key.
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
            {
                foreach (System.Collections.DictionaryEntry entry in reader)
                {
                    reader.GetResourceData((string)entry.Key, out _, out var data);
                    pages[(string)entry.Key] = data;
                }
            }

            var paths = ResourcePaths(file, type).ToList();
            Assert.Contains("Locales/en-US.xaml", paths);
            foreach (var path in paths)
            {
                // Example: "Locales/en-US.xaml" must appear as "locales/en-us.baml".
                Assert.Contains(Path.ChangeExtension(path, ".baml").ToLowerInvariant(), pages.Keys);
            }
            if (type == "AppMain")
            {
                // The compiled page is decoded as UTF-8 only to search for the key strings inside
                // it.
                var strings = Encoding.UTF8.GetString(pages["locales/en-us.baml"]);
                Assert.All(new[] { "ToDos.Status.New", "ToDos.Status.InProgress", "ToDos.Status.Blocked", "ToDos.CreatedDate", "ToDos.LastModifiedDate" },
                    key => Assert.Contains(key, strings));
            }
        }

        /// <summary>
        /// Reads the paths that a class's [LocalizedResources] and [ThemeResources] name for every culture, without loading the class (it stands on WPF).
        /// </summary>
        private static IEnumerable<string> ResourcePaths(string file, string typeName)
        {
            // Reads metadata straight from the file, so WPF types are never loaded.
            using (var pe = new PEReader(File.OpenRead(file)))
            {
                var metadata = pe.GetMetadataReader();
                // `Single` throws unless exactly one type has that simple name.
                var type = metadata.TypeDefinitions.Select(metadata.GetTypeDefinition).Single(t => metadata.GetString(t.Name) == typeName);
                foreach (var attribute in type.GetCustomAttributes().Select(metadata.GetCustomAttribute))
                {
                    // Expects each constructor to be a member reference whose parent is a type
                    // reference; any other handle kind makes these casts throw.
                    var constructor = metadata.GetMemberReference((MemberReferenceHandle)attribute.Constructor);
                    var name = metadata.GetString(metadata.GetTypeReference((TypeReferenceHandle)constructor.Parent).Name);
                    var blob = metadata.GetBlobReader(attribute.Value);
                    // Skips the two-byte prolog that starts every custom-attribute blob; the first
                    // constructor argument, the path string, follows it.
                    blob.ReadUInt16();
                    var path = blob.ReadSerializedString();
                    // The name check runs first, so the extra two-byte read happens only for the
                    // two resource attributes; a path is yielded only when those bytes read 0.
                    if ((name == "LocalizedResourcesAttribute" || name == "ThemeResourcesAttribute") && blob.ReadUInt16() == 0)
                    {
                        yield return path;
                    }
                }
            }
        }

        /// <summary>
        /// "token-1" is what the sign-in tests expect in `TIDAuthToken`, and it expires one hour
        /// after the test starts.
        /// </summary>
        private static AuthenticationResult SignedIn() => new AuthenticationResult
        {
            AccessToken = "token-1",
            ExpiresOn = System.DateTimeOffset.UtcNow.AddHours(1),
            UserInfo = new UserInfo { Email = "pat@example.com", UniqueId = "user-1" }
        };

        /// <summary>
        /// The `ScriptedHost` is handed out so the test can read `Messages`; `AutoDownloader`
        /// shares the same `UserConfigHandler` as the view model.
        /// </summary>
        private static MainWindowViewModel MainWindow(ProgramServices program, out ScriptedHost host)
        {
            var config = new UserConfigHandler(program.State, new TraceLogger());
            var main = new MainWindowViewModel(program.State, program.Resolve<ConnectAPI.IAttributesClient>(), new TraceLogger(),
                program.Resolve<OtherAPIs.ICoordinatesApiClient>(), program.Resolve<OtherAPIs.IDriveViewerClient>(), program.Connect.Client,
                program.Resolve<ConnectAPI.IFileSynchronizer>(), program.Resolve<OtherAPIs.IRemoteJobConverterClient>(),
                program.Resolve<OtherAPIs.ILocalJobConverterClient>(), program.Resolve<OtherAPIs.IPipelinesServiceClient>(),
                program.Resolve<OtherAPIs.IGeoIPClient>(), new AutoDownloader(new TraceLogger(), null, config), config);
            host = new ScriptedHost(program.Host);
            main.Host = host;
            return main;
        }
    }
}
