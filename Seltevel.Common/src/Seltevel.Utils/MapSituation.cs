namespace Seltevel.Utils
{
    /// <summary>
    /// Where a map looks: its centre and bounding box (longitude, latitude) and its zoom level.
    /// </summary>
    public class MapSituation
    {
        public double[] Center { get; set; }

        public double ZoomLevel { get; set; }

        public double[] BBox { get; set; }
    }
}
