/*
 * Builds a map tile URL template from the configured tiles endpoint and API key, without sending
 * any request.
 */
using Seltevel.Common;
using Seltevel.Utils;

namespace Seltevel.OtherAPIs
{
    public class BrimetoMapsClient : TPaasAPIClient, IBrimetoMapsClient
    {
        private readonly string baseUrl;
        public BrimetoMapsClient(ILogger logger, IJsonSerializerUtility jsonSerializerUtility) : base(jsonSerializerUtility)
        {
            baseUrl = Config.BrimetoMapsTilesAPI;
        }

        public string GetMapTileUri()
        {
            // The ${x}, ${y} and ${z} markers stay literal text because the string is not
            // interpolated.
            return baseUrl + "?x=${x}&y=${y}&z=${z}&dataset=Current&authtoken=" + Config.BrimetoMapsApiKey;
        }
    }   
}
