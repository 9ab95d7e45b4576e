/*
 * Root settings object grouping six option sets; each group is a reference property that stays
 * null until assigned, so a reader should test it before reading its fields.
 */
namespace FenraLor.Pipelines.API
{
    public class Options
    {
        public TallyingOptions TallyingOptions { get; set; }

        public MappingOptions MappingOptions { get; set; }

        public ExclusionZoneOptions ExclusionZoneOptions { get; set; }

        public ComputeCoverOptions ComputeCoverOptions { get; set; }

        public AttributeLinkingOptions AttributeLinkingOptions { get; set; }

        public AlignmentOptions AlignmentOptions { get; set; }
    }
}
