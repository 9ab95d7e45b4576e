/*
 * Holds one keyed group of job list items for a collapsible list. The header shows the key with
 * the number of visible jobs, and the expanded flag raises change notices through SetValue.
 */
namespace Seltevel.Jobs
{
    using System.Collections.Generic;
    using System.Linq;

    using Fusion;

    public class JobListGroup : BindingSource
    {
        private bool isExpanded;

        public JobListGroup()
        {
        }

        public string Key { get; set; }

        public string Header
        {
            get
            {
                // Counted again on each read. For example, key "X" with three jobs, two of them
                // visible, gives "X (2)".
                return string.Format("{0} ({1})", Key, this.Jobs.Count(item => item.Visible));
            }
        }

        public IEnumerable<JobListItem> Jobs { get; set; }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                SetValue(ref isExpanded, value, nameof(IsExpanded));
            }
        }
    }
}
