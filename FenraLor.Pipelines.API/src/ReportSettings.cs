/*
 * Report display settings: an hour offset from UTC that defaults to 0 because it is not nullable,
 * plus unit, stationing and text fields kept as strings.
 */
namespace FenraLor.Pipelines.API
{
    public class ReportSettings
    {
        public double HoursOffsetFromUtc { get; set; }
        
        public string AngleUnits { get; set; }

        public string DistanceUnits { get; set; }

        public string StationingFormat { get; set; }

        public string StationIndexIncrement { get; set; }

        public string Description { get; set; }

        public string JobNote { get; set; }

        public string Operator { get; set; }

        public string Reference { get; set; }
    }
}
