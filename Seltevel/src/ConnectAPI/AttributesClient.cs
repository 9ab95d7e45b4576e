using Seltevel.Attachments;
using Seltevel.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Client;
using Brimeto.Connect.Client.Models;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ConnectAPI
{
    public class AttributesClient : IAttributesClient
    {
        /// <summary>
        /// Static cache keyed by project identifier, then by object type, and shared by every
        /// instance; an entry that is present but empty means "not loaded yet", so GetAttributes
        /// fetches again whenever it finds one.
        /// </summary>
        private static Dictionary<string, Dictionary<AttributeType, IEnumerable<ConnectAttribute>>> attributesCache = new Dictionary<string, Dictionary<AttributeType, IEnumerable<ConnectAttribute>>>();
        /// <summary>
        /// Counts from one, so only one GetAttributes call at a time reads or fills the cache.
        /// </summary>
        private static SemaphoreSlim mutex = new SemaphoreSlim(1);

        private readonly IApplicationState applicationState;
        private readonly ILogger log;
        private readonly IBrimetoConnectClient connectClient;

        public AttributesClient(IApplicationState applicationState, ILogger logger, IBrimetoConnectClient connectClient)
        {
            this.applicationState = applicationState;
            log = logger;
            this.connectClient = connectClient;
        }

        /// <summary>
        /// Posts a new STRING-typed attribute named name to the "attributes" endpoint under the
        /// project's service URI, with the enum name of type as objectType, and returns the
        /// server's copy; a non-success status is logged and yields null.
        /// </summary>
        public async Task<ConnectAttribute> CreateAttributeAsync(AttributeType type, string name)
        {
            if (string.IsNullOrEmpty(applicationState.TIDAuthToken))
            {
                return null;
            }

            if (string.IsNullOrEmpty(applicationState.CurrentProjectPath))
            {
                return null;
            }

            ConnectAttribute created = null;
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                    // The projectId field is read from local storage through ProjectId, which
                    // opens the store on each access.
                    var jsonBody = new JObject(
                        new JProperty("name", name),
                        new JProperty("objectType", type.ToString()),
                        new JProperty("dataType", "STRING"),
                        new JProperty("projectId", ProjectId));

                    // The relative path is appended directly to the string form of the service
                    // URI, so that base decides how the request path is joined.
                    var projectPodUri = await GetProjectPodUri().ConfigureAwait(false);
                    using (var sc = new StringContent(jsonBody.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var response = await client.PostAsync(new Uri($"{projectPodUri}attributes"), sc).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            created = JsonConvert.DeserializeObject<ConnectAttribute>(content);
                        }
                        else
                        {
                            log.Error($"Attribute not created for {name} {response.StatusCode}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error($"Unable to create attribute {name}", ex);
            }

            return created;
        }

        /// <summary>
        /// Without withValues this returns the cached PROJECT definitions as a list; with it, each
        /// definition costs one extra GET for its value, and the result keeps the order of the
        /// definitions list.
        /// </summary>
        public async Task<IEnumerable<ConnectAttribute>> GetProjectAttributesAsync(bool withValues = false)
        {
            var result = new List<ConnectAttribute>();
            if (string.IsNullOrEmpty(applicationState.TIDAuthToken))
            {
                return result;
            }

            if (string.IsNullOrEmpty(applicationState.CurrentProjectPath))
            {
                return result;
            }

            try
            {
                if (withValues)
                {
                    // Each definition is replaced by its per-project value when that GET succeeds,
                    // and kept as it is otherwise.
                    var attributes = await GetAttributes(ProjectId, AttributeType.PROJECT);
                    foreach (var item in attributes)
                    {
                        // Get attribute value separately to the attributes list provider and add to the result.
                        ConnectAttribute attributeWithValue = null;
                        using (var client = new HttpClient())
                        {
                            client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                            client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                            // The service URI is resolved again for every attribute, so n
                            // attributes make n connect-client lookups as well as n value
                            // requests.
                            var projectPodUri = await GetProjectPodUri().ConfigureAwait(false);
                            var requestUri = new Uri($"{projectPodUri}projects/{ProjectId}/attributes/{item.Id}");
                            var response = await client.GetAsync(requestUri).ConfigureAwait(false);
                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                attributeWithValue = JsonConvert.DeserializeObject<ConnectAttribute>(content);
                            }
                            else if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                            {
                                // A 404 is not logged: the definition still goes into the result,
                                // just without a value.
                                log.Warn($"Unable to get attribute values from '{requestUri}' - statusCode = {response.StatusCode}");
                            }

                            // Called after every request, so each definition adds exactly one
                            // entry whether or not its value was fetched.
                            AddAttributeWithValue(attributeWithValue, item, result);
                        }
                    }
                }
                else
                {
                    // Copies into a new list, so callers never hold the cached sequence itself.
                    var projectAttributes = await GetAttributes(ProjectId, AttributeType.PROJECT).ConfigureAwait(false);
                    result = projectAttributes.ToList();
                }
            }
            catch (Exception ex)
            {
                log.Error($"Failed to get project attributes", ex);
            }

            return result;
        }

        /// <summary>
        /// Prefers the fetched value object and falls back to the bare definition.
        /// </summary>
        private void AddAttributeWithValue(ConnectAttribute attributeWithValue, ConnectAttribute item, List<ConnectAttribute> result)
        {
            if (attributeWithValue != null)
                result.Add(attributeWithValue);
            else
                result.Add(item);
        }

        /// <summary>
        /// Finds the first PROJECT definition whose Name equals attributeName exactly (ordinal,
        /// case-sensitive) and returns its per-project value, or the bare definition if that GET
        /// fails, or null if no name matches.
        /// </summary>
        public async Task<ConnectAttribute> GetProjectAttributeAsync(string attributeName)
        {
            ConnectAttribute got = null;
            if (string.IsNullOrEmpty(applicationState.TIDAuthToken))
            {
                return got;
            }

            if (string.IsNullOrEmpty(applicationState.CurrentProjectPath))
            {
                return got;
            }

            var projectattributes = await GetAttributes(ProjectId, AttributeType.PROJECT).ConfigureAwait(false);
            try
            {
                // The null check covers GetAttributes returning nothing; with duplicate names,
                // only the first in cache order is used.
                var match = projectattributes?.Where(aa => aa.Name == attributeName).FirstOrDefault();

                ConnectAttribute attributeWithValue = null;
                if (match != null)
                {
                    // Get attribute value separately to the attributes list provider
                    using (var client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                        client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                        var projectPodUri = await GetProjectPodUri().ConfigureAwait(false);
                        var response = await client.GetAsync(new Uri($"{projectPodUri}projects/{ProjectId}/attributes/{match.Id}")).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            attributeWithValue = JsonConvert.DeserializeObject<ConnectAttribute>(content);
                        }
                    }
                }

                // A failed value request is not logged here; the caller only sees a definition
                // that has no value.
                got = attributeWithValue ?? match;
            }
            catch (Exception ex)
            {
                log.Error($"Unable to get project attribute {attributeName}", ex);
            }

            return got;
        }

        /// <summary>
        /// Filters a comma-separated list of file identifiers down to those that resolve to a local
        /// file whose status is not Deleted, and joins them back with commas; for example "a,,b"
        /// with b deleted gives "a", and a null input gives "".
        /// </summary>
        public string GetValidFileTags(string newValue, string todoid = null)
        {
            // RemoveEmptyEntries drops the blank element between consecutive commas, so no empty
            // identifier is looked up.
            var ids = newValue?.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            var valids = new List<string>();
            using (Storage connected = new Storage(this.applicationState.CurrentProjectPath))
            {
                IEnumerable<AttachmentDescriptor> files = new List<AttachmentDescriptor>();
                if (todoid != null)
                {
                    files = connected.Todos.Get(todoid).GetAttachedFiles(connected);
                }

                foreach (var identifier in ids ?? Enumerable.Empty<string>())
                {
                    Brimeto.Connect.Data.Models.LocalFile localFile = null;
                    localFile = connected.Files.Get(identifier);
                    if (todoid != null && localFile == null)
                    {
                        // Identifiers are compared with string Equals, which is ordinal and
                        // case-sensitive.
                        var attachmentDescriptor = files.ToList().FirstOrDefault(file => file.LocalFile.Identifier.Equals(identifier));
                        if (attachmentDescriptor != null)
                            localFile = attachmentDescriptor.LocalFile;
                    }
                    // A file found in either place still counts as invalid if its status is
                    // Deleted.
                    if (localFile != null && localFile.GetStatus() != LocalFileStatus.Deleted)
                    {
                        valids.Add(identifier);
                    }
                }
            }

            return string.Join(",", valids);
        }

        /// <summary>
        /// Sends a JSON merge-style body {"value": value} by PATCH to the project's attribute and
        /// returns the updated attribute the server sends back.
        /// </summary>
        public async Task<ConnectAttribute> SetProjectAttributeValueAsync(string attributeId, string value)
        {
            if (string.IsNullOrEmpty(applicationState.TIDAuthToken))
            {
                return null;
            }

            if (string.IsNullOrEmpty(applicationState.CurrentProjectPath))
            {
                return null;
            }

            ConnectAttribute withValue = null;
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                    var patchBody = new JObject(
                        new JProperty("value", value));

                    var projectPodUri = await GetProjectPodUri().ConfigureAwait(false);
                    using (var sc = new StringContent(patchBody.ToString(), Encoding.UTF8, "application/json"))
                    {
                        // HttpMethod has no built-in PATCH property in all frameworks, so the
                        // method is built from its name.
                        using (var patchRequest = new HttpRequestMessage(new HttpMethod("PATCH"), $"{projectPodUri}projects/{ProjectId}/attributes/{attributeId}")
                        {
                            Content = sc
                        })
                        {
                            var response = await client.SendAsync(patchRequest).ConfigureAwait(false);
                            // A non-success status is not logged and leaves the result null.
                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                withValue = JsonConvert.DeserializeObject<ConnectAttribute>(content);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error($"Unable to set project attribute {attributeId} to value {value}", ex);
            }

            return withValue;
        }
public async Task<IEnumerable<ConnectAttribute>> GetToDoAttributesAsync()
{
    IEnumerable<ConnectAttribute> result = Array.Empty<ConnectAttribute>();
    
    if (string.IsNullOrEmpty(applicationState.TIDAuthToken)) return result; // Early exit
    if (string.IsNullOrEmpty(applicationState.CurrentProjectPath)) return result; // Early exit
    
    try
    {
        result = await GetAttributes(ProjectId, AttributeType.TODO).ConfigureAwait(false);
    }
    catch (Exception ex)
    {
        log.Error("Failed to get todo attributes", ex);
    }

    return result;
}

public async Task<ConnectAttribute> GetToDoAttributeAsync(string todoId, string attributeName)
{
    ConnectAttribute got = null;

    if (string.IsNullOrEmpty(applicationState.TIDAuthToken)) return got;
    if (string.IsNullOrEmpty(applicationState.CurrentProjectPath)) return got;

    try
    {
        var attributes = await GetAttributes(ProjectId, AttributeType.TODO).ConfigureAwait(false);
        var match = attributes?.Where(aa => aa.Name == attributeName).FirstOrDefault();

        ConnectAttribute attributeWithValue = null;
        if (match != null)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                // The configured awaitable is awaited inside the URI string, so the pod lookup
                // finishes before the request URI is built.
                var podUriTask = GetProjectPodUri().ConfigureAwait(false);
                var requestUri = new Uri($"{await podUriTask}todos/{todoId}/attributes/{match.Id}");
                
                // The response is disposed here, unlike in the project-level methods.
                using (var response = await client.GetAsync(requestUri).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        attributeWithValue = JsonConvert.DeserializeObject<ConnectAttribute>(content);
                    }
                }
            }
        }

        // If the value request throws, the catch below leaves got null, not the bare definition.
        got = attributeWithValue ?? match;
    }
    catch (Exception ex)
    {
        log.Error($"Unable to get ToDo attribute {attributeName}", ex);
    }

    return got;
}

        public async System.Threading.Tasks.Task<ConnectAttribute> SetToDoAttributeValueAsync(string todoId, string attributeId, string value)
        {
            if (string.IsNullOrEmpty(applicationState.TIDAuthToken))
            {
                return null;
            }

            if (string.IsNullOrEmpty(applicationState.CurrentProjectPath))
            {
                return null;
            }

            ConnectAttribute withValue = null;
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                    var patchBody = new JObject(
                        new JProperty("value", value));

                    var projectPodUri = await GetProjectPodUri().ConfigureAwait(false);
                    using (var sc = new StringContent(patchBody.ToString(), Encoding.UTF8, "application/json"))
                    {
                        using (var patchRequest = new HttpRequestMessage(new HttpMethod("PATCH"), $"{projectPodUri}todos/{todoId}/attributes/{attributeId}")
                        {
                            Content = sc
                        })
                        {
                            var response = await client.SendAsync(patchRequest).ConfigureAwait(false);
                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                withValue = JsonConvert.DeserializeObject<ConnectAttribute>(content);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error($"Unable to set ToDo attribute {attributeId} to value {value}", ex);
            }

            return withValue;
        }

        /// <summary>
        /// Opens the local project store on every read and returns the stored project's identifier;
        /// callers that read it several times pay for that many opens.
        /// </summary>
        private string ProjectId
        {
            get
            {
                using (Storage connected = new Storage(this.applicationState.CurrentProjectPath))
                {
                    Brimeto.Connect.Data.Models.Project project = connected.Project.Get();
                    return project.Identifier;
                }
            }
        }

        /// <summary>
        /// Copies the identifier and location of the stored project into the client-side project
        /// model, asks the connect client for a client scoped to that project, and returns its
        /// service URI as the base for every attribute request.
        /// </summary>
        private async Task<Uri> GetProjectPodUri()
        {
            using (Storage connected = new Storage(this.applicationState.CurrentProjectPath))
            {
                Brimeto.Connect.Data.Models.Project project = connected.Project.Get();
                Brimeto.Connect.Client.Models.Project other = new Brimeto.Connect.Client.Models.Project { Identifier = project.Identifier, Location = project.Location };
                Brimeto.Connect.Client.IBrimetoConnectClient projectClient = await connectClient.GetProjectClientAsync(other).ConfigureAwait(false);
                return projectClient.ServiceUri;
            }
        }

        /// <summary>
        /// Makes sure the nested cache entries exist for the project and type, adding empty ones
        /// where needed, so the indexers in GetAttributes cannot miss; it is only called while the
        /// semaphore is held.
        /// </summary>
        private void AddToDoAttributeSync(string projectId, AttributeType objectType)
        {
            if (!attributesCache.ContainsKey(projectId))
            {
                attributesCache.Add(projectId, new Dictionary<AttributeType, IEnumerable<ConnectAttribute>>());
            }

            if (!attributesCache[projectId].ContainsKey(objectType))
            {
                attributesCache[projectId].Add(objectType, new List<ConnectAttribute>());
            }
        }

        /// <summary>
        /// Returns the cached definitions for the project and type, loading them first if the
        /// cached sequence is empty; the same cached sequence is handed to every caller.
        /// </summary>
        private async Task<IEnumerable<ConnectAttribute>> GetAttributes(string projectId, AttributeType objectType)
        {
            await mutex.WaitAsync().ConfigureAwait(false);

            AddToDoAttributeSync(projectId, objectType);
            // A load that ended empty (no attributes, or every attempt failed) leaves the entry
            // empty, so the next call tries again.
            if (!attributesCache[projectId][objectType].Any())
            {
                try
                {
                    int retryCount = 0;
                    // The post-increment compares 0, 1 and 2 before incrementing, so the loop
                    // makes at most three attempts; a 409 waits before retrying, while other
                    // failures retry at once.
                    while (retryCount++ < 3)
                    {
                        using (var client = new HttpClient())
                        {
                            client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                            client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                            var projectPodUri = await GetProjectPodUri();
                            var requestUri = new Uri($"{projectPodUri}attributes?projectId={projectId}&objectType={objectType}");
                            var response = await client.GetAsync(requestUri);
                            // A 409 response body is logged as an error before the retry warning.
                            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                            {
                                string content = await response.Content.ReadAsStringAsync();
                                log.Error(content);

                                log.Warn($"GetAttributes({objectType}) request failed with 409-Conflict response. Retrying...");
                                response.Dispose();

                                // Fixed 350 ms pause between 409 retries; three conflicts in a row
                                // cost about a second before the empty cache is returned.
                                await Task.Delay(TimeSpan.FromMilliseconds(350));

                                continue;
                            }

                            if (response.IsSuccessStatusCode)
                            {
                                var content = await response.Content.ReadAsStringAsync();
                                var attributes = Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<ConnectAttribute>>(content);
                                if (attributes != null)
                                {
                                    if (attributes.Any())
                                    {
                                        // The entry is empty whenever this runs, so the Concat
                                        // leaves it holding just the fetched attributes.
                                        attributesCache[projectId][objectType] = attributesCache[projectId][objectType].Concat(attributes);
                                    }
                                }

                                // Any success ends the loop, including an empty or null body.
                                break;
                            }
                            else
                            {
                                // The loop runs again after this warning, so other error statuses
                                // use up retries too.
                                log.Warn($"Failed to get attributes from '{requestUri}' - statusCode={response.StatusCode}");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error($"Unable to get attributes on project {projectId} of type {objectType}", ex);
                }
            }

            // Released before reading the cache to return it, so the entry can be cleared or
            // replaced straight afterwards by other code.
            mutex.Release();
            return attributesCache[projectId][objectType];
        }

        public void ClearToDoAttributeSync()
        {
            if (attributesCache.ContainsKey(ProjectId))
            {
                if (attributesCache[ProjectId].ContainsKey(AttributeType.TODO))
                {
                    attributesCache[ProjectId].Remove(AttributeType.TODO);
                }
            }
        }

        /// <summary>
        /// Same as ClearToDoAttributeSync, but for PROJECT definitions.
        /// </summary>
        public void ClearProjectAttributeSync()
        {
            if (attributesCache.ContainsKey(ProjectId))
            {
                if (attributesCache[ProjectId].ContainsKey(AttributeType.PROJECT))
                {
                    attributesCache[ProjectId].Remove(AttributeType.PROJECT);
                }
            }
        }

        /// <summary>
        /// Fetches the project resource from the service and returns the string at crs.csib64 in
        /// its JSON, or an empty string when the request fails, the field is missing or an
        /// exception is caught; it does not check the token or project path first.
        /// </summary>
        public async Task<string> GetCsib64FromProject()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {applicationState.TIDAuthToken}");

                    Uri projectPodUri = null;
                    string projectId;
                    // Same resolution as GetProjectPodUri, inlined so that the service URI and
                    // project identifier come from one open of the store.
                    using (Storage connected = new Storage(this.applicationState.CurrentProjectPath))
                    {
                        Brimeto.Connect.Data.Models.Project project = connected.Project.Get();
                        Brimeto.Connect.Client.Models.Project other = new Brimeto.Connect.Client.Models.Project { Identifier = project.Identifier, Location = project.Location };
                        Brimeto.Connect.Client.IBrimetoConnectClient projectClient = await connectClient.GetProjectClientAsync(other).ConfigureAwait(false);
                        projectPodUri = projectClient.ServiceUri;
                        projectId = connected.Project.Get().Identifier;
                    }

                    var response = await client.GetAsync(new Uri($"{projectPodUri}projects/{projectId}")).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        dynamic jsonobj = Newtonsoft.Json.JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        // The null-conditional operators on the dynamic object turn a missing crs
                        // or csib64 into null, and the final ?? turns that into "".
                        return jsonobj.crs?.csib64?.ToString() ?? string.Empty;
                    }
                    else
                    {
                        log.Warn("Get csib64 - failure: " + response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Exception on getting coordinates from the specific project: " + ex);
            }

            return string.Empty;
        }
    }
}
