/*
 * Wraps the job converter web service. A local job file is uploaded to get a Guid, which is then
 * used to export the job to JXL, convert it, or upgrade it to a target version. Each of those
 * steps fetches a JSON reply with download links and saves the linked file to a local path.
 * Uploads use either a direct multipart PUT or a two-step bucket upload, depending on file size.
 * The newest version is fetched once and cached in a static field that all instances share.
 * Methods log failures and return null, false or nothing instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoUpdaterDotNET;
using Seltevel.Common;
using Seltevel.Utils;
using Newtonsoft.Json;
using GallaTro.JobConverter.API;

namespace Seltevel.OtherAPIs
{
    public class RemoteJobConverterClient : IRemoteJobConverterClient
    {
        private readonly string baseUrl;
        private readonly ILogger log;
        private readonly IJsonSerializerUtility jsonSerializerUtility;

        public RemoteJobConverterClient(ILogger logger, IJsonSerializerUtility jsonSerializerUtility)
        {
            log = logger;
            // Captured once per instance. Request URLs append paths such as
            // '/jobconverter/latestversion' to it.
            baseUrl = Config.JobConverterAPI;
            this.jsonSerializerUtility = jsonSerializerUtility;
        }

        /// <summary>
        /// (internal) Upload a file through a bucket URL. Used for files of 10MB or more.
        /// this is a two step process
        /// 1. Client request a URL for the bucket
        /// 2. Client upload file to bucket URL
        /// </summary>
        /// <param name="filePath">The filepath</param>
        /// <returns>The id of the uploaded file, or null</returns>
        private async Task<Guid?> UploadFileByBucketURL(string filePath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Step one is a POST with no body that carries only the file name in the query
                    // and asks for an upload location.
                    Uri baseAddress = new Uri(baseUrl +"/jobconverter/uploads" + "?fileName=" + Path.GetFileName(filePath));
                    FileUploadBucketResponse resultupd = null;
                    using (var request = new HttpRequestMessage(HttpMethod.Post, baseAddress))
                    {
                        var response = await client.PostAsync(baseAddress, null);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // The reply supplies both the target url and the id that is returned
                            // on success.
                            resultupd = JsonConvert.DeserializeObject<FileUploadBucketResponse>(responseString);
                        }
                    }

                    // If step one failed, resultupd is null and building the Uri throws. The catch
                    // then logs the error and the method returns null.
                    var url = new Uri(resultupd?.url);

                    using (FileStream tempInFileStream =
                           new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        using (var httpClient = new HttpClient())
                        {
                            // StreamContent sends the file straight from disk, so a large file is
                            // not loaded into memory.
                            StreamContent sc = new StreamContent(tempInFileStream);
                            var response = await httpClient.PutAsync(url, sc);
                            if (response.IsSuccessStatusCode)
                            {
                                // The id is returned only when the PUT succeeds. Any other status
                                // falls through to null.
                                return resultupd?.id;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("Failed to obtain upload url for file '" + Path.GetFileName(filePath) + "' from job converter.", exc);
            }

            return null;
        }

        /// <summary>
        /// Returns the cached version when one is known and otherwise queries the service. The
        /// cache is static, so one successful query serves every instance for the life of the
        /// process.
        /// </summary>
        public async Task<short> GetLatestVersionAsync()
        {
            //Only query the API for the latest version once per session, Don't keep hitting the API.
            if (latestVersion == -1)
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                        Uri baseAddress = new Uri(baseUrl + "/jobconverter/latestversion");
                        using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                        {
                            HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                // TryParse writes straight into the static cache. A body of '12'
                                // caches 12, while an unparsable body leaves 0, which is not -1,
                                // so no further query is made. A failed request or an exception
                                // leaves -1, and the next call tries again.
                                Int16.TryParse(responseString, NumberStyles.Integer, CultureInfo.InvariantCulture, out latestVersion);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    log.Error("Failed to get latest job converter version", exc);
                }
            }

            // A value of -1 means no version has been obtained.
            return latestVersion;
        }

        /// <summary>
        /// Export a job from the Job Converter API
        /// </summary>
        /// <param name="id">The Id of the job in the Job Converter</param>
        /// <param name="outputPath">The local location to export the file to </param>
        /// <returns>boolean indication whether the job was exported or not</returns>
        public async Task<bool> Export(Guid id, string outputPath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    Uri baseAddress = new Uri($"{baseUrl}/jobconverter/{id}/exports");
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            // The reply lists download links. The one whose Rel ends in '.jxl',
                            // compared ignoring case, is chosen.
                            var download = jsonSerializerUtility.DeserializeObject<DownloadResponse>(responseString);

                            if (download != null)
                            {
                                // SingleOrDefault throws when more than one link matches, and that
                                // exception is caught and logged, so the method returns false. No
                                // match also returns false.
                                var link = download.Links.SingleOrDefault(ll =>
                                    ll.Rel.EndsWith(".jxl", StringComparison.InvariantCultureIgnoreCase));
                                if (link != null)
                                {
                                    Uri fileUri = new Uri(link.HRef);
                                    var fileResponse = await client.GetAsync(fileUri).ConfigureAwait(false);
                                    if (fileResponse.IsSuccessStatusCode)
                                    {
                                        // FileMode.Create overwrites any existing output file, and
                                        // FileShare.None keeps other processes out while it is
                                        // written.
                                        var localStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                        
                                        // The continuation closes the file whether the copy
                                        // succeeded or not. GetResult then rethrows a copy
                                        // exception so that the catch logs it.
                                        await fileResponse.Content.CopyToAsync(localStream).ContinueWith((copyTask) =>
                                        {
                                            localStream.Close();
                                            copyTask.GetAwaiter().GetResult();
                                        }).ConfigureAwait(false);

                                        // Success also requires a non-empty file, so a zero-length
                                        // download returns false.
                                        return File.Exists(outputPath) && new FileInfo(outputPath).Length > 0;
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error($"Failed to export job to jxl using GET to /jobconverter/{id}/exports", exc);
            }
            
            return false;
        }

        /// <summary>
        /// Same request-then-download sequence as Export, but it calls the jobs endpoint for
        /// toVersion and picks the '.job' link. It returns true once the copy finishes, without
        /// checking the file size.
        /// </summary>
        public async Task<bool> ConvertToJob(Guid id, short toVersion, string outputPath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    // Invariant formatting keeps the version digits independent of culture. For
                    // example, toVersion 12 requests '/jobconverter/{id}/jobs/12'.
                    Uri baseAddress = new Uri($"{baseUrl}/jobconverter/{id}/jobs/{toVersion.ToString(CultureInfo.InvariantCulture)}");
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            var download = jsonSerializerUtility.DeserializeObject<DownloadResponse>(responseString);

                            if (download != null)
                            {
                                var link = download.Links.SingleOrDefault(ll =>
                                    ll.Rel.EndsWith(".job", StringComparison.InvariantCultureIgnoreCase));
                                if (link != null)
                                {
                                    Uri fileUri = new Uri(link.HRef);
                                    var fileResponse = await client.GetAsync(fileUri).ConfigureAwait(false);
                                    if (fileResponse.IsSuccessStatusCode)
                                    {
                                        var localStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                        
                                        await fileResponse.Content.CopyToAsync(localStream).ContinueWith((copyTask) =>
                                        {
                                            localStream.Close();
                                            copyTask.GetAwaiter().GetResult();
                                        }).ConfigureAwait(false);

                                        return true;
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error($"Failed to convert to job using GET to /jobconverter/{id}/jobs/{toVersion.ToString(CultureInfo.InvariantCulture)}", exc);
            }
            
            return false;
        }

        /// <summary>
        /// Returns the converter's id for the uploaded file. It returns null on a non-success
        /// status or on any exception, including a missing file when FileInfo.Length is read.
        /// </summary>
        public async Task<Guid?> UploadFileAsync(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // 10485760 bytes is 10 MiB, and a file of exactly that size already takes the
                // bucket path.
                if (fileInfo.Length >= 10485760)
                {
                    return await UploadFileByBucketURL(filePath);
                }

                using (HttpClient client = new HttpClient())
                {
                    Uri baseAddress = new Uri(baseUrl + "/jobconverter");
                    // The whole file is read into memory, which the size check above keeps under
                    // 10 MiB. The multipart boundary embeds the current local time, formatted with
                    // the invariant culture.
                    using (var ms = new MemoryStream(File.ReadAllBytes(filePath)))
                    using (var sc = new StreamContent(ms))
                    using (var content = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                    {
                        // The file goes in the form field named 'JOB', under its own file name.
                        content.Add(sc, "JOB", Path.GetFileName(filePath));
                        using (var result = await client.PutAsync(baseAddress, content).ConfigureAwait(false))
                        {
                            if (result.IsSuccessStatusCode)
                            {
                                var responseString = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                                // The body is a JSON string holding the Guid. A body that is not a
                                // Guid throws, is caught below, and gives null.
                                Guid id = JsonConvert.DeserializeObject<Guid>(responseString);
                                return id;
                            } 
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("Failed to upload file '" + Path.GetFileName(filePath) + "' to job converter.", exc);
            }

            return null;
        }

        /// <summary>
        /// Same flow as ConvertToJob. Only the endpoint differs: it uses the upgrades path for
        /// toVersion and the '.job' link from that reply.
        /// </summary>
        public async Task<bool> UpgradeJobAsync(Guid id, short toVersion, string outputPath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    Uri baseAddress = new Uri($"{baseUrl}/jobconverter/{id}/upgrades/{toVersion.ToString(CultureInfo.InvariantCulture)}");
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            var download = jsonSerializerUtility.DeserializeObject<DownloadResponse>(responseString);

                            if (download != null)
                            {
                                var link = download.Links.SingleOrDefault(ll =>
                                    ll.Rel.EndsWith(".job", StringComparison.InvariantCultureIgnoreCase));
                                if (link != null)
                                {
                                    Uri fileUri = new Uri(link.HRef);
                                    var fileResponse = await client.GetAsync(fileUri).ConfigureAwait(false);
                                    if (fileResponse.IsSuccessStatusCode)
                                    {
                                        var localStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                        await fileResponse.Content.CopyToAsync(localStream).ContinueWith((copyTask) =>
                                        {
                                            localStream.Close();
                                            copyTask.GetAwaiter().GetResult();
                                        }).ConfigureAwait(false);

                                        return true;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error($"Failed to upgrade job using GET to /jobconverter/{id}/upgrades/{toVersion.ToString(CultureInfo.InvariantCulture)}", exc);
            }

            return false;
        }
        
        /// <summary>
        /// Downloads the converter files for the Job Converter.
        /// </summary>
        /// <param name="converterName">The name of the converter to download</param>
        /// <param name="downloadPath">The local location to save the file to</param>
        public async Task DownloadConverterAsync(string converterName, string downloadPath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
                    // The converter is chosen by the converter query parameter. The response body
                    // is the file itself, not a link list as with the job endpoints.
                    Uri baseAddress = new Uri($"{baseUrl}/admin/converters/downloads/?converter={converterName}");
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                        {
                            // On a non-success status no file is created and nothing is logged.
                            var localStream = new FileStream(downloadPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                            await response.Content.CopyToAsync(localStream).ContinueWith((copyTask) =>
                            {
                                localStream.Close();
                                copyTask.GetAwaiter().GetResult();
                            }).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                // Failures are only logged, so the caller cannot tell from the returned Task
                // whether the file was written.
                log.Error($"Failed to download converter library using GET to { "/admin/converters/downloads/?converter=" + converterName}", exc);
            }
        }

        /// <summary>
        /// Process-wide cache for GetLatestVersionAsync, where -1 means the version is not yet
        /// known.
        /// </summary>
        private static short latestVersion = -1;
    }
}
