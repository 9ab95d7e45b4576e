/*
 * Wraps one pipeline together with its merge items and the one the user has selected.
 * HasInboxItems reports whether any merge item has the status "New", ignoring case, and is false
 * when MergeItems is null.
 */
using Fusion;
using System.Collections.Generic;
using System.Linq;
using FenraLor.Pipelines.API;
using System.Collections.Concurrent;
using Microsoft.Win32.TaskScheduler;

namespace Seltevel.Pipelines
{
    public class PipelineOverview : BindingSource
    {
        private readonly Pipeline pipeline;
        public List<MergeItem> PublishPendingMergeItems { get; set; } = new List<MergeItem>();

        /// <summary>
        /// Leaves the pipeline null, so Name also reads as null.
        /// </summary>
        public PipelineOverview()
        {
        }

        public PipelineOverview(Pipeline pipeline)
        {
            this.pipeline = pipeline;
        }

        public Pipeline Pipeline { get { return pipeline; } }

        public string Name { get { return pipeline?.Name; } }

        public bool HasInboxItems
        {
            get
            {
                return MergeItems?.Any(mm => "New".Equals(mm.Status, System.StringComparison.InvariantCultureIgnoreCase)) ?? false;
            }
        }

        public List<MergeItem> MergeItems { get; set; }

        private MergeItem activeMergeItem;
        public MergeItem ActiveMergeItem { get { return activeMergeItem; } set { SetValue(ref activeMergeItem, value, nameof(ActiveMergeItem)); } }
    }
}
