namespace FenraLor.Pipelines.API.GIS
{
    /// <summary>
    /// Type has no setter; every instance reports "Point" regardless of Coordinates.
    /// </summary>
    public class GeojsonPointGeometry
    {
        /// <summary>
        /// GeoJSON point.
        /// </summary>
        public string Type => "Point";
        /// <summary>
        /// GeoJSON coordinate array [lat, lon, elev]
        /// </summary>
        public double[] Coordinates { get; set; }
    }
}
