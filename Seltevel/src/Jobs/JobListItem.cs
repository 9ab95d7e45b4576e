/*
 * Wraps a job for a list row: it maps the raw status code to display text and a sort rank, formats
 * the assignees and modification time, and sets Visible from a search string. Members that read
 * Job need it non-null, except Summary, which falls back to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Seltevel.Common.JobService.Response;

namespace Seltevel.Jobs
{
    public class JobListItem
    {
        /// <summary>
        /// Keys are the raw status codes the job carries; the values are what Status shows. Status
        /// indexes this table directly, so a code missing from it makes that getter throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> statusItemSource = new Dictionary<string, string>
        {
            { "NEW", "ToDos.Status.New" },
            { "IN_PROGRESS", "ToDos.Status.InProgress" },
            { "BLOCKED", "ToDos.Status.Blocked" },
            { "CLOSED", "QA Complete" },
            { "RESOLVED", "Field Work Complete" }
        };

        [Obsolete("For XAML designer")]
        public JobListItem(JobUIItem todo)
        {
            Job = todo;
            FolderLocation = todo.JobFolderLocation;
        }

        public JobListItem(JobUIItem todo, JobItemResponse response)
        {
            Job = todo;
            JobItemResponseState = response;
            FolderLocation = todo?.JobFolderLocation ?? "";
        }

        public JobItemResponse JobItemResponseState;

        public bool UserHasFullAccess { get; set; }

        public bool Visible { get; set; }

        public JobUIItem Job { get; private set; }

        public string FolderLocation { get; set; }

        public JobAPIPersonResponse CreatedBy => Job.CreatedBy;

        public string CreatorName => Job.CreatedBy != null ? Job.CreatedBy.Name : "";

        public string Description => Job.Description;

        public string AssignedTo
        {
            get
            {
                // Names are joined with a carriage-return line feed, one per line, so assignees A
                // and B give two lines. A null or empty assignee list gives an empty string.
                if (Job.Assignees != null && Job.Assignees.Any())
                {
                    IList<string> assignedTo = Job.Assignees.Select(assignee => assignee.Name).ToList();
                    return string.Join("\r\n", assignedTo);
                }
                return string.Empty;
            }
        }

        public string AssignedToTooltip
        {
            get
            {
                if (Job.Assignees != null && Job.Assignees.Any())
                {
                    IList<string> assignedTo = Job.Assignees.Select(i => i.Name).ToList();
                    return string.Join("\r\n", assignedTo);
                }
                return string.Empty;
            }
        }

        public string Modified => Job.ModifiedDateTime.ToString("g", CultureInfo.CurrentCulture);

        public string ModifiedSortable => Job.ModifiedDateTime.Ticks.ToString(CultureInfo.InvariantCulture);

        public string ModifiedTooltip => "Last modified " + Job.ModifiedDateTime.ToString("G", CultureInfo.CurrentCulture);

        public string Status => statusItemSource[Job.Status];

        /// <summary>
        /// NEW, IN_PROGRESS, RESOLVED, BLOCKED and CLOSED rank 1 to 5. Any other code gets the
        /// table's count, 5, and so sorts with CLOSED.
        /// </summary>
        public int StatusRank
        {
            get
            {
                switch (Job.Status)
                {
                    case "NEW": return 1;
                    case "IN_PROGRESS": return 2;
                    case "RESOLVED": return 3;
                    case "BLOCKED": return 4;
                    case "CLOSED": return 5;
                    default: return statusItemSource.Count;
                }
            }
        }

        public string Summary => Job?.Name ?? "";

        /// <summary>
        /// A job the user has hidden stays hidden whatever the search says. Otherwise a blank
        /// search shows it, and any other text is matched as a case-insensitive substring of the
        /// name, creator or assignees, so "pump" matches a job named "Pump Station 3".
        /// </summary>
        public void UpdateVisibility(string searchText, bool isVisibleByUser)
        {
            if (!isVisibleByUser)
            {
                Visible = false;
            }
            else
            {
                Visible = string.IsNullOrWhiteSpace(searchText) ||
                          Summary.ToUpperInvariant().Contains(searchText.ToUpperInvariant()) ||
                          (Job.Name ?? "").ToUpperInvariant().Contains(searchText.ToUpperInvariant()) ||
                          (CreatedBy?.Name ?? "").ToUpperInvariant().Contains(searchText.ToUpperInvariant()) ||
                          AssignedTo.ToUpperInvariant().Contains(searchText.ToUpperInvariant());
            }
        }
    }
}
