using System.Threading.Tasks;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the service that places the computer from its IP address.
    /// </summary>
    public interface IGeoIPClient
    {
        /// <summary>
        /// Takes no address; it locates the computer running this code.
        /// </summary>
        Task<GeoLocation> GetAmbientLocation();
    }
}
