/*
 * Talks to the pipelines REST service at Config.PipelinesAPI on behalf of the currently open
 * project. Public methods build routes of the form projects/{projectId}/pipelines/{id}/... and
 * pass them to private helpers for GET, POST, PUT, DELETE, file download and multipart upload.
 * Each helper creates a fresh HttpClient carrying the bearer token and checks non-200 replies
 * against the local project's deleted state. It throws on non-success, deserializes the body with
 * jsonSerializerUtility, and logs before rethrowing. Most routes take the project id from local
 * storage through CurrentProjectId, so a project path must be open before calling them.
 */
using Seltevel.Common;
using Seltevel.ProjectsFeature;
using Seltevel.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using FenraLor.Pipelines.API;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.OtherAPIs
{
    public class PipelinesServiceClient : TPaasAPIClient, IPipelinesServiceClient
    {
        /// <summary>
        /// Every route is appended to this after a single slash.
        /// </summary>
        private readonly string baseUrl;
        private readonly ILogger log;
        private readonly IApplicationState applicationState;

        public PipelinesServiceClient(IJsonSerializerUtility jsonSerializerUtility, ILogger logger, IApplicationState applicationState) : base(jsonSerializerUtility)
        {
            log = logger;
            baseUrl = Config.PipelinesAPI;
            this.applicationState = applicationState;
        }

        /// <summary>
        /// An ID above zero sends a PUT to the pipeline's own route. Zero or a negative ID sends a
        /// POST to the collection with the project id in both path and query, e.g.
        /// projects/P/pipelines?projectId=P. The result is the pipeline the server returns, and
        /// failures propagate to the caller.
        /// </summary>
        public async Task<Pipeline> Save(Pipeline pipeline)
        {
            Pipeline result = null;
            try
            {
                if (pipeline.ID > 0)   // update
                {
                    result = await PutItem<Pipeline, Pipeline>(string.Format("projects/{0}/pipelines/{1}", CurrentProjectId, pipeline.ID), pipeline);
                }
                else    // create
                {
                    result = await PostItem<Pipeline, Pipeline>("projects/" + CurrentProjectId + "/pipelines?projectId=" + CurrentProjectId, pipeline);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// A null projectId falls back to the open project, which throws InvalidOperationException
        /// when no project path is set.
        /// </summary>
        public async Task<IEnumerable<Pipeline>> List(string projectId = null)
        {
            projectId = projectId ?? CurrentProjectId;
            return await GetItem<IEnumerable<Pipeline>>("projects/" + projectId + "/pipelines");
        }

        /// <summary>
        /// No fallback here: a null projectId produces the route projects//pipelines/names.
        /// </summary>
        public Task<IEnumerable<string>> ListNames(string projectId)
        {
            return GetItem<IEnumerable<string>>("projects/" + projectId + "/pipelines/names");
        }

        public async Task<Pipeline> Get(long pipelineId)
        {
            return await GetItem<Pipeline>(string.Format("projects/{0}/pipelines/{1}", CurrentProjectId, pipelineId));
        }

        /// <summary>
        /// A null pipeline returns false without any request. The route uses the pipeline's own
        /// ProjectId rather than the open project, but the deleted-project check still reads the
        /// open project's storage.
        /// </summary>
        public async Task<bool> Delete(Pipeline pipeline)
        {
            if (pipeline == null)
                return false;
            return await DeleteItem(string.Format("projects/{0}/pipelines/{1}", pipeline.ProjectId, pipeline.ID));
        }

        /// <summary>
        /// This and the next four downloads differ only in the route tail; each replaces any file
        /// at downloadPath.
        /// </summary>
        public async Task DownloadDfnFile(long pipelineId, string downloadPath)
        {
            await DownloadFile(string.Format("projects/{0}/pipelines/{1}/master/dfn", CurrentProjectId, pipelineId), downloadPath);
        }

        public async Task DownloadIdxFile(long pipelineId, string downloadPath)
        {
            await DownloadFile(string.Format("projects/{0}/pipelines/{1}/master/idx", CurrentProjectId, pipelineId), downloadPath);
        }

        public async Task DownloadMappingCsvFile(long pipelineId, string downloadPath)
        {
            await DownloadFile(string.Format("projects/{0}/pipelines/{1}/master/map", CurrentProjectId, pipelineId), downloadPath);
        }

        public async Task DownloadTallyCsvFile(long pipelineId, string downloadPath)
        {
            await DownloadFile(string.Format("projects/{0}/pipelines/{1}/master/tally", CurrentProjectId, pipelineId), downloadPath);
        }

        public async Task DownloadTallyJobTemplate(long pipelineId, string downloadPath)
        {
            await DownloadFile(string.Format("projects/{0}/pipelines/{1}/options/tallyJobTemplate", CurrentProjectId, pipelineId), downloadPath);
        }

        /// <summary>
        /// Uses the POST overload and sends reportSettings as the JSON body instead of a plain GET.
        /// </summary>
        public async Task DownloadReportXmlFile(long pipelineId, string downloadPath, ReportSettings reportSettings)
        {
            await DownloadFile(string.Format("projects/{0}/pipelines/{1}/exports/reportxml", CurrentProjectId, pipelineId), downloadPath, reportSettings);
        }

        public async Task<FenraLor.Pipelines.API.Options> GetOptions(long pipelineId)
        {
            return await GetItem<FenraLor.Pipelines.API.Options>(string.Format("projects/{0}/pipelines/{1}/options", CurrentProjectId, pipelineId));
        }

        public Task<TallyingOptions> GetTallyingOptions(long pipelineId)
        {
            return GetItem<TallyingOptions>(string.Format("projects/{0}/pipelines/{1}/options/tallying", CurrentProjectId, pipelineId));
        }

        public Task<MappingOptions> GetMappingOptions(long pipelineId)
        {
            return GetItem<MappingOptions>(string.Format("projects/{0}/pipelines/{1}/options/mapping", CurrentProjectId, pipelineId));
        }
        public Task<AttributeLinkingOptions> GetAttributeLinkingOptions(long pipelineId)
        {
            return GetItem<AttributeLinkingOptions>(string.Format("projects/{0}/pipelines/{1}/options/attributeLinking", CurrentProjectId, pipelineId));
        }

        /// <summary>
        /// Uploads the file with PUT as multipart form field dfnFile and returns the pipeline the
        /// service sends back.
        /// </summary>
        public async Task<Pipeline> InitFromDfnFile(long pipelineId, string dfnFilePath)
        {
            return await UploadFile<Pipeline>(string.Format("projects/{0}/pipelines/{1}/options/dfn", CurrentProjectId, pipelineId), "dfnFile", dfnFilePath);
        }

        /// <summary>
        /// Same as InitFromDfnFile, except the form field is gsXmlFile and the route ends in
        /// options/job.
        /// </summary>
        public async Task<Pipeline> InitFromJob(long pipelineId, string gsXMLFilePath)
        {
            return await UploadFile<Pipeline>(string.Format("projects/{0}/pipelines/{1}/options/job", CurrentProjectId, pipelineId), "gsXmlFile", gsXMLFilePath);
        }

        /// <summary>
        /// Resolves to true or throws; it never yields false, because EnsureSuccessStatusCode
        /// throws first.
        /// </summary>
        public async Task<bool> SaveOptions(long pipelineId, FenraLor.Pipelines.API.Options options)
        {
            return await PutItem<FenraLor.Pipelines.API.Options>(string.Format("projects/{0}/pipelines/{1}/options", CurrentProjectId, pipelineId), options);
        }

        /// <summary>
        /// limit becomes a query string only when it has a value: 50 gives .../joints?limit=50, and
        /// null gives .../joints.
        /// </summary>
        public async Task<IEnumerable<FenraLor.Pipelines.API.Joint>> ListJoints(long pipelineId, int? limit = null)
        {
            var query = limit.HasValue ? string.Format("?limit={0}", limit.Value) : string.Empty;
            return await GetItem<IEnumerable<FenraLor.Pipelines.API.Joint>>(string.Format("projects/{0}/pipelines/{1}/joints{2}", CurrentProjectId, pipelineId, query));
        }

        /// <summary>
        /// Goes through PostItem with its 10-minute timeout; the int returned is whatever number
        /// the service's JSON body holds.
        /// </summary>
        public async Task<int> SaveJoints(long pipelineId, IList<FenraLor.Pipelines.API.Joint> joints)
        {
            string route = string.Format("projects/{0}/pipelines/{1}/joints", CurrentProjectId, pipelineId);
            return await PostItem<IList<FenraLor.Pipelines.API.Joint>, int>(route, joints);
        }

        public Task<IEnumerable<FenraLor.Pipelines.API.JointMapping>> ListJointMappings(long pipelineId)
        {
            return GetItem<IEnumerable<FenraLor.Pipelines.API.JointMapping>>(string.Format("projects/{0}/pipelines/{1}/jointMappings", CurrentProjectId, pipelineId));
        }

        /// <summary>
        /// Returns PostItem's task directly, so errors surface when the caller awaits it.
        /// </summary>
        public Task<int> SaveJointMappings(long pipelineId, IEnumerable<JointMapping> jointMappings)
        {
            var route = string.Format("projects/{0}/pipelines/{1}/jointMappings", CurrentProjectId, pipelineId);
            return PostItem<IEnumerable<JointMapping>, int>(route, jointMappings);
        }

        public Task<string[]> GetMapFileHeaders(long pipelineId)
        {
            return GetItem<string[]>(string.Format("projects/{0}/pipelines/{1}/master/map/headers", CurrentProjectId, pipelineId));
        }

        /// <summary>
        /// Opens project storage on every read and returns the stored project Identifier. Every
        /// route built from it therefore costs one storage open, and Save's POST route reads it
        /// twice. A null or empty CurrentProjectPath throws InvalidOperationException before any
        /// request is made.
        /// </summary>
        private string CurrentProjectId
        {
            get
            {
                string id;
                if (!string.IsNullOrEmpty(applicationState?.CurrentProjectPath))
                {
                    using (var storage = new Storage(applicationState.CurrentProjectPath))
                    {
                        id = storage.Project.Get().Identifier;
                    }
                }
                else
                {
                    throw new InvalidOperationException("Unable to resolve a current project Id for Pipelines service for project at path '" + applicationState?.CurrentProjectPath + "'");
                }
                return id;
            }
        }

        /// <summary>
        /// Writes the response body to downloadPath only for 200 or 304, truncating any existing
        /// file. EnsureSuccessStatusCode then throws for anything outside 2xx, and that includes
        /// 304 after its file has been written. Unlike the other helpers, it makes no
        /// deleted-project check.
        /// </summary>
        private async Task DownloadFile(string route, string downloadPath)
        {
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        var result = await client.SendAsync(request).ConfigureAwait(false);
                        if (result.StatusCode == HttpStatusCode.OK || result.StatusCode == HttpStatusCode.NotModified)
                        {
                            var localStream = new FileStream(downloadPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            // The continuation closes the file whether the copy succeeded or
                            // failed, then GetResult rethrows any copy error so the caller still
                            // sees it.
                            await result.Content.CopyToAsync(localStream).ContinueWith(copyTask => { localStream.Close(); copyTask.GetAwaiter().GetResult(); }).ConfigureAwait(false);
                        }
                        result.EnsureSuccessStatusCode();
                    }
                }
            }
            catch (Exception e)
            {                
                log.Error("Failed to download " + route + ", to '" + downloadPath + "'", e);
                throw;
            }
        }

        /// <summary>
        /// Handles the response like the GET download, except the request is a POST whose JSON body
        /// is parameters.
        /// </summary>
        private async Task DownloadFile<T>(string route, string downloadPath, T parameters)
        {
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                    {
                        var result = await client.PostAsJsonAsync(uri, parameters);
                        if (result.StatusCode == HttpStatusCode.OK || result.StatusCode == HttpStatusCode.NotModified)
                        {
                            var localStream = new FileStream(downloadPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            await result.Content.CopyToAsync(localStream).ContinueWith(copyTask => { localStream.Close(); copyTask.GetAwaiter().GetResult(); }).ConfigureAwait(false);
                        }
                        result.EnsureSuccessStatusCode();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to download " + route + ", to '" + downloadPath + "'", e);
                throw;
            }
        }

        /// <summary>
        /// A 403 Forbidden returns default(T), which is null for reference types, instead of
        /// throwing. Other non-2xx statuses raise HttpRequestException, which is logged and
        /// rethrown.
        /// </summary>
        private async Task<T> GetItem<T>(string route)
        {
            T item = default(T);
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    var responseMessage = await client.GetAsync(uri).ConfigureAwait(false);
                    // This check runs before the 403 shortcut, so a deleted project throws
                    // ProjectDeletedException even when the status is 403.
                    IsProjectDeletedStatus(responseMessage);
                    if (responseMessage.StatusCode == HttpStatusCode.Forbidden)
                        return default(T);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseString = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    item = jsonSerializerUtility.DeserializeObject<T>(responseString);
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to get " + route, e);
                throw;
            }
            return item;
        }

        /// <summary>
        /// Posts item as JSON and deserializes the reply as Result; unlike GetItem, a 403 throws
        /// here.
        /// </summary>
        private async Task<Result> PostItem<T, Result>(string route, T item)
        {
            Result result = default(Result);
            try
            {
                using (var client = GetHttpClient())
                {
                    // Raises the timeout from HttpClient's default of 100 seconds. It must be set
                    // before the first request, since HttpClient refuses Timeout changes once a
                    // request has started.
                    client.Timeout = TimeSpan.FromMinutes(10);
                    var uri = new Uri(baseUrl + "/" + route);
                    var responseMessage = await client.PostAsJsonAsync(uri, item).ConfigureAwait(false);
                    IsProjectDeletedStatus(responseMessage);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseString = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = jsonSerializerUtility.DeserializeObject<Result>(responseString);
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to save item at " + route, e);
                throw;
            }
            return result;
        }

        /// <summary>
        /// PUT counterpart of PostItem, also with a 10-minute timeout; Save uses it to update an
        /// existing pipeline.
        /// </summary>
        private async Task<Result> PutItem<T, Result>(string route, T item)
        {
            Result result = default(Result);
            try
            {
                using (var client = GetHttpClient())
                {
                    client.Timeout = TimeSpan.FromMinutes(10);
                    var uri = new Uri(baseUrl + "/" + route);
                    var responseMessage = await client.PutAsJsonAsync(uri, item).ConfigureAwait(false);
                    IsProjectDeletedStatus(responseMessage);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseString = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = jsonSerializerUtility.DeserializeObject<Result>(responseString);
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to update item at " + route, e);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Ignores the reply body, keeps the default timeout, and returns true or throws.
        /// </summary>
        private async Task<bool> PutItem<T>(string route, T item)
        {
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    var responseMessage = await client.PutAsJsonAsync(uri, item).ConfigureAwait(false);
                    IsProjectDeletedStatus(responseMessage);
                    responseMessage.EnsureSuccessStatusCode();
                    return responseMessage.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to update item at " + route, e);
                throw;
            }
        }

        /// <summary>
        /// Any non-2xx status throws after the deleted-project check; success yields true.
        /// </summary>
        private async Task<bool> DeleteItem(string route)
        {
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    var responseMessage = await client.DeleteAsync(uri).ConfigureAwait(false);
                    IsProjectDeletedStatus(responseMessage);
                    responseMessage.EnsureSuccessStatusCode();
                    return responseMessage.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to delete item at " + route, e);
                throw;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and sends it with PUT as one multipart part, with name
        /// as the field and the file's base name as the filename. The boundary is Upload----
        /// followed by the local time, so it changes only once per second. The reply is
        /// deserialized as T.
        /// </summary>
        private async Task<T> UploadFile<T>(string route, string name, string filePath)
        {
            T item = default(T);
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    using (var content = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                    {
                        var bytes = File.ReadAllBytes(filePath);
                        using (var sc = new StreamContent(new MemoryStream(bytes)))
                        {
                            content.Add(sc, name, Path.GetFileName(filePath));
                            using (var response = await client.PutAsync(uri, content).ConfigureAwait(false))
                            {
                                IsProjectDeletedStatus(response);
                                response.EnsureSuccessStatusCode();
                                var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                item = jsonSerializerUtility.DeserializeObject<T>(responseString);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to upload " + Path.GetFileName(filePath) + " to " + route, e);
                throw;
            }
            return item;
        }

        /// <summary>
        /// Performs the same upload as the generic overload but ignores the reply body, returning
        /// true or throwing.
        /// </summary>
        private async Task<bool> UploadFile(string route, string name, string filePath)
        {
            try
            {
                using (var client = GetHttpClient())
                {
                    var uri = new Uri(baseUrl + "/" + route);
                    using (var sc = new StreamContent(new MemoryStream(File.ReadAllBytes(filePath))))
                    using (var content = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                    {
                        content.Add(sc, name, Path.GetFileName(filePath));
                        using (var response = await client.PutAsync(uri, content).ConfigureAwait(false))
                        {
                            IsProjectDeletedStatus(response);
                            response.EnsureSuccessStatusCode();
                            return response.IsSuccessStatusCode;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to upload " + Path.GetFileName(filePath) + " to " + route, e);
                throw;
            }
        }

        /// <summary>
        /// The token is read from application state each time a client is built, so a refreshed
        /// token takes effect on the next request. applicationState must not be null here.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            return new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("Bearer", applicationState.TIDAuthToken)
                }
            };
        }
        /// <summary>
        /// Any status other than 200, including other 2xx codes such as 204, opens storage at the
        /// open project path and checks its state. A deleted project throws
        /// ProjectDeletedException, which replaces the HTTP error the caller would otherwise raise.
        /// Any other state returns, and the caller continues.
        /// </summary>
        private void IsProjectDeletedStatus(HttpResponseMessage response)
        {
            if (response.StatusCode != HttpStatusCode.OK)
            {
                using (var storage = new Storage(applicationState.CurrentProjectPath))
                {
                    if (storage.GetProjectState() == ProjectState.DELETED)
                    {
                        throw new ProjectDeletedException(Constants.ProjectDeleted);
                    }
                }
            }
        }
    }
}
