using MapControl;
using Seltevel.OtherAPIs;

namespace Seltevel.Map
{
    /// <summary>
    /// The map's background tiles, from the Brimeto Maps tile service.
    /// </summary>
    public class BrimetoMapsTileLayer : MapTileLayer
    {
        public BrimetoMapsTileLayer(IBrimetoMapsClient mapsClient)
        {
            // Turns each "${name}" placeholder of the service's template into the "{name}" form
            // that UriFormat takes; other text is kept.
            UriFormat = mapsClient.GetMapTileUri().Replace("${", "{");
        }
    }
}
