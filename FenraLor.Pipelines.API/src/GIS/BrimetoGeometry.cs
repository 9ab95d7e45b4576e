/*
 * Plain geometry record pairing a type name and coordinates with a coordinate system id.
 */
namespace FenraLor.Pipelines.API.GIS
{
    public class BrimetoGeometry
    {
        public string Type { get; set; }

        public double[] Coordinates { get; set; }

        public string CoordinateSystemId { get; set; }
    }
}
