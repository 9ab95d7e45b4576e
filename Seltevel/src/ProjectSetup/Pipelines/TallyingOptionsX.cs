using System.Collections.Generic;
using FenraLor.Pipelines.API;
using Newtonsoft.Json;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The pipeline's tallying options with what the setup screens keep beside them; the extras are not sent to the service.
    /// </summary>
    public class TallyingOptionsX : TallyingOptions
    {
        public TallyingOptionsX()
        {
        }

        /// <summary>
        /// Copies the service option fields one by one. The JSON-ignored extras keep their
        /// defaults.
        /// </summary>
        public TallyingOptionsX(TallyingOptions options)
        {
            InitialTallyFileName = options.InitialTallyFileName;
            ColumnHeaders = options.ColumnHeaders;
            UniqueIdColumn = options.UniqueIdColumn;
            LengthColumn = options.LengthColumn;
            MinimumPupLengthMeters = options.MinimumPupLengthMeters;
            MillManifestFileName = options.MillManifestFileName;
            DoManifestCheck = options.DoManifestCheck;
        }

        /// <summary>
        /// JsonIgnore keeps these setup-only values out of the serialized options.
        /// </summary>
        [JsonIgnore]
        public bool IsNewPipeline { get; set; }

        [JsonIgnore]
        public bool HasJointMappings { get; set; }

        [JsonIgnore]
        public string MillManifestPath { get; set; }

        [JsonIgnore]
        public IList<Joint> TallyFileContent { get; set; }
    }
}
