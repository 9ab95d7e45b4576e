// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TDCAFAnalytics.Interface;

namespace TDCAFAnalytics
{
    public class Event : IEvent
    {
        public string EventName { get; set; }

        public string GroupName { get; set; }

        public IDictionary<string, JToken> AdditionalProperties { get; set; }
    }
}
