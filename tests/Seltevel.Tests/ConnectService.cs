/*
 * Sets up a Connect service whose address is a folder inside a temporary test folder, and gives
 * out user states, hosts and local projects against that service. The client is created once and
 * shared. Each User call gets its own AppDataFolder under the same root, so two users act like two
 * computers syncing through one service folder. Disposing the fixture deletes the whole test
 * folder, including the service folder and every computer's data.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Fusion.Services;
using Seltevel.Common;

namespace Seltevel.Tests
{
    /// <summary>
    /// A Connect service folder and one user's program state against it: data folder, sign-in, client and host.
    /// </summary>
    public sealed class ConnectService : IDisposable
    {
        private readonly TestFolder folder = new TestFolder();

        public ConnectService()
        {
            Directory.CreateDirectory(ServiceFolder);
            // Because of the trailing slash, relative URIs resolved against ServiceURI land inside
            // the service folder instead of replacing its last path segment.
            Client = new BrimetoConnectClient(new BrimetoConnectClientConfig { ServiceURI = new Uri(ServiceFolder + "/") }, new Credentials());
        }

        public string ServiceFolder => Path.Combine(folder.Path, "service");

        public BrimetoConnectClient Client { get; }

        /// <summary>
        /// Gets the state of a user of the service on a computer of its own.
        /// </summary>
        public ApplicationState User(string computer, string userId = "user-1")
        {
            // The user id defaults to "user-1", so two users made here are the same account unless
            // an id is given. The token is the same fixed value that Credentials sends.
            return new ApplicationState
            {
                AppDataFolder = Path.Combine(folder.Path, computer),
                TIDAuthToken = "token",
                ConnectUserId = userId,
                CurrentTIDUser = new Brimeto.Identity.UserInfo { UniqueId = userId, Email = userId + "@example.com", GivenName = "Pat", FamilyName = "Surveyor" }
            };
        }

        /// <summary>
        /// Each call creates a new Host on the user's data folder; no host is cached.
        /// </summary>
        public Host Host(ApplicationState user) => new Host(user.AppDataFolder, null);

        /// <summary>
        /// Creates a project's local store as the project library does, local only.
        /// </summary>
        public string CreateLocalProject(ApplicationState user, string name)
        {
            // The identifier is a fresh GUID and also names the project's folder under
            // ConnectStoreFolder. The tests rely on this to find the same project on a second
            // computer by Path.GetFileName.
            var project = new Project { Identifier = Guid.NewGuid().ToString(), Name = name, Location = "northAmerica" };
            var path = Path.Combine(user.ConnectStoreFolder, project.Identifier);
            using (var storage = Storage.Create(path, new Person { Identifier = user.ConnectUserId, Email = user.CurrentTIDUser.Email, Role = "ADMIN" }, project))
            {
                // The project exists only in this store until a test pushes it with
                // ProjectSynchronizer.
                Seltevel.ProjectsFeature.StorageExtensions.SetProjectState(storage, Seltevel.ProjectsFeature.ProjectState.LocalOnly);
            }
            return path;
        }

        public void Dispose()
        {
            folder.Dispose();
        }

        /// <summary>
        /// Puts the same bearer token on every request. When asked to authorize again after a
        /// failed response, it just sets the same header, so no sign-in ever takes place.
        /// </summary>
        private class Credentials : ICredentialsProvider
        {
            public Task AuthorizeAsync(HttpRequestMessage request)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "token");
                return Task.FromResult(0);
            }

            public Task InvalidateAndAuthorizeAsync(HttpRequestMessage request, HttpResponseMessage response) => AuthorizeAsync(request);
        }
    }
}
