/*
 * GeoJSON-style feature whose Type is always "Feature", carrying a point geometry, a second
 * geometry in LocalLLH and an open property bag.
 */
using System.Collections.Generic;

namespace FenraLor.Pipelines.API.GIS
{
    public class PipelineFeature
    {
        public string Type => "Feature";
        public GeojsonPointGeometry Geometry { get; set; }
        public BrimetoGeometry LocalLLH { get; set; }
        public IDictionary<string, object> Properties { get; set; }
    }
}
