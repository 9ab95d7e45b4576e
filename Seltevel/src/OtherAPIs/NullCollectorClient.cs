/*
 * Implements the Datadog collector interface with methods that do nothing and return already
 * completed tasks, so callers can await them without any network traffic.
 */
using System.Threading.Tasks;
using Seltevel.Common;
using Seltevel.Utils;
using Newtonsoft.Json.Linq;


namespace Seltevel.OtherAPIs
{
    public class NullCollectorClient : IDatadogCollectorClient
    {
        private readonly ILogger log;

        public NullCollectorClient(ILogger logger)
        {
            this.log = logger;
        }

        public Task SendEvent(string title, string text, string aggregationKey)
        {
            return Task.FromResult(0);
        }

        public Task AddToSet(string statName, string val)
        {
            return Task.FromResult(0);
        }
    }
}
