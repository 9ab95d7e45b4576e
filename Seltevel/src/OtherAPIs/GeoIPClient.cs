/*
 * Asks the GeoIP service for an approximate location and maps the 'geoip' object of the JSON reply
 * onto GeoLocation. This method has no try/catch, so network and parsing exceptions reach the
 * caller. A non-success status yields null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Seltevel.Common;
using Seltevel.Utils;
using Newtonsoft.Json.Linq;


namespace Seltevel.OtherAPIs
{
    public class GeoIPClient : TPaasAPIClient, IGeoIPClient
    {
        private readonly string baseUrl;
        private readonly IApplicationState applicationState;

        public GeoIPClient(ILogger logger, IJsonSerializerUtility jsonSerializerUtility, IApplicationState applicationState) :base(jsonSerializerUtility)
        {
            this.applicationState = applicationState;
            baseUrl = Config.GeoIPAPI;
        }

        public async Task<GeoLocation> GetAmbientLocation()
        {
            using (HttpClient client = new HttpClient())
            {
                // The bearer token is added only for URLs that the base class treats as TPaaS.
                if (IsTPaaSUrl(baseUrl))
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", applicationState?.TIDAuthToken);

                client.DefaultRequestHeaders.Accept.ParseAdd("application/json");

                var baseAddress = new Uri(baseUrl + "/geoip");
                using (var request = new HttpRequestMessage(HttpMethod.Get, baseAddress))
                {
                    var response = await client.SendAsync(request).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var result = JObject.Parse(responseString);
                        // Expects a top-level 'geoip' object. Json.NET matches its fields to
                        // properties ignoring case, so 'country_code' fills Country_code.
                        return result.SelectToken("geoip").ToObject<GeoLocation>();
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Data holder filled by deserialization. Latitude and Longitude stay 0 when the reply omits
    /// them.
    /// </summary>
    public class GeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Region { get; set; }
        public string Country_code { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
    }

    
}
