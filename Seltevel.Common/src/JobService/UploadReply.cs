/*
 * JSON reply naming an upload URL, a fileTrn value and a file name.
 */
namespace Seltevel.Common.JobService
{
    using Newtonsoft.Json;

    public class UploadReply
    {
        [JsonProperty("uploadUrl")]
        public string UploadUrl { get; set; }
        [JsonProperty("fileTrn")]
        public string FileTrn { get; set; }
        [JsonProperty("fileName")]
        public string FileName { get; set; }
    }
}
