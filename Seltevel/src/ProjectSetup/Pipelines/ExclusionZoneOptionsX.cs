using FenraLor.Pipelines.API;
using Newtonsoft.Json;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The pipeline's exclusion zone options with the local path of the zone file; the path is not sent to the service.
    /// </summary>
    public class ExclusionZoneOptionsX : ExclusionZoneOptions
    {
        /// <summary>
        /// Copies every option of the service object one by one, so an option added to
        /// ExclusionZoneOptions is lost unless it is also copied here.
        /// </summary>
        public ExclusionZoneOptionsX(ExclusionZoneOptions options)
        {
            UseExclusionZone = options.UseExclusionZone;
            ExclusionZoneFile = options.ExclusionZoneFile;
            DisplayColor = options.DisplayColor;
            RecordZoneEntryAndExit = options.RecordZoneEntryAndExit;
        }

        /// <summary>
        /// JsonIgnore keeps the local path out of the serialized options.
        /// </summary>
        [JsonIgnore]
        public string ExclusionZoneFilePath { get; set; }
    }
}
