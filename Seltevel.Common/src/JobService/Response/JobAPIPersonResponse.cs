/*
 * JSON model of a person returned by the job API, each property mapped to a camelCase name.
 */
using Newtonsoft.Json;

namespace Seltevel.Common.JobService.Response
{
    public class JobAPIPersonResponse
    {
        /// <summary>
        /// Id has no default, so a missing id stays null while the other fields stay empty.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("connectUserId")]
        public string ConnectUserId { get; set; } = string.Empty;

        [JsonProperty("tidUuid")]
        public string TidUuid { get; set; } = string.Empty;

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("email")]
        public string Email { get; set; } = string.Empty;

        [JsonProperty("tidTrn")]
        public string TidTrn { get; set; } = string.Empty;
    }
}
