/*
 * Base for analytics records: subclasses pass an event name and group to the protected constructor
 * and fill AdditionalProperties, and Event builds a new Event object from all three on every read.
 */
namespace Seltevel.Common.Analytics
{
    using System.Collections.Generic;    
    using TDCAFAnalytics;
    using TDCAFAnalytics.Interface;
    using Newtonsoft.Json.Linq;

    internal class Analytics : IAnalytics

    {
        protected readonly string EventName;

        protected readonly string GroupName;

        /// <summary>
        /// Built fresh on every read, so it reflects whatever properties were added up to that
        /// moment.
        /// </summary>
        public IEvent Event => new Event { EventName = this.EventName, GroupName = this.GroupName, AdditionalProperties = this.AdditionalProperties };

        public IDictionary<string, JToken> AdditionalProperties { get; protected set; } = new Dictionary<string, JToken>();

        protected Analytics(string eventName, string groupName)
        {
            this.EventName = eventName;
            this.GroupName = groupName;
        }
    }
}
