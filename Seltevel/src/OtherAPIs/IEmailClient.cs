using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the e-mail service.
    /// </summary>
    public interface IEmailClient
    {
        /// <summary>
        /// attachmentZip and dynamicContents are optional and default to null. The service reply
        /// comes back as raw JSON.
        /// </summary>
        Task<JObject> SendEmail(string from, string to, string subject, string body, string attachmentZip = null, IEnumerable<KeyValuePair<string, string>> dynamicContents = null);
    }
}
