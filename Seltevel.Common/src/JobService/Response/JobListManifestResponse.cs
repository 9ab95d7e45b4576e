/*
 * JSON model of a paged job manifest: page index, total count, and items that each name a job, one
 * file, its download URL and folder.
 */
namespace Seltevel.Common.JobService.Response
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class JobListManifestResponse
    {
        [JsonProperty("pageIndex")]
        public int PageIndex { get; set; }

        [JsonProperty("totalItems")]
        public int TotalItems { get; set; }

        /// <summary>
        /// Left null when the reply has no items field, since no default is set.
        /// </summary>
        [JsonProperty("items")]
        public IEnumerable<JobDetailsAsManifest> Items { get; set; }
    }

    public class JobDetailsAsManifest
    {
        [JsonProperty("jobTrn")]
        public string JobTrnId { get; set; } = string.Empty;

        [JsonProperty("jobName")]
        public string JobName { get; set; } = string.Empty;

        [JsonProperty("fileName")]
        public string FileName { get; set; } = string.Empty;

        [JsonProperty("fileTrn")]
        public string FileTrnId { get; set; } = string.Empty;

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the other strings here it has no default, so it may be null.
        /// </summary>
        [JsonProperty("folderLocation")]
        public string FolderLocation { get; set; }
    }
}
