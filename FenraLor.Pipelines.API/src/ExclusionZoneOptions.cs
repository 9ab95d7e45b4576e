/*
 * Exclusion zone settings for Options: a zone file, a display colour and nullable on/off switches.
 */
namespace FenraLor.Pipelines.API
{
    public class ExclusionZoneOptions
    {
        public bool? UseExclusionZone { get; set; }

        public string ExclusionZoneFile { get; set; }

        public DisplayColors? DisplayColor { get; set; }

        public bool? RecordZoneEntryAndExit { get; set; }
    }
}
