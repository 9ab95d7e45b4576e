/*
 * Extends the service's cover computation options with two local file paths that the setup screens
 * keep. JsonIgnore keeps both paths out of the serialized options, so only the inherited fields
 * are sent.
 */
using FenraLor.Pipelines.API;
using Newtonsoft.Json;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The pipeline's cover computation options with the local paths of their files; the paths are not sent to the service.
    /// </summary>
    public class ComputeCoverOptionsX : ComputeCoverOptions
    {
        /// <summary>
        /// Copies each inherited option from the given object one field at a time; both local paths
        /// stay null until a caller sets them.
        /// </summary>
        public ComputeCoverOptionsX(ComputeCoverOptions options)
        {
            ComputeCover = options.ComputeCover;
            CoverDepthAttributeName = options.CoverDepthAttributeName;
            Method = options.Method;
            SurfaceModelFileName = options.SurfaceModelFileName;
            MinimumCoverDefinitionMethod = options.MinimumCoverDefinitionMethod;
            MinimumPipeCover = options.MinimumPipeCover;
            MinimumCoverDefinitionFile = options.MinimumCoverDefinitionFile;
            UseLastMeasuredGroundPoint = options.UseLastMeasuredGroundPoint;
            GroundPointCode = options.GroundPointCode;
            MaximumPipelineToGroundPointDistance = options.MaximumPipelineToGroundPointDistance;
        }

        [JsonIgnore]
        public string CoverFilePath { get; set; }

        [JsonIgnore]
        public string SurfaceFilePath { get; set; }
    }
}
