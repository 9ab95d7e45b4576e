using System.Collections.Generic;
using FenraLor.Pipelines.API;
using Fusion.Formatting;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The tallying options and the tally's joints that "Seltevel.TallyingOptionsView" edits.
    /// </summary>
    public class TallyingOptionsViewParam
    {
        /// <summary>
        /// The view model edits this object in place, so its setters need it non-null.
        /// </summary>
        public TallyingOptionsX Options { get; set; }

        public IList<Joint> Joints { get; set; }

        public IQuantityFormatter DistanceFormatter { get; set; }
    }
}
