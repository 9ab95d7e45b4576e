/*
 * Plain data holder with no behaviour for the alignment group of Options; value-typed settings are
 * nullable so each can be left unset, and files are named only by string.
 */
namespace FenraLor.Pipelines.API
{
    public class AlignmentOptions
    {
        public bool? UseAlignment { get; set; }

        public string AlignmentFileName { get; set; }

        public CorridorLimits? CorridorLimits { get; set; }

        public double? CorridorWidthLeft { get; set; }

        public double? CorridorWidthRight { get; set; }

        public string CorridorLimitsPolygonFileName { get; set; }

        public bool? UseSlopeStationing { get; set; }

        public DisplayColors? DisplayColor { get; set; }
    }
}
