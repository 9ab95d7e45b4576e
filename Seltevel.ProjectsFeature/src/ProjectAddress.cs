/*
 * Holds a project address as free text plus a list of coordinate pairs. With opt-in serialization,
 * only "text" and "geometry" reach JSON, and geometry carries the coordinates as JSON array text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Seltevel.ProjectsFeature
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ProjectAddress
    {
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
        [JsonProperty(PropertyName = "geometry")]
        public string Geometry
        {
            get
            {
                if (Coordinates != null)
                {
                    JArray geom = JArray.FromObject(Coordinates);
                    return geom.ToString();
                }
                else { return string.Empty; }
            }
            set
            {
                // A null or empty string clears the coordinates. Otherwise the text must parse as
                // a JSON array of number arrays, for example "[[1.5,2],[3,4]]".
                if (string.IsNullOrEmpty(value)) { Coordinates = null; return; }
                JArray jGeom = JArray.Parse(value);
                if (jGeom != null)
                {
                    Coordinates = jGeom.ToObject<IList<double[]>>();
                }
            }
        }
        public IList<double[]> Coordinates { get; set; }
    }
}
