/*
 * JSON models for job API replies: attachment metadata, a job item with its root data files and
 * free-form attributes, a job plus its attachment list, and a comment. Properties are mapped with
 * JsonProperty to camelCase names, and string defaults make missing fields read as empty rather
 * than null, except where a property has no initializer.
 */
namespace Seltevel.Common.JobService.Response
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class JobAttachmentResponse
    {
        [JsonProperty("attachmentId")]
        public string AttachmentId { get; set; } = string.Empty;

        [JsonProperty("fileName")]
        public string FileName { get; set; } = "";

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; } = "";

        /// <summary>
        /// Defaults to 0 when the field is absent.
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("revision")]
        public long? Revision { get; set; }

        /// <summary>
        /// Nullable but initialized to DateTime.MinValue, so an absent field reads as MinValue
        /// while an explicit JSON null sets null.
        /// </summary>
        [JsonProperty("modifiedDateTime")]
        public DateTime? ModifiedDateTime { get; set; } = new DateTime();

        [JsonProperty("modifiedBy")]
        public JobAPIPersonResponse ModifiedBy { get; set; }

        [JsonProperty("createdDateTime")]
        public DateTime? CreatedDateTime { get; set; } = new DateTime();

        [JsonProperty("createdBy")]
        public JobAPIPersonResponse CreatedBy { get; set; }

        [JsonProperty("tags")]
        public string[] Tags { get; set; }

        [JsonProperty("etag")]
        public string ETag { get; set; } = "";

        [JsonProperty("version")]
        public string Version { get; set; } = "";

        [JsonProperty("hash")]
        public string Hash { get; set; } = "";

        [JsonProperty("folderLocation")]
        public string FolderLocation { get; set; } = string.Empty;
    }

	public class JobItemResponse
	{
		[JsonProperty("lifeState")]
		public string LifeState { get; set; } = string.Empty;

		/// <summary>
		/// Non-nullable here, unlike in JobAttachmentResponse, so an absent field leaves
		/// DateTime.MinValue.
		/// </summary>
		[JsonProperty("modifiedDateTime")]
		public DateTime ModifiedDateTime { get; set; }

		[JsonProperty("modifiedBy")]
		public JobAPIPersonResponse ModifiedBy { get; set; }

		[JsonProperty("createdDateTime")]
		public DateTime CreatedDateTime { get; set; }

		[JsonProperty("createdBy")]
		public JobAPIPersonResponse CreatedBy { get; set; }

		[JsonProperty("jobId")]
		public string JobId { get; set; } = string.Empty;

		[JsonProperty("name")]
		public string Name { get; set; } = string.Empty;

		[JsonProperty("jobType")]
		public string JobType { get; set; } = string.Empty;

		[JsonProperty("rootDataFile")]
		public JobAttachmentResponse RootDataFile { get; set; }

		[JsonProperty("rootDataFileJxl")]
		public JobAttachmentResponse RootDataFileJxl { get; set; }

		/// <summary>
		/// Values are typed object, so nested JSON objects and arrays arrive as JObject and JArray
		/// rather than concrete classes.
		/// </summary>
		[JsonProperty("attributes")]
		public IDictionary<string, object> Attributes { get; set; }

		[JsonProperty("eTag")]
		public string ETag { get; set; } = string.Empty;

		public JobItemResponse()
		{
			// Starting with an empty dictionary means a reply without attributes gives an empty
			// map, not null.
			this.Attributes = new Dictionary<string, object>();
		}
	}

	/// <summary>
	/// Attachments has no JsonProperty, so Json.NET matches it by its own name.
	/// </summary>
	public class JobDetailsWithAttachments : JobItemResponse
    {
        public IEnumerable<JobAttachmentResponse> Attachments { get; set; }
    }

    public class JobApiComment
    {
        [JsonProperty("createdByTidTrn")]
        public string CreatedByTidTrn { get; set; }

        [JsonProperty("createdDateTime")]
        public DateTime CreatedDateTime { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }
    }
}
