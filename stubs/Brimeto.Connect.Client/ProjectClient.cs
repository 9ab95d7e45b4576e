// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Client.Models;
using Newtonsoft.Json.Linq;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The client of one project: its members and groups are kept in the project's persons.json and groups.json.
    /// </summary>
    internal class ProjectClient : IProjectClient, IMembersClient, IGroupsClient
    {
        private readonly BrimetoConnectClient client;

        public ProjectClient(BrimetoConnectClient client, string projectIdentifier, Uri serviceUri)
        {
            this.client = client;
            ProjectIdentifier = projectIdentifier;
            ServiceUri = serviceUri;
        }

        public string ProjectIdentifier { get; }

        public Uri ServiceUri { get; }

        public IEnumerable<Region> Configuration => client.Configuration;

        public IMembersClient Members => this;

        public IGroupsClient Groups => this;

        private string PersonsPath => RemoteFolder.ProjectPath(ProjectIdentifier, "persons.json");

        private string GroupsPath => RemoteFolder.ProjectPath(ProjectIdentifier, "groups.json");

        public Task ReadConfigurationAsync() => client.ReadConfigurationAsync();

        public Task<IProjectClient> GetProjectClientAsync(Project project) => client.GetProjectClientAsync(project);

        public Task<Profile> GetProfileAsync(string userIdentifier) => client.GetProfileAsync(userIdentifier);

        public Task<IEnumerable<Project>> GetProjectsAsync() => client.GetProjectsAsync();

        /// <summary>
        /// Calls the service's REST interface of the project; it offers POST projects/{id}/users, which adds a member.
        /// </summary>
        public async Task<TOut> InvokeApiAsync<TIn, TOut>(string path, TIn body, HttpMethod method, Dictionary<string, string> parameters)
        {
            if (method == HttpMethod.Post && path.TrimEnd('/').EndsWith($"projects/{ProjectIdentifier}/users"))
            {
                var request = JObject.FromObject(body);
                var notify = parameters == null || !parameters.TryGetValue("notify", out var value) || bool.Parse(value);
                var person = await AddAsync((string)request["email"], (string)request["role"], CancellationToken.None, notify).ConfigureAwait(false);
                return JObject.FromObject(person).ToObject<TOut>();
            }

            throw new InvalidServiceOperationException("NOT_FOUND", $"The service has no {method} {path}.");
        }

        public async Task<IEnumerable<Person>> GetAllAsync()
        {
            var folder = await OpenProjectAsync(HttpMethod.Get, "users").ConfigureAwait(false);
            return (folder.Read<List<JObject>>(PersonsPath) ?? new List<JObject>())
                .Where(p => !IsDeleted(p))
                .Select(p => p.ToObject<Person>())
                .ToList();
        }

        /// <summary>
        /// Adds a member, within the invites limit of the project's licence (5 without a licence, none with a limit of 0).
        /// </summary>
        public async Task<Person> AddAsync(string email, string role, CancellationToken cancellationToken, bool notify)
        {
            var folder = await OpenProjectAsync(HttpMethod.Post, "users").ConfigureAwait(false);
            var licenseIdentifier = (string)folder.Read<JObject>(RemoteFolder.ProjectPath(ProjectIdentifier, "project.json"))["LicenseIdentifier"];
            var license = (folder.Read<List<License>>("licenses.json") ?? new List<License>()).FirstOrDefault(l => l.Identifier == licenseIdentifier);
            var limit = license == null ? 5 : license.InvitesLimit ?? 0;
            return folder.Update<List<JObject>, Person>(PersonsPath, persons =>
            {
                var active = persons.Where(p => !IsDeleted(p)).ToList();
                if (active.Any(p => string.Equals((string)p["Email"], email, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidServiceOperationException("USER_ACTIVE_IN_PROJECT", $"{email} is a member of the project already.");
                }

                if (limit > 0 && active.Count >= limit)
                {
                    throw new InvalidServiceOperationException("UNAUTHORIZED_LICENSE", $"The project's licence allows {limit} members.");
                }

                var person = new Person { Identifier = RemoteFolder.NewIdentifier(), Email = email, Role = role };
                var record = JObject.FromObject(person);
                record["Status"] = "PENDING";
                persons.Add(record);
                return person;
            });
        }

        public async Task RemoveAsync(string personIdentifier)
        {
            var folder = await OpenProjectAsync(HttpMethod.Delete, "users/" + personIdentifier).ConfigureAwait(false);
            folder.Update<List<JObject>, bool>(PersonsPath, persons => ChangePerson(persons, personIdentifier, p => p["Deleted"] = DateTimeOffset.UtcNow));
        }

        public async Task SetRoleAsync(string personIdentifier, string role)
        {
            var folder = await OpenProjectAsync(HttpMethod.Put, "users/" + personIdentifier).ConfigureAwait(false);
            folder.Update<List<JObject>, bool>(PersonsPath, persons => ChangePerson(persons, personIdentifier, p => p["Role"] = role));
        }

        async Task<IQueryResult<Group>> IGroupsClient.GetAllAsync()
        {
            var folder = await OpenProjectAsync(HttpMethod.Get, "groups").ConfigureAwait(false);
            return new QueryResult<Group>((folder.Read<List<JObject>>(GroupsPath) ?? new List<JObject>())
                .Where(g => !IsDeleted(g))
                .Select(g => g.ToObject<Group>()));
        }

        public Task AddUsersAsync(string groupIdentifier, Person person)
        {
            return AddUsersAsync(groupIdentifier, new List<Person> { person });
        }

        public async Task AddUsersAsync(string groupIdentifier, List<Person> persons)
        {
            var folder = await OpenProjectAsync(HttpMethod.Post, $"groups/{groupIdentifier}/users").ConfigureAwait(false);
            folder.Update<List<JObject>, bool>(GroupsPath, groups =>
            {
                var group = groups.FirstOrDefault(g => (string)g["Identifier"] == groupIdentifier)
                    ?? throw new InvalidServiceOperationException("NOT_FOUND", $"The project has no group {groupIdentifier}.");
                var members = group["MemberIdentifiers"] as JArray ?? new JArray();
                foreach (var person in persons.Where(p => !members.Any(m => (string)m == p.Identifier)))
                {
                    members.Add(person.Identifier);
                }
                group["MemberIdentifiers"] = members;
                return true;
            });
        }

        private static bool IsDeleted(JObject record)
        {
            return record["Deleted"] != null && record["Deleted"].Type != JTokenType.Null;
        }

        private static bool ChangePerson(List<JObject> persons, string personIdentifier, Action<JObject> change)
        {
            var person = persons.FirstOrDefault(p => (string)p["Identifier"] == personIdentifier)
                ?? throw new InvalidServiceOperationException("NOT_FOUND", $"The project has no member {personIdentifier}.");
            change(person);
            return true;
        }

        private async Task<RemoteFolder> OpenProjectAsync(HttpMethod method, string path)
        {
            var folder = await client.OpenAsync(method, $"projects/{ProjectIdentifier}/{path}").ConfigureAwait(false);
            var project = folder.Read<Project>(RemoteFolder.ProjectPath(ProjectIdentifier, "project.json"));
            if (project == null || project.IsDeleted)
            {
                throw new InvalidServiceOperationException("PROJECT_DELETED", $"The service holds no project {ProjectIdentifier}.");
            }
            return folder;
        }

        private sealed class QueryResult<T> : List<T>, IQueryResult<T>
        {
            public QueryResult(IEnumerable<T> items)
                : base(items)
            {
            }
        }
    }
}
