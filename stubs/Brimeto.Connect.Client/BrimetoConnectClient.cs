// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Brimeto.Connect.Client.Common;
using Newtonsoft.Json;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The client of the service: regions, project clients, profiles and licences. Each request is authorized
    /// through the credentials provider, as the service asks for a bearer token.
    /// </summary>
    public class BrimetoConnectClient : IBrimetoConnectClient, IUsersController
    {
        private readonly ICredentialsProvider credentialsProvider;

        public BrimetoConnectClient(BrimetoConnectClientConfig config, ICredentialsProvider credentialsProvider)
        {
            ServiceUri = config.ServiceURI;
            this.credentialsProvider = credentialsProvider;
        }

        public IEnumerable<Region> Configuration { get; private set; }

        public Uri ServiceUri { get; }

        public async Task ReadConfigurationAsync()
        {
            var folder = await OpenAsync(HttpMethod.Get, "regions").ConfigureAwait(false);
            var regionsFile = RegionsConfig.RegionsUri;
            var regions = regionsFile != null && regionsFile.IsFile && File.Exists(regionsFile.LocalPath)
                ? JsonConvert.DeserializeObject<List<Region>>(File.ReadAllText(regionsFile.LocalPath))
                : folder.ReadRegions(ServiceUri);
            Configuration = regions.Select(r => new Region { Location = r.Location, ServiceUri = ServiceListener.Serve(folder, r.ServiceUri) }).ToList();
        }

        public async Task<IProjectClient> GetProjectClientAsync(Models.Project project)
        {
            if (Configuration == null)
            {
                await ReadConfigurationAsync().ConfigureAwait(false);
            }

            var region = Configuration.FirstOrDefault(r => r.Location == project.Location) ?? Configuration.First();
            return new ProjectClient(this, project.Identifier, region.ServiceUri);
        }

        public async Task<Models.Profile> GetProfileAsync(string userIdentifier)
        {
            var folder = await OpenAsync(HttpMethod.Get, "users/" + userIdentifier).ConfigureAwait(false);
            return folder.Read<Models.Profile>(Path.Combine("users", userIdentifier + ".json")) ?? new Models.Profile { Identifier = userIdentifier };
        }

        public async Task<IEnumerable<Models.License>> GetLicensesAsync()
        {
            var folder = await OpenAsync(HttpMethod.Get, "licenses").ConfigureAwait(false);
            return folder.Read<List<Models.License>>("licenses.json") ?? new List<Models.License>();
        }

        /// <summary>
        /// Gets the projects that the service holds and has not deleted.
        /// </summary>
        public async Task<IEnumerable<Models.Project>> GetProjectsAsync()
        {
            var folder = await OpenAsync(HttpMethod.Get, "projects").ConfigureAwait(false);
            var projects = Path.Combine(folder.Root, "projects");
            return !Directory.Exists(projects)
                ? Enumerable.Empty<Models.Project>()
                : Directory.GetDirectories(projects)
                    .Select(d => folder.Read<Models.Project>(RemoteFolder.ProjectPath(Path.GetFileName(d), "project.json")))
                    .Where(p => p != null && !p.IsDeleted)
                    .ToList();
        }

        /// <summary>
        /// Authorizes a request to the service as the real client does, and opens the service's folder.
        /// </summary>
        internal async Task<RemoteFolder> OpenAsync(HttpMethod method, string path)
        {
            var folder = new RemoteFolder(ServiceUri);
            using (var request = new HttpRequestMessage(method, new Uri(new Uri(folder.Root.TrimEnd('/', '\\') + "/"), path)))
            {
                await credentialsProvider.AuthorizeAsync(request).ConfigureAwait(false);
                if (request.Headers.Authorization == null)
                {
                    throw new InvalidServiceOperationException("UNAUTHORIZED", "The request carries no credentials.");
                }
            }
            return folder;
        }
    }
}
