using System.Threading.Tasks;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the metrics collector.
    /// </summary>
    public interface IDatadogCollectorClient
    {
        /// <summary>
        /// aggregationKey lets the collector group related events together.
        /// </summary>
        Task SendEvent(string title, string text, string aggregationKey);

        /// <summary>
        /// Adds val to the set metric named statName.
        /// </summary>
        Task AddToSet(string statName, string val);
    }
}
