using FenraLor.Pipelines.API;
using Newtonsoft.Json;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The pipeline's alignment options with the local paths of their files; the paths are not sent to the service.
    /// </summary>
    public class AlignmentOptionsX : AlignmentOptions
    {
        /// <summary>
        /// Copies every option of the service object one by one, so an option added to
        /// AlignmentOptions is lost unless it is also copied here.
        /// </summary>
        public AlignmentOptionsX(AlignmentOptions options)
        {
            UseAlignment = options.UseAlignment;
            AlignmentFileName = options.AlignmentFileName;
            CorridorLimits = options.CorridorLimits;
            CorridorWidthLeft = options.CorridorWidthLeft;
            CorridorWidthRight = options.CorridorWidthRight;
            CorridorLimitsPolygonFileName = options.CorridorLimitsPolygonFileName;
            UseSlopeStationing = options.UseSlopeStationing;
            DisplayColor = options.DisplayColor;
        }

        /// <summary>
        /// Local paths carry JsonIgnore, so they never reach the serialized options.
        /// </summary>
        [JsonIgnore]
        public string AlignmentFilePath { get; set; }

        [JsonIgnore]
        public string CorridorFilePath { get; set; }
    }
}
