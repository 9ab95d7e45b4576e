// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
namespace TDCAFAnalytics
{
    public class AutoTrackingOptions
    {
        public bool ShouldTrackIp { get; set; }

        public bool ShouldTrackSession { get; set; }
    }
}
