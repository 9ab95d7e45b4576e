/*
 * Flattens a job service response into a plain object for display. Fixed fields are copied
 * directly, while status, description, priority, assignees, tags and folder location come from the
 * response's attribute map, each with a fallback when its key is missing. The getters then adjust
 * values for display: times are converted to local, one stock description is blanked and an empty
 * folder location reads as the root.
 */
using Seltevel.Common;
using Seltevel.Common.JobService.Response;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Seltevel.Jobs
{
    public class JobUIItem
    {
        private string eTag;
        private string jobId;
        private string status;
        private string description;
        private string priority;
        private String[] tags;
        private List<JobAPIPersonResponse> assignees;
        private string type;
        private string jobFolderLocation;
        private string name;
        private DateTime createdDateTime;
        private DateTime modifiedDateTime;
        private JobAPIPersonResponse createdBy;
        private JobAPIPersonResponse modifiedBy;
        public JobUIItem(JobItemResponse detail)
        {
            // With no response every field keeps its default, including a null Assignees list.
            if (detail == null) return;
            ETag = detail.ETag;
            JobId = detail.JobId;
            Name = detail.Name;
            CreatedDateTime = detail.CreatedDateTime;
            ModifiedDateTime = detail.ModifiedDateTime;
            CreatedBy = detail.CreatedBy;
            ModifiedBy = detail.ModifiedBy;
            // Missing keys give null for the text attributes, an empty list or array for assignees
            // and tags, and an empty string for the folder location.
            Status = detail.Attributes.ContainsKey("status") ? (string)detail.Attributes["status"] : null;
            Description = detail.Attributes.ContainsKey("description") ? (string)detail.Attributes["description"] : null;
            Priority = detail.Attributes.ContainsKey("priority") ? (string)detail.Attributes["priority"] : null;
            // Assignees and tags must be stored as JSON arrays for these casts to succeed.
            Assignees = detail.Attributes.ContainsKey("assignees") ? ((JArray)detail.Attributes["assignees"]).ToObject<List<JobAPIPersonResponse>>() : new List<JobAPIPersonResponse>();
            Tags = detail.Attributes.ContainsKey("tags") ? ((JArray)detail.Attributes["tags"]).ToObject<String[]>() : new String[0];
            JobFolderLocation = detail.Attributes.ContainsKey("jobFolderLocation") ? (string)detail.Attributes["jobFolderLocation"] : "";
            Type = detail.JobType;
        }
        public JobUIItem() { }

        public string ETag { get => eTag; set => eTag = value; }
        public string JobId { get => jobId; set => jobId = value; }
        public string Name { get => name; set => name = value; }
        public string Type { get => type; set => type = value; }
        public JobAPIPersonResponse CreatedBy { get => createdBy; set => createdBy = value; }
        public JobAPIPersonResponse ModifiedBy { get => modifiedBy; set => modifiedBy = value; }
        public string Status { get => status; set => status = value; }
        /// <summary>
        /// Values are stored as given and converted on every read; ToLocalTime treats an
        /// Unspecified kind as UTC and leaves a Local one unchanged.
        /// </summary>
        public DateTime CreatedDateTime { get => createdDateTime.ToLocalTime(); set => createdDateTime = value; }
        public DateTime ModifiedDateTime { get => modifiedDateTime.ToLocalTime(); set => modifiedDateTime = value; }
        public string Description
        {
            get
            {
                // The exact text "Job assignment" is shown as empty; any other text, null
                // included, passes through.
                if (description == "Job assignment")
                    return string.Empty;
                else
                    return description;
            }

            set => description = value;
        }
        public string Priority { get => priority; set => priority = value; }
        public List<JobAPIPersonResponse> Assignees { get => assignees; set => assignees = value; }
        public string[] Tags { get => tags; set => tags = value; }
        public string JobFolderLocation
        {
            get
            {
                // Null or empty reads as "\", the root.
                if (!string.IsNullOrEmpty(jobFolderLocation))
                    return jobFolderLocation;
                else
                    return "\\";
            }
            set => jobFolderLocation = value;
        }

        public bool IsAssignee(JobAPIPersonResponse person)
        {
            if (person == null) return false;
            // Assignees are matched by email, ignoring case, and a null person is never an
            // assignee.
            if (Assignees.Exists(assignee => assignee.Email.Equals(person.Email, StringComparison.InvariantCultureIgnoreCase)))
                return true;
            return false;
        }
    }
}
