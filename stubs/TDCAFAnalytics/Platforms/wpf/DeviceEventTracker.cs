// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
using System.Windows;

namespace TDCAFAnalytics.Platforms.wpf
{
    public class DeviceEventTracker
    {
        public DeviceEventTracker(SystemInfo systemInfo, AutoTrackingOptions options, Application application)
        {
        }
    }
}
