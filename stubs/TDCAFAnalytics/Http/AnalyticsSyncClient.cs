// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
using System;

namespace TDCAFAnalytics.Http
{
    public class AnalyticsSyncClient
    {
        public AnalyticsSyncClient(Uri serviceUri, string apiKey, string applicationName, TDCAFHttpClient httpClient)
        {
        }
    }
}
