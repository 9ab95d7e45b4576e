/*
 * Talks to a remote job service over HTTP. It builds identifier strings, syncs, lists, reads,
 * updates and deletes jobs and their attachments, uploads files through upload URLs the server
 * issues, and downloads a job package to disk. Each HTTP method creates its own HttpClient, asks
 * for JSON, and sends a bearer token read from applicationState at call time along with two
 * headers naming this assembly and its version. The public HTTP methods catch every exception, log
 * it, and return null, false or nothing, so callers see failure as an empty result.
 * DownloadJobPackage drives the download path: it lists attachments and linked project files,
 * downloads only missing or newer files, and then moves certain file types into place.
 */
using Seltevel.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Reflection;
using Seltevel.Common.JobService;
using Fusion;
using Brimeto.Connect.Client;
using Seltevel.Common.JobService.Response;
using System.Text;

namespace Seltevel.JobService
{

    /// <summary>
    /// Holds no per-call state. The only fields are the injected application state and logger plus
    /// two strings read once from the executing assembly, so one instance can serve many calls.
    /// </summary>
    class JobServiceClient : Common.JobService.IJobServiceClient
    {
        /// <summary>
        /// Read on every request for TIDAuthToken, so a refreshed token is used from the next call
        /// onward without rebuilding this client.
        /// </summary>
        private readonly IApplicationState applicationState = null;
        private readonly ILogger log = null;

        /// <summary>
        /// Joins a fixed prefix, the location and the project id with colons. For example, ("p1",
        /// "us") gives "trn:connect:projects:us:p1". Several methods pass this result where their
        /// parameter is named projectTrnId.
        /// </summary>
        public string GetProjectTrnId(string projectId, string location)
        {
            return "trn:connect:projects:" + location + ":" + projectId;
        }
        public string GetJobTrnId(string connectTodoId)
        {
            return "trn:jobs:connect-todo-survey-job:" + connectTodoId;
        }
        public string GetTodoFromJobTrnId(string jobTrnId)
        {
            return jobTrnId.Split(':').Last();
        }
        /// <summary>
        /// Field initializers run before the constructor body. Both values come from the executing
        /// assembly's name and are sent with most API requests as client name and version headers.
        /// </summary>
        private readonly string clientName = Assembly.GetExecutingAssembly().GetName().Name;
        private readonly string clientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public JobServiceClient(IApplicationState applicationState, ILogger logger)
        {
            this.applicationState = applicationState;
            log = logger;
        }

        /// <summary>
        /// Sends a POST with no body to the project's jobs/_sync endpoint. It logs the status on
        /// success and the response body on failure, and returns nothing either way, so callers
        /// cannot tell whether the sync happened.
        /// </summary>
        public async System.Threading.Tasks.Task SyncAllJobs(string projectId)
        {
            try
            {
                // Each call gets a fresh client, so default headers set below apply only to this
                // one request.
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    // The token is concatenated as is. If TIDAuthToken is null or empty, the
                    // header is just "Bearer " and the server decides the outcome.
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    // projectId goes into the path without escaping, so it must already be
                    // URL-safe.
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectId + "/jobs/_sync");
                    using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        // Sent directly rather than through SendWithRetryAsync, so a 504 here is
                        // logged like any other failure.
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // The body is read before the status check so the server's error text can
                        // go into the log.
                        if (response.IsSuccessStatusCode)
                        {
                            log.Info(string.Format("SyncAllJobs: {0}", response.StatusCode));
                        }
                        else
                        {
                            log.Error("SyncAllJobs: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to sync all jobs", ex);
            }
        }

        /// <summary>
        /// Same flow as SyncAllJobs, but the job id is appended after _sync so only that one job is
        /// targeted.
        /// </summary>
        public async System.Threading.Tasks.Task SyncSingleJob(string jobId, string projectId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    // For example, projectId "p1" and jobId "j9" give
                    // ".../projects/p1/jobs/_sync/j9".
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectId + "/jobs/_sync/" + jobId);
                    using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            log.Info(string.Format("SyncSingleJob: {0}", response.StatusCode));
                        }
                        else
                        {
                            log.Error("SyncSingleJob: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to sync single job", ex);
            }
        }

        /// <summary>
        /// Fetches the project's jobs in one GET with pageSize 10000 and no paging loop. It returns
        /// the deserialized items list, or null on any failure.
        /// </summary>
        public async Task<List<JobItemResponse>> GetJobsList(string projectId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    // Only the first page is requested, so the result holds at most as many jobs
                    // as the server returns for pageSize=10000.
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectId + "/jobs?pageSize=10000");
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        // Goes through SendWithRetryAsync, so a 504 is retried up to three
                        // attempts before the final response is examined.
                        var response = await SendWithRetryAsync(client, request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            // GetJobsListResponse wraps the list. Only its items member is handed
                            // back, and that may itself be null if the body lacks it.
                            var jobs = JsonConvert.DeserializeObject<GetJobsListResponse>(data);
                            return jobs.items;
                        }
                        else
                        {
                            log.Error("ListJobDetails: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to list job details", ex);
            }
            // Reached after a non-success status or a caught exception. Both cases give the caller
            // the same null.
            return null;
        }
        /// <summary>
        /// Reads one job with includeDownloadUrl=true and returns it deserialized, or null after
        /// logging on a non-success status or exception.
        /// </summary>
        public async Task<JobItemResponse> GetJobDetails(string jobTrnId, string projectId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    // jobTrnId contains colons and is placed in the path without escaping. The
                    // server receives it as one path segment.
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectId + "/jobs/" + jobTrnId + "?includeDownloadUrl=true");
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        var response = await SendWithRetryAsync(client, request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonConvert.DeserializeObject<JobItemResponse>(data);
                        }
                        else
                        {
                            log.Error("GetJobDetails: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to get job details", ex);
            }
            return null;
        }

        /// <summary>
        /// Sends a copy of request up to maxRetries times and repeats only when the status is 504
        /// Gateway Timeout. Any other status, success or not, is returned at once. With the default
        /// of 3 and three 504 replies, it waits one second after each attempt and returns the third
        /// 504 response. The caller's request object is only used as a template and is never sent
        /// itself.
        /// </summary>
        private async Task<HttpResponseMessage> SendWithRetryAsync(HttpClient client, HttpRequestMessage request, int maxRetries = 3)
        {
            HttpResponseMessage response = null;

            // If maxRetries is 0 or less, the loop never runs and null is returned. Callers then
            // throw on response.Content, and their catch turns that into a logged error.
            for (int attempt = 0; attempt < maxRetries; attempt++)
            {
                // A fresh HttpRequestMessage is built per attempt because HttpClient refuses to
                // send the same message instance twice.
                using (HttpRequestMessage newRequest = new HttpRequestMessage(request.Method, request.RequestUri))
                {
                    // Copies the per-request headers, such as client name and version.
                    // TryAddWithoutValidation skips re-parsing header values that were already
                    // accepted once.
                    foreach (var header in request.Headers)
                    {
                        newRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }

                    // None of this class's callers attach content to retried requests; they are
                    // all bodyless GETs. When content is present, it is re-read as a stream and
                    // its content headers are copied.
                    if (request.Content != null)
                    {
                        newRequest.Content = new StreamContent(await request.Content.ReadAsStreamAsync().ConfigureAwait(false));
                        foreach (var contentHeader in request.Content.Headers)
                        {
                            newRequest.Content.Headers.TryAddWithoutValidation(contentHeader.Key, contentHeader.Value);
                        }
                    }

                    response = await client.SendAsync(newRequest).ConfigureAwait(false);

                    // Only 504 triggers another attempt. Connection errors throw out of SendAsync
                    // and are not retried here.
                    if (response.StatusCode != HttpStatusCode.GatewayTimeout)
                    {
                        return response;
                    }
                    // A fixed one-second pause with no backoff. With three attempts, the worst
                    // case adds three seconds.
                    await Task.Delay(1000);
                }
            }

            // Reached only after every attempt returned 504, so this is the last 504 response.
            return response;
        }


        /// <summary>
        /// Lists a job's attachments. includeDownloadUrl is formatted by bool.ToString, so the
        /// query reads includeDownloadUrl=True or includeDownloadUrl=False. Returns the list, or
        /// null on any failure.
        /// </summary>
        public async Task<List<JobAttachmentResponse>> GetJobAttachmentsList(string jobTrnId, string projectId, bool includeDownloadUrl = true)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    // Uses interpolation where the other methods use concatenation; the resulting
                    // path shape is the same.
                    Uri uri = new Uri($"{Config.JobServiceAPI}/projects/{projectId}/jobs/{jobTrnId}/attachments?includeDownloadUrl={includeDownloadUrl}");
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        var response = await SendWithRetryAsync(client, request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonConvert.DeserializeObject<List<JobAttachmentResponse>>(data);
                        }
                        else
                        {
                            log.Error("GetJobAttachments: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to get job attachments", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns a Task but does its work synchronously. It waits on .Result for the send and the
        /// body read, then wraps the outcome in an already-completed task. Returns the attachment
        /// with its download URL, or a completed null task on failure.
        /// </summary>
        public Task<JobAttachmentResponse> GetJobAttachmentDetails(string jobTrnId, string projectTrnId, string attachmentId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    var uri = new Uri(Config.JobServiceAPI + "/projects/" + projectTrnId + "/jobs/" + jobTrnId + "/attachments/" + attachmentId + "?includeDownloadUrl=true");
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        // Exceptions from .Result arrive wrapped in an AggregateException, which
                        // the catch below still handles because it catches Exception.
                        var response = client.SendAsync(request).Result;
                        var data = response.Content.ReadAsStringAsync().Result;
                        if (response.IsSuccessStatusCode)
                        {
                            // The returned task is already complete, so awaiting it does not
                            // yield.
                            return Task.FromResult(JsonConvert.DeserializeObject<JobAttachmentResponse>(data));
                        }
                        else
                        {
                            log.Error("GetJobAttachment: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to get job attachment", ex);
            }
            return Task.FromResult<JobAttachmentResponse>(null);
        }

        /// <summary>
        /// Posts a JSON array of file ids to the project's files/details endpoint and returns their
        /// details with download URLs. Like GetJobAttachmentDetails, it waits synchronously and
        /// returns a completed task, with null on failure.
        /// </summary>
        public Task<List<JobAttachmentResponse>> GetProjectFilesList(string[] fileIds, string projectId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    var uri = new Uri(Config.JobServiceAPI + "/projects/" + projectId + "/files/details?includeDownloadUrl=true");
                    using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                    {
                        // fileIds serializes as a plain JSON string array, for example ["a","b"].
                        // A null array serializes as null.
                        var postContent = new StringContent(JsonConvert.SerializeObject(fileIds), System.Text.Encoding.UTF8, "application/json");
                        request.Content = postContent;
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        var response = client.SendAsync(request).Result;
                        var data = response.Content.ReadAsStringAsync().Result;
                        if (response.IsSuccessStatusCode)
                        {
                            return Task.FromResult(JsonConvert.DeserializeObject<List<JobAttachmentResponse>>(data));
                        }
                        else
                        {
                            log.Error("GetProjectFilesList: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to get project files list", ex);
            }
            return Task.FromResult<List<JobAttachmentResponse>>(null);
        }

        /// <summary>
        /// Streams the body at downloadUrl into filePath and returns true only after the copy
        /// finishes. It returns false when either argument is null or empty, on a non-success
        /// status, or on any exception.
        /// </summary>
        public async Task<bool> DownloadFileAsync(string filePath, string downloadUrl)
        {
            bool Result = false;
            // Checked before any network or disk work, so an attachment without a download URL
            // simply gives false.
            if (string.IsNullOrEmpty(downloadUrl) || string.IsNullOrEmpty(filePath))
            {
                return Result;
            }
            try
            {
                // This client sends no Authorization or client headers. The ten-minute timeout
                // replaces HttpClient's default so large files can finish.
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(10) })
                {
                    var response = await httpClient.GetAsync(downloadUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        // FileMode.Create truncates an existing file. The file is opened only
                        // after a success status, so a failed request leaves an existing local
                        // copy untouched.
                        using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            await response.Content.CopyToAsync(fs);
                        }
                        return true;
                    }
                    else
                    {
                        log.Error($"Failed to download file from {new Uri(downloadUrl).GetLeftPart(UriPartial.Path)}, {response.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to download file", ex);
            }
            return Result;
        }

        /// <summary>
        /// Marks a job deleted by PATCHing lifeState, conditioned on eTag. Returns true on a
        /// success status; otherwise it throws internally, logs, and returns false.
        /// </summary>
        public async Task<bool> DeleteJob(string jobTrnId, string projectTrnId, string eTag)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    // Serializes to [{"op":"replace","path":"lifeState","value":"SOFTDELETED"}]
                    // and is sent with the JSON Patch media type.
                    var patchData = new[]
                    {
                        new
                        {
                            op = "replace",
                            path = "lifeState",
                            value= "SOFTDELETED"
                        }
                    };
                    var postData = new StringContent(JsonConvert.SerializeObject(patchData), System.Text.Encoding.UTF8, "application/json-patch+json");
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectTrnId + "/jobs/" + jobTrnId);
                    var patchRequest = new HttpRequestMessage(new HttpMethod("Patch"), uri)
                    {
                        Content = postData
                    };
                    using (var request = patchRequest)
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        // The server can use If-Match to reject the change when the job's current
                        // eTag differs, which shows up here as a non-success status.
                        request.Headers.TryAddWithoutValidation("If-Match", eTag);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        // A failure is turned into an exception carrying only the reason phrase,
                        // which the catch below logs. The response body is never read.
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new System.Exception(response.ReasonPhrase);
                        }
                        return response.IsSuccessStatusCode;
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to patch job", ex);
            }
            return false;
        }

        /// <summary>
        /// Replaces the whole job with a PUT of updatedResponse, conditioned on eTag. Returns the
        /// job the server sends back, or null after logging.
        /// </summary>
        public async Task<JobItemResponse> UpdateJob(string jobTrnId, string projectTrnId, string eTag, object updatedResponse)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    // Null-valued members of updatedResponse are left out of the JSON entirely
                    // rather than sent as null.
                    var serializerSettings = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                    };

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    var postData = new StringContent(JsonConvert.SerializeObject(updatedResponse, serializerSettings), System.Text.Encoding.UTF8, "application/json");
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectTrnId + "/jobs/" + jobTrnId);
                    var putRequest = new HttpRequestMessage(HttpMethod.Put, uri)
                    {
                        Content = postData
                    };
                    using (var request = putRequest)
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        // A null or stale eTag is passed through as is; the server decides whether
                        // the update is accepted.
                        request.Headers.TryAddWithoutValidation("If-Match", eTag);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonConvert.DeserializeObject<JobItemResponse>(data);
                        }
                        else
                        {
                            log.Error("UpdateJob: " + data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to PUT job", ex);
            }
            return null;
        }

        /// <summary>
        /// Sends data as a PATCH with content type application/json, not json-patch as in
        /// DeleteJob, and keeps null members in the JSON. Returns the updated job, or null after
        /// logging.
        /// </summary>
        public async Task<JobItemResponse> PatchJob(string jobTrnId, string projectTrnId, string eTag, object data)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);

                    // Serialized with default settings, so null properties appear as explicit
                    // nulls, unlike in UpdateJob.
                    var postData = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");

                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectTrnId + "/jobs/" + jobTrnId);

                    var patchRequest = new HttpRequestMessage(new HttpMethod("Patch"), uri)
                    {
                        Content = postData
                    };
                    using (var request = patchRequest)
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        request.Headers.TryAddWithoutValidation("If-Match", eTag);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonConvert.DeserializeObject<JobItemResponse>(result);
                        }
                        else
                        {
                            log.Error("UpdateJob: " + result);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to patch job", ex);
            }
            return null;
        }

        /// <summary>
        /// PUTs the raw bytes of filePath to an upload URL with no auth or client headers, and
        /// throws with the response body on a non-success status. It has no catch, so errors reach
        /// UploadAttachments.
        /// </summary>
        private async Task UploadUsingUploadUrl(string uploadUrl, string filePath)
        {
            using (var client = new HttpClient())
            {

                // Opened with FileMode.Open, so a missing file throws FileNotFoundException before
                // any request is made.
                var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open);

                Uri uri = new Uri(uploadUrl);
                var request = new HttpRequestMessage(HttpMethod.Put, uri)
                {
                    Content = new StreamContent(fileStream)
                };
                using (request)
                {
                    var response = await client.SendAsync(request).ConfigureAwait(false);
                    var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The exception message is the server's response body, which UploadAttachments
                    // then logs.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new System.Exception(data);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads files in two steps. First it POSTs the list of file names to the job's uploads
        /// endpoint to get one reply per file. Then it PUTs each file to the UploadUrl in its
        /// matching reply, all at once. Returns the replies once every upload has finished, or null
        /// after logging if any step fails.
        /// </summary>
        public async Task<List<UploadReply>> UploadAttachments(string jobTrnId, string projectTrnId, List<string> filePaths)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectTrnId + "/jobs/" + jobTrnId + "/uploads");

                    // Only the file name is sent, not the directory. For example, ["C:\\x\\a.jpg",
                    // "D:\\b.pdf"] becomes [{"filename":"a.jpg"},{"filename":"b.pdf"}]. Two paths
                    // with the same file name therefore send duplicate entries.
                    var fileNames = filePaths.Select(f => new
                    {
                        filename = System.IO.Path.GetFileName(f)
                    }).ToList();

                    var jsonBody = Newtonsoft.Json.JsonConvert.SerializeObject(fileNames);
                    
                    var postData = new StringContent(jsonBody, System.Text.Encoding.UTF8, "application/json");
                    var postRequest = new HttpRequestMessage(HttpMethod.Post, uri)
                    {
                        Content = postData
                    };
                    using (var request = postRequest)
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new System.Exception(data);
                        }
                        // The replies are matched to filePaths by position, so the code assumes
                        // the server answers in request order.
                        List<UploadReply> ureply = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UploadReply>>(data);

                        var uploadTasks = new List<Task>();

                        // A count mismatch stops the method before any upload starts. The message
                        // includes the JSON that was sent.
                        if (ureply.Count != filePaths.Count)
                        {
                            throw new System.Exception($"Mismatch in file count - Uploads POST Api returned {ureply.Count} upload reply, where the input json is{jsonBody}");
                        }

                        // Each call starts its PUT at once. All uploads run concurrently, with no
                        // limit on how many are in flight.
                        for (int i = 0; i < ureply.Count; i++)
                        {
                            uploadTasks.Add(UploadUsingUploadUrl(ureply[i].UploadUrl, filePaths[i]));
                        }

                        // If any upload throws, WhenAll rethrows, the catch logs it, and null is
                        // returned, even if other files did upload.
                        await Task.WhenAll(uploadTasks);
                        return ureply;
                    }
                };
            }
            catch (Exception ex)
            {
                // A null result can mean the uploads POST failed, the counts differed, or one or
                // more PUTs failed. Some files may already be stored.
                log.Error("Failed to upload attachments", ex);
            }
            return null;
        }

        /// <summary>
        /// POSTs the attachment inputs to the job's attachments endpoint, conditioned on eTag, and
        /// returns the attachments the server created, or null after logging.
        /// </summary>
        public async Task<List<JobAttachmentResponse>> AddJobAttachments(string jobTrnId, string projectTrnId, string eTag, List<JobAttachmentInput> fileTrns)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectTrnId + "/jobs/" + jobTrnId + "/attachments");
                    var postData = new StringContent(JsonConvert.SerializeObject(fileTrns), System.Text.Encoding.UTF8, "application/json");
                    var postRequest = new HttpRequestMessage(HttpMethod.Post, uri)
                    {
                        Content = postData
                    };
                    using (var request = postRequest)
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        // The eTag ties the attachment change to the job version the caller last
                        // read.
                        request.Headers.TryAddWithoutValidation("If-Match", eTag);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new System.Exception(data);
                        }
                        return JsonConvert.DeserializeObject<List<JobAttachmentResponse>>(data);
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Add Job Attachments Failure", ex);
            }
            return null;
        }

        /// <summary>
        /// Deletes one attachment, conditioned on eTag. Returns nothing, and on failure it only
        /// logs, so callers cannot see whether the delete happened.
        /// </summary>
        public async Task DeleteJobAttachment(string jobId, string projectId, string attachmentId, string eTag)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + applicationState.TIDAuthToken);
                    Uri uri = new Uri(Config.JobServiceAPI + "/projects/" + projectId + "/jobs/" + jobId + "/attachments/" + attachmentId);
                    using (var request = new HttpRequestMessage(HttpMethod.Delete, uri))
                    {
                        request.Headers.Add("Brimeto-FieldSystems-ClientName", clientName);
                        request.Headers.Add("Brimeto-FieldSystems-ClientVersion", clientVersion);
                        request.Headers.TryAddWithoutValidation("If-Match", eTag);
                        var response = await client.SendAsync(request).ConfigureAwait(false);
                        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // The throw exists only so the error body reaches the catch below and is
                        // logged.
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new System.Exception(data);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                log.Error("Failed to delete job attachment", ex);
            }
        }

        /// <summary>
        /// Materializes the tasks and then awaits them in slices of batchSize, in list order. For
        /// 170 tasks and a batch of 80, it awaits tasks 0–79, then 80–159, then 160–169. A
        /// batchSize of 0 or less would never advance the index.
        /// </summary>
        private async Task ProcessTasksInBatchesAsync(IEnumerable<Task> tasks, int batchSize)
        {
            var taskList = tasks.ToList();
            int index = 0;
            while (index < taskList.Count)
            {
                // If a slice faults, WhenAll throws here and later slices are not awaited by this
                // method.
                await Task.WhenAll(taskList.Skip(index).Take(batchSize));
                index += batchSize;
            }
        }

        /// <summary>
        /// Downloads a job package into param.JobDownloadPath. Job attachments go to that folder or
        /// to a "&lt;JobName&gt; Files" subfolder, and linked project files go to
        /// param.RootDownloadPath. Files are fetched only when absent locally or newer on the
        /// server. Special file types are then rearranged by MoveSpecialCaseFiles. Any exception is
        /// logged and stops the rest of the process.
        /// </summary>
        public async Task DownloadJobPackage(JobPackageDownloadParam param)
        {
            try
            {
                // An id with exactly six colon-separated segments loses its sixth, and any other
                // id is returned unchanged. For example, "a:b:c:d:e:f" gives "a:b:c:d:e", while
                // "a:b:c:d:e" stays as is.
                Func<string, string> getTrnIdWOVersion = (x) =>
                {
                    if (x.Split(':').Length == 6)
                    {
                        return x.Split(':').Take(5).Aggregate((a, b) => a + ":" + b);
                    }
                    else
                    {
                        return x;
                    }
                };

                // Created before either branch runs, so the Files subfolder exists even when
                // nothing is downloaded into it. MoveSpecialCaseFiles relies on it existing.
                var jobFieldFileDownloadPath = Path.Combine(param.JobDownloadPath, param.JobName + " Files");
                Directory.CreateDirectory(jobFieldFileDownloadPath);

                param.Progress?.Report("Downloading Field Data Files...");
                List<Task> task = new List<Task>();
                if (param.IncludeJobFiles)
                {
                    // The project id is built with GetProjectTrnId from ProjectId and Location. A
                    // failed listing becomes an empty list, so the rest of the branch simply does
                    // nothing.
                    var jobAttachments = await GetJobAttachmentsList(param.JobTrnId, GetProjectTrnId(param.ProjectId, param.Location)) ?? new List<JobAttachmentResponse>();

                    // Attachments that are also linked project files are removed here, so they are
                    // downloaded only by the design-files branch below.
                    if (param.LinkedFiles != null)
                    {
                        var linkedFiles = param.LinkedFiles;
                        var projFilesIds = (linkedFiles as JArray).Select(x => x.ToString()).ToArray();
                        projFilesIds = projFilesIds.Select(x => getTrnIdWOVersion(x)).ToArray();
                        // Both sides are trimmed with getTrnIdWOVersion before comparing, so ids
                        // that differ only in a sixth segment still count as the same file.
                        // Contains uses exact, case-sensitive comparison.
                        jobAttachments = jobAttachments.Where(x => !projFilesIds.Contains(getTrnIdWOVersion(x.AttachmentId))).ToList();
                    }

                    foreach (var attachment in jobAttachments)
                    {
                        // Only a .job or .jxl file (extension checked case-insensitively) whose
                        // base name exactly equals JobName (case-sensitive) goes in the job
                        // folder. For JobName "Site1", "Site1.JOB" goes there, while "site1.job"
                        // and "Site1.txt" go to the Files subfolder.
                        var targetFolder = (Path.GetFileNameWithoutExtension(attachment.FileName).Equals(param.JobName) && (attachment.FileName.EndsWith(".job", StringComparison.InvariantCultureIgnoreCase) || attachment.FileName.EndsWith(".jxl", StringComparison.InvariantCultureIgnoreCase))) ? param.JobDownloadPath : jobFieldFileDownloadPath;
                        var filePath = Path.Combine(targetFolder, attachment.FileName);
                        // A name that resolves outside the target folder, such as "..\\x.txt", is
                        // logged and skipped rather than written.
                        if (!IsPathInsideFolder(targetFolder, filePath))
                        {
                            log.Error("Skipping attachment with invalid file name: " + attachment.FileName);
                            continue;
                        }
                        // An existing file is downloaded again only when the server's
                        // ModifiedDateTime is later than the local last write time. A null
                        // ModifiedDateTime becomes DateTime.MinValue, so that file is never
                        // refreshed once it exists.
                        if (File.Exists(filePath))
                        {
                            var lastModifiedTime = File.GetLastWriteTime(filePath);
                            if ((attachment.ModifiedDateTime ?? DateTime.MinValue) > lastModifiedTime)
                            {
                                task.Add(DownloadFileAsync(filePath, attachment.DownloadUrl));
                            }
                        }
                        else
                        {
                            task.Add(DownloadFileAsync(filePath, attachment.DownloadUrl));
                        }
                    }
                    // Downloads are awaited in groups of 80. DownloadFileAsync catches its own
                    // errors, so a failed file only logs and leaves the others running.
                    await ProcessTasksInBatchesAsync(task, 80);
                }

                // Runs independently of IncludeJobFiles. With both flags set, attachment downloads
                // have finished before linked files are fetched.
                if (param.IncludeDesignFiles)
                {
                    param.Progress?.Report("Fetching Linked Files...");
                    var linkedFilesList = new List<JobAttachmentResponse>();
                    if (param.LinkedFiles != null)
                    {
                        var projFilesIds = (param.LinkedFiles as JArray).Select(x => x.ToString()).ToArray();
                        if (projFilesIds.Length > 0)
                        {
                            // Sends the raw linked ids, without the sixth-segment trimming used
                            // above, and skips the request when the list is empty.
                            linkedFilesList = await GetProjectFilesList(projFilesIds, GetProjectTrnId(param.ProjectId, param.Location)) ?? new List<JobAttachmentResponse>();
                        }
                    }

                    param.Progress?.Report("Downloading Linked Files...");
                    task = new List<Task>();
                    foreach (var file in linkedFilesList)
                    {
                        // Linked files are placed directly under RootDownloadPath, not in the job
                        // folder.
                        var filePath = Path.Combine(param.RootDownloadPath, file.FileName);
                        if (!IsPathInsideFolder(param.RootDownloadPath, filePath))
                        {
                            log.Error("Skipping linked file with invalid file name: " + file.FileName);
                            continue;
                        }
                        if (File.Exists(filePath))
                        {
                            var lastModifiedTime = File.GetLastWriteTime(filePath);
                            if ((file.ModifiedDateTime ?? DateTime.MinValue) > lastModifiedTime)
                            {
                                task.Add(DownloadFileAsync(filePath, file.DownloadUrl));
                            }
                        }
                        else
                        {
                            task.Add(DownloadFileAsync(filePath, file.DownloadUrl));
                        }
                    }
                    // Unlike the attachment downloads, these are all awaited together without
                    // batching.
                    await Task.WhenAll(task);
                }

                // Runs after both download branches, so files just downloaded can be moved. It is
                // skipped if an earlier step threw.
                MoveSpecialCaseFiles(param.JobDownloadPath, jobFieldFileDownloadPath);
            }
            catch (Exception ex)
            {
                log.Error("Failed to download job package", ex);
            }
        }

        /// <summary>
        /// Returns true when filePath, fully resolved, starts with baseFolder plus a trailing
        /// separator, compared case-insensitively. A null or empty base is treated as the current
        /// directory.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string filePath)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a sibling folder with the same prefix from matching.
            // With base "C:\\jobs", "C:\\jobs2\\a.txt" is rejected because it does not start with
            // "C:\\jobs\\".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            var full = Path.GetFullPath(filePath);
            // A path equal to the base folder itself fails this check, because it lacks the
            // trailing separator.
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Called with the job folder as projectDownloadPath and its Files subfolder as
        /// jobDownloadPath. It moves SdeDatabase.sdb and *.tsf files from the job folder into the
        /// Files subfolder, then moves *.rwcx, *.db1, *.dmt and *.lay files from the Files
        /// subfolder into its "SdeDatabase.rwi" folder. Each file is moved by doMove, which
        /// replaces any file already at the destination.
        /// </summary>
        private void MoveSpecialCaseFiles(string projectDownloadPath, string jobDownloadPath)
        {
            // Creates destFolder if needed, does nothing when source and destination are the same
            // string, and otherwise deletes any existing destination file before File.Move, which
            // would throw if the target existed. It returns true in every path that does not
            // throw.
            Func<string, string, string, bool> doMove = (destFolder, sourcePath, destPath) =>
            {
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }

                // This is a plain ordinal string comparison, so two spellings of the same path are
                // treated as different.
                if (sourcePath == destPath)
                {
                    return true;
                }
                // Deleting first makes the newly downloaded file win over an older one at the
                // destination.
                if (File.Exists(destPath))
                {
                    File.Delete(destPath);
                }
                File.Move(sourcePath, destPath);
                return true;
            };

            // The database file is looked for only in the job folder, not in its subfolders.
            if (File.Exists(Path.Combine(projectDownloadPath, "SdeDatabase.sdb")))
            {
                doMove(jobDownloadPath, Path.Combine(projectDownloadPath, "SdeDatabase.sdb"), Path.Combine(jobDownloadPath, "SdeDatabase.sdb"));
            }

            // Directory.GetFiles here lists only the top level of the Files subfolder. The
            // "SdeDatabase.rwi" subfolder is not searched, so files already moved there stay put.
            Directory.GetFiles(jobDownloadPath, "*.rwcx").ForEach(f =>
            {
                var destFolder = Path.Combine(jobDownloadPath, "SdeDatabase.rwi");
                doMove(destFolder, f, Path.Combine(destFolder, Path.GetFileName(f)));
            });

            Directory.GetFiles(jobDownloadPath, "*.db1").ForEach(f =>
            {
                var destFolder = Path.Combine(jobDownloadPath, "SdeDatabase.rwi");
                doMove(destFolder, f, Path.Combine(destFolder, Path.GetFileName(f)));
            });

            Directory.GetFiles(jobDownloadPath, "*.dmt").ForEach(f =>
            {
                var destFolder = Path.Combine(jobDownloadPath, "SdeDatabase.rwi");
                doMove(destFolder, f, Path.Combine(destFolder, Path.GetFileName(f)));
            });

            Directory.GetFiles(jobDownloadPath, "*.lay").ForEach(f =>
            {
                var destFolder = Path.Combine(jobDownloadPath, "SdeDatabase.rwi");
                doMove(destFolder, f, Path.Combine(destFolder, Path.GetFileName(f)));
            });

            // Matched in the job folder and moved into the Files subfolder itself, unlike the four
            // patterns above, which go into "SdeDatabase.rwi".
            Directory.GetFiles(projectDownloadPath, "*.tsf").ForEach(f =>
            {
                var destFolder = jobDownloadPath;
                doMove(destFolder, f, Path.Combine(destFolder, Path.GetFileName(f)));
            });
        }
    }
}
