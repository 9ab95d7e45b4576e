// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TDCAFAnalytics.Interface
{
    public interface IEvent
    {
        string EventName { get; }

        string GroupName { get; }

        IDictionary<string, JToken> AdditionalProperties { get; }
    }
}
