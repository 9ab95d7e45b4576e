/*
 * Sends one email by posting a JSON request to the /emails endpoint of the configured email API.
 * SendEmail sets up the HttpClient and adds a bearer token only for TPaaS URLs. It shrinks the
 * body until its Base64 form fits in 65535 characters, attaches at most one zip file and caps the
 * subject. The request is serialized through the inherited jsonSerializerUtility. A success status
 * yields the parsed JSON reply, and every other outcome yields null.
 */
using Seltevel.Common;
using Seltevel.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Seltevel.OtherAPIs
{
    public class EmailClient : TPaasAPIClient, IEmailClient
    {
        private readonly string baseUrl;
        private readonly ILogger log;
        private readonly IApplicationState applicationState;

        public EmailClient(ILogger log, IJsonSerializerUtility jsonSerializerUtility, IApplicationState applicationState) : base(jsonSerializerUtility)
        {
            this.log = log;
            this.applicationState = applicationState;
            baseUrl = Config.EmailAPI;
        }

        /// <summary>
        /// Returns null instead of throwing, both on a non-success status and on any exception;
        /// only exceptions are logged.
        /// </summary>
        public async Task<JObject> SendEmail(string from, string to, string subject, string body, string attachmentZip = null, IEnumerable<KeyValuePair<string, string>> dynamicContents = null)
        {
            string errorResponse = string.Empty;
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // The token is read from application state on each call.
                    if (IsTPaaSUrl(baseUrl))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", applicationState?.TIDAuthToken);
                    }

                    //trim length of bodytext to be safely under the 65535 aws limit
                    var bodyString = body;
                    var bodyBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(bodyString));
                    // Each pass cuts 500 more characters from the end of the original body and
                    // re-encodes it. Example: a 50,000-character ASCII body encodes to 66,668
                    // characters, 49,500 characters encode to 66,000, and 49,000 encode to 65,336,
                    // where the loop stops.
                    while (bodyBase64.Length > 65535)
                    {
                        bodyString = body.Substring(0, bodyString.Length - 500);
                        bodyBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(bodyString));
                    }
                    // A null or empty path sends no attachments. A file over 10 MiB (10,485,760
                    // bytes) is dropped without notice and the email still goes out. A path that
                    // does not exist makes FileInfo.Length throw, which lands in the catch.
                    var attachments = (!string.IsNullOrEmpty(attachmentZip) && (new FileInfo(attachmentZip).Length <= 10 * 1024 * 1024)) ? new[]
                    {
                        new
                        {
                            Name = Path.GetFileName(attachmentZip),
                            ContentType = "application/zip",
                            ContentsBase64 = Convert.ToBase64String(File.ReadAllBytes(attachmentZip))
                        }
                    } : null;

                    // Subject is cut to at most 998 characters; a null subject throws here and
                    // ends in the catch.
                    var requestContent = new
                    {
                        To = new[] { to },
                        Subject = subject.Substring(0, Math.Min(subject.Length, 998)),
                        BodyBase64 = bodyBase64,
                        Attachments = attachments,
                        DynamicContents = dynamicContents
                    };

                    using (var sc = new StringContent(jsonSerializerUtility.SerializeObject(requestContent), Encoding.UTF8, "application/json"))
                    {
                        var emailResponse = await client.PostAsync(new Uri(baseUrl + "/emails"), sc).ConfigureAwait(false);                        
                        if (emailResponse.IsSuccessStatusCode)
                        {                           
                            return JObject.Parse(await emailResponse.Content.ReadAsStringAsync());
                        }
                        else
                        {
                            // The error body is kept only for the log message, and that message is
                            // written only when an exception occurs.
                            errorResponse = await emailResponse.Content.ReadAsStringAsync();
                        }
                    }
                }
            }            
            catch (Exception ex)
            {
                log.Error("Failed to send email " + errorResponse, ex);
            }
            return null;
        }
    }
}
