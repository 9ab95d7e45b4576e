/*
 * Bundles the alignment, cover and exclusion zone options with the formatter for distances, so the
 * pipeline options view gets all of them as one object.
 */
using System.Collections.Generic;
using Fusion.Formatting;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The options "Pipelines.PipelineOptionsView" edits, in the pipeline's distance units.
    /// </summary>
    public class PipelineOptionsViewParameter
    {
        public AlignmentOptionsX AlignmentOptions { get; set; }

        public ComputeCoverOptionsX ComputeCoverOptions { get; set; }

        public ExclusionZoneOptionsX ExclusionZoneOptions { get; set; }

        public IQuantityFormatter DistanceFormatter { get; set; }

        public IDictionary<string, string> FeatureCodes { get; set; }
    }
}
