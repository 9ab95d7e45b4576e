/*
 * Lists and downloads report style sheets from a remote drive service whose base URL comes from
 * configuration. GetAllStyleSheets reads a plain-text index of file paths and caches the files
 * grouped by folder in styleSheetCollection. The two public lookup methods fill that cache on
 * first use and then read only from it, while DownloadFileAsync fetches one file by its relative
 * path. Each request uses a new HttpClient and adds a bearer token only when the base class
 * accepts the URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Seltevel.Common;
using Seltevel.Utils;

namespace Seltevel.OtherAPIs
{
    public class DriveViewerClient : TPaasAPIClient, IDriveViewerClient
    {
        /// <summary>
        /// Relative folder paths under the service root; the cache keys are these paths with the
        /// "Stylesheets/" prefix removed, such as "Roads".
        /// </summary>
        public static readonly string GeneralSurveyStyleSheetsPath = "Stylesheets/GeneralSurvey";
        public static readonly string MonitoringStyleSheetsPath = "Stylesheets/Monitoring";
        public static readonly string RoadsStyleSheetsPath = "Stylesheets/Roads";
        public static readonly string TunnelsStyleSheetsPath = "Stylesheets/Tunnels";
        public static readonly string PipelinesStyleSheetsPath = "Stylesheets/Pipelines";
        public static readonly string PipelinesTallyStyleSheetsFolderId = "Stylesheets/Pipelines";
        public static readonly string StakeoutStyleSheetsPath = "Stylesheets/As-Staked";
        private readonly ILogger log;
        private readonly string baseUrl;
        private readonly IApplicationState applicationState;
        /// <summary>
        /// Cache keyed by folder type. It stays empty until a listing succeeds, so a failed or
        /// unsuccessful listing makes the next lookup request the index again.
        /// </summary>
        private Dictionary<string, ObservableCollection<StyleSheetFiles>> styleSheetCollection = new Dictionary<string, ObservableCollection<StyleSheetFiles>>();

        public DriveViewerClient(ILogger logger, IJsonSerializerUtility jsonSerializerUtility, IApplicationState applicationState) : base(jsonSerializerUtility)
        {
            
            this.log = logger;
            this.applicationState = applicationState;
            // The base URL is read once here, so later configuration changes do not affect this
            // instance.
            this.baseUrl = Config.DriveViewerAPI;
        }
        
        /// <summary>
        /// Downloads the text list of all style sheets and groups them by folder.
        /// </summary>
        internal async Task GetAllStyleSheets()
        {
            try
            {
                using (HttpClient client = new HttpClient())

                {
                    // A null applicationState gives a null token rather than an exception.
                    if (IsTPaaSUrl(baseUrl))
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", applicationState?.TIDAuthToken);

                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");

                    Uri baseAddress = new Uri(baseUrl + "/stylesheets.txt");
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Splitting on both CR and LF with empty entries removed handles LF
                            // and CRLF line endings alike.
                            var stylesheets = responseString.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            //for Unit 8, need to remove all jpeg files
                            stylesheets = stylesheets.Where(x => !x.EndsWith(".jpg") && !x.EndsWith(".txt")).ToArray();

                            // For example, "Stylesheets/Roads/Cross.xsl" becomes Name "Cross.xsl"
                            // and Type "Roads". GetDirectoryName may return backslash separators,
                            // which is why both prefix forms are removed. A file with no folder
                            // gets the Type "".
                            this.styleSheetCollection = stylesheets.Select(f => new StyleSheetFiles
                            {
                                Name = Path.GetFileName(f),
                                Description = Path.GetFileName(f),
                                Type = Path.GetDirectoryName(f).Replace("Stylesheets/", "").Replace("Stylesheets\\", ""),
                                Path = f
                            }).GroupBy(x => x.Type)
                                .ToDictionary(x => x.Key, x => new ObservableCollection<StyleSheetFiles>(x.ToList()));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown, so callers receive an unchanged cache
                // instead of an error.
                log.Error("Failed to list style sheets in folder", exc);
            }
        }

        public async Task DownloadFileAsync(string fileId, string downloadPath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (IsTPaaSUrl(baseUrl))
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", applicationState?.TIDAuthToken);

                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");

                    // fileId is appended as a relative path, so a Path value from the index can be
                    // passed straight in.
                    Uri baseAddress = new Uri(baseUrl + "/" + fileId);
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            // FileMode.Create overwrites any existing file at downloadPath.
                            var localStream = new FileStream(downloadPath, FileMode.Create, FileAccess.ReadWrite,
                                FileShare.Read);

                            // The continuation closes the file whether the copy succeeds or fails,
                            // and GetResult then rethrows any copy exception to the awaiting
                            // caller.
                            await response.Content.CopyToAsync(localStream).ContinueWith((copyTask) =>
                            {
                                localStream.Close();
                                copyTask.GetAwaiter().GetResult();
                            }).ConfigureAwait(false);
                        }
                        else
                        {
                            // A non-success status is turned into an exception so it reaches the
                            // catch block below.
                            throw new HttpRequestException($"Style sheet {fileId} could not be downloaded: {(int)response.StatusCode} {response.ReasonPhrase}");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("Problem downloading style sheet", exc);
                // Unlike the listing, download failures are rethrown after logging, so callers
                // must handle them.
                throw;
            }
        }


        /// <summary>
        /// This method will present the stylesheets as a dictionary of list
        /// with no nesting.This will also filter for all the sub sheets within a folder
        /// </summary>
        /// <param name="searchTerm"> This will be used to filter the stylesheets in the UI</param>
        public async Task<Dictionary<string, ObservableCollection<StyleSheetFiles>>> GetReportStyleSheetsWithSections(string searchTerm = "")
        {
            
            // The cache is filled lazily on the first call.
            if (!this.styleSheetCollection.Any())
            {
                await GetAllStyleSheets();
            }
            
            // New collections are built on each call so callers cannot alter the cache. Matching
            // lowercases both strings, and a null or empty term keeps every file. For example,
            // "road" matches "Roads_Report.xsl". Groups with no match remain as empty collections.
            return this.styleSheetCollection.ToDictionary(kvp => kvp.Key, kvp => new ObservableCollection<StyleSheetFiles>(kvp.Value
                .Where(file => file.Name.ToLower().Contains(searchTerm?.ToLower() ?? ""))));
        }
        
        /// <summary>
        /// Gets the default pipeline style sheets
        /// </summary>
        public async Task<List<StyleSheetFiles>> GetDefaultPipelineStyleSheet()
        {
            if (!this.styleSheetCollection.Any())
            {
                await GetAllStyleSheets();
            }
            ObservableCollection<StyleSheetFiles> pipelineSheets;
            // "Pipelines" is the Type derived from files under PipelinesStyleSheetsPath.
            if (!this.styleSheetCollection.TryGetValue("Pipelines", out pipelineSheets))
            {
                return new List<StyleSheetFiles>();
            }
            // This name match is case-sensitive, unlike the search filter above.
            return pipelineSheets.Where(i => i.Name.Contains("Pipelines_")).ToList();
        }
        
    }
}
