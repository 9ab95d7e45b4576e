// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
using System.Threading.Tasks;
using TDCAFAnalytics.Http;
using TDCAFAnalytics.Interface;
using TDCAFAnalytics.Platforms.wpf;

namespace TDCAFAnalytics
{
    public class AnalyticsContext
    {
        private readonly FileCache cache;

        public AnalyticsContext(FileCache cache, AnalyticsSyncClient syncClient, DeviceEventTracker eventTracker, int syncIntervalSeconds)
        {
            this.cache = cache;
        }

        public Task AddEventAsync(IEvent analyticsEvent)
        {
            return Task.Run(() => cache.Add(analyticsEvent));
        }
    }
}
