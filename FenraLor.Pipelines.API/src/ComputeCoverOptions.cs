/*
 * Data holder for the cover computation group of Options; the chosen ComputeCoverMethod and
 * MinimumCoverDefinitionMethod sit beside the inputs they may draw on, such as a surface model
 * file, a fixed minimum depth, a definition file or ground point settings.
 */
namespace FenraLor.Pipelines.API
{
    public class ComputeCoverOptions
    {
        public bool? ComputeCover { get; set; }

        public string CoverDepthAttributeName { get; set; }

        public ComputeCoverMethod? Method { get; set; }

        public string SurfaceModelFileName { get; set; }

        public MinimumCoverDefinitionMethod? MinimumCoverDefinitionMethod { get; set; }

        public double? MinimumPipeCover { get; set; }

        public string MinimumCoverDefinitionFile { get; set; }

        public bool? UseLastMeasuredGroundPoint { get; set; }

        public string GroundPointCode { get; set; }

        public double? MaximumPipelineToGroundPointDistance { get; set; }
    }
}
