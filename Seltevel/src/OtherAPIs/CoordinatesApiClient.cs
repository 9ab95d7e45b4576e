/*
 * Wraps the coordinates REST service: each public method builds a route under the configured base
 * address, sends it and maps the JSON reply to model types. Every request uses a new HttpClient
 * with the bearer token read from the application state at that moment. Unfiltered library lists
 * of zones, datums and geoids are kept per route for the life of the instance; searches and
 * location queries always go to the service. Datum JSON is typed by its DatumType, both alone and
 * inside a coordinate system. Geodata files skip the JSON path and use HEAD and a conditional GET
 * directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Brimeto.Coordinates.Model;
using Newtonsoft.Json.Linq;
using Seltevel.Common;
using Seltevel.Utils;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// jsonSerializerUtility, passed to the base class, is what Send uses to write request bodies.
    /// </summary>
    public class CoordinatesApiClient : TPaasAPIClient, ICoordinatesApiClient
    {
        private readonly string baseUrl;
        private readonly ILogger log;
        private readonly IApplicationState applicationState;
        /// <summary>
        /// Keyed by route ("zones", "datums", "geoids"). The values are the List&lt;T&gt; read for
        /// that route, which GetLibrary casts back. Entries never expire and are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> library = new ConcurrentDictionary<string, object>();

        public CoordinatesApiClient(IJsonSerializerUtility jsonSerializerUtility, ILogger logger, IApplicationState applicationState) : base(jsonSerializerUtility)
        {
            log = logger;
            baseUrl = Config.CoordinatesAPI;
            this.applicationState = applicationState;
        }

        public Task<IEnumerable<ZoneInfo>> ListZonesAsync(string searchText = null, double? latitude = null, double? longitude = null)
        {
            return GetLibrary<ZoneInfo>("zones", searchText, latitude, longitude);
        }

        public Task<IEnumerable<DatumX>> ListDatumsAsync(string searchText = null, double? latitude = null, double? longitude = null)
        {
            return GetLibrary<DatumX>("datums", searchText, latitude, longitude);
        }

        public Task<IEnumerable<GeoidX>> ListGeoidsAsync(string searchText = null, double? latitude = null, double? longitude = null)
        {
            return GetLibrary<GeoidX>("geoids", searchText, latitude, longitude);
        }

        /// <summary>
        /// Same as the first overload with no search text. With both coordinates null, it returns
        /// the cached full list.
        /// </summary>
        public Task<IEnumerable<GeoidX>> ListGeoidsAsync(double? latitude, double? longitude)
        {
            return GetLibrary<GeoidX>("geoids", null, latitude, longitude);
        }

        public async Task<DatumInfo> GetDatumAsync(DatumX datum)
        {
            // The library entry supplies only the id; the full definition is fetched and typed by
            // Datum.
            return Datum(await Send(HttpMethod.Get, "datums/" + datum.DatumSystemId, null).ConfigureAwait(false));
        }

        /// <summary>
        /// Reads a datum of the service as the kind its DatumType names.
        /// </summary>
        private static DatumInfo Datum(JToken json)
        {
            // DatumType arrives as an integer. A missing property becomes null through the
            // nullable casts and falls to the default case, as does any unlisted value.
            switch ((DatumType?)(int?)json["DatumType"])
            {
                case DatumType.Molodensky:
                    return json.ToObject<MolodenskyDatumInfo>();
                case DatumType.SevenParameter:
                    return json.ToObject<SevenParameterDatumInfo>();
                case DatumType.GridDatum:
                    return json.ToObject<GridDatumInfo>();
                case DatumType.RtcmDatum:
                    return json.ToObject<RtcmDatumInfo>();
                default:
                    return json.ToObject<DatumInfo>();
            }
        }

        public async Task<IEnumerable<CoordinateSystem>> SearchAsync(string searchText, double? latitude, double? longitude, CancellationToken cancellationToken)
        {
            // This is the only method that passes a cancellation token through. Each element is
            // read with CoordinateSystem so embedded datums get their specific type, and the list
            // is built before returning.
            var json = await Send(HttpMethod.Get, "coordinatesystems" + Query(searchText, latitude, longitude), null, cancellationToken).ConfigureAwait(false);
            return json.Select(CoordinateSystem).ToList();
        }

        public Task<IEnumerable<CoordinateSystem>> SearchCoordinateSystemsAsync(double? latitude, double? longitude)
        {
            return SearchAsync(null, latitude, longitude, CancellationToken.None);
        }

        public async Task<CoordinateSystemWithCSIB> CreateAsync(CoordinateSystem coordinateSystem)
        {
            var body = JToken.FromObject(coordinateSystem);
            // Files is replaced by an object whose property names are the FirstName of each key,
            // in place of the default serialization of the dictionary.
            body["Files"] = JObject.FromObject(coordinateSystem.Files.ToDictionary(file => file.Key.FirstName(), file => file.Value));
            var json = await Send(HttpMethod.Post, "coordinatesystems", body).ConfigureAwait(false);
            return json.ToObject<CoordinateSystemWithCSIB>();
        }

        public async Task<CoordinateSystem> ImportFromJXLDocAsync(string jxl)
        {
            var json = await Send(HttpMethod.Post, "coordinatesystems/imports/jxl", new JObject(new JProperty("jxl", jxl))).ConfigureAwait(false);
            return CoordinateSystem(json);
        }

        private static CoordinateSystem CoordinateSystem(JToken json)
        {
            var coordinateSystem = json.ToObject<CoordinateSystem>();
            // ToObject alone yields a plain DatumInfo, so the embedded datum is read again by its
            // DatumType. If DatumInfo is missing or not an object, the value ToObject set is kept.
            if (json["DatumInfo"] is JObject datum)
            {
                coordinateSystem.DatumInfo = Datum(datum);
            }
            return coordinateSystem;
        }

        public async Task<XDocument> GetCoordinateJxlFromID(string csib64)
        {
            var json = await Send(HttpMethod.Post, "coordinatesystems/exports/jxl", new JObject(new JProperty("csib", csib64))).ConfigureAwait(false);
            // The reply wraps the JobXML text in a jxl property; if that property is absent,
            // XDocument.Parse receives null and throws.
            return XDocument.Parse((string)json["jxl"]);
        }

        public async Task<double> GetScaleFactorAsync(string coordinateSystemId, LLH llh)
        {
            var json = await Send(HttpMethod.Post, $"coordinatesystems/{coordinateSystemId}/scalefactor", JToken.FromObject(llh)).ConfigureAwait(false);
            // The explicit cast throws if the reply has no scaleFactor.
            return (double)json["scaleFactor"];
        }

        public async Task<NEE> GetNEEAsync(string coordinateSystemId, NEEType type, LLH llh)
        {
            // The type goes in the query string as its FirstName; the location goes in the JSON
            // body.
            var json = await Send(HttpMethod.Post, $"coordinatesystems/{coordinateSystemId}/nee?type={type.FirstName()}", JToken.FromObject(llh)).ConfigureAwait(false);
            return json.ToObject<NEE>();
        }

        public async Task<LLH> GetLLHAsync(string coordinateSystemId, LLHType type, NEE nee)
        {
            var json = await Send(HttpMethod.Post, $"coordinatesystems/{coordinateSystemId}/llh?type={type.FirstName()}", JToken.FromObject(nee)).ConfigureAwait(false);
            return json.ToObject<LLH>();
        }

        public async Task<ReferenceFrame> GetReferenceFrame(string referenceFrameId)
        {
            try
            {
                // Only HTTP failures give null with a warning; this includes non-success replies,
                // which Send turns into HttpRequestException. JSON errors still propagate.
                return (await Send(HttpMethod.Get, "referenceframes/" + referenceFrameId, null).ConfigureAwait(false)).ToObject<ReferenceFrame>();
            }
            catch (HttpRequestException ex)
            {
                log.Warn("Reference frame " + referenceFrameId + " could not be read", ex);
                return null;
            }
        }

        public async Task<long> GetGeodataFileSizeAsync(string fileName)
        {
            // This skips Send, because a HEAD reply has no JSON body and a failure should give 0
            // instead of throwing.
            using (var client = HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Head, Uri("geodata/" + System.Uri.EscapeDataString(fileName))))
            {
                var response = await client.SendAsync(request).ConfigureAwait(false);
                // A non-success reply and a reply without Content-Length both give 0, so 0 stands
                // for either case.
                return response.IsSuccessStatusCode ? response.Content.Headers.ContentLength ?? 0 : 0;
            }
        }

        public async Task DownloadGeodataFileAsync(string fileName, string localPath, DateTime? localFileTime = null)
        {
            using (var client = HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Get, Uri("geodata/" + System.Uri.EscapeDataString(fileName))))
            {
                if (localFileTime.HasValue)
                {
                    // With a local time set, the service may answer 304 Not Modified, in which
                    // case nothing is written.
                    request.Headers.IfModifiedSince = localFileTime.Value;
                }

                var response = await client.SendAsync(request).ConfigureAwait(false);
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    return;
                }

                // Any other failure throws before the file is touched, so an existing local copy
                // survives a failed download.
                response.EnsureSuccessStatusCode();
                // Creates the parent folder if needed; the file is then created or overwritten in
                // full.
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                using (var file = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    await response.Content.CopyToAsync(file).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Gets a list of the library; the whole list (no search) is read once and kept.
        /// </summary>
        private async Task<IEnumerable<T>> GetLibrary<T>(string route, string searchText, double? latitude, double? longitude)
        {
            // An empty query means an unfiltered request, the only kind that is cached. Example:
            // GetLibrary<ZoneInfo>("zones", null, 5.0, null) gives an empty query, because both
            // coordinates are needed, and so returns the cached full list.
            var query = Query(searchText, latitude, longitude);
            if (query.Length == 0 && library.TryGetValue(route, out var cached))
            {
                return (IEnumerable<T>)cached;
            }

            // Two concurrent first calls can both fetch the list; the later write replaces the
            // earlier list in the cache.
            var items = (await Send(HttpMethod.Get, route + query, null).ConfigureAwait(false)).ToObject<List<T>>();
            if (query.Length == 0)
            {
                library[route] = items;
            }
            return items;
        }

        private static string Query(string searchText, double? latitude, double? longitude)
        {
            var parameters = new List<string>();
            if (!string.IsNullOrEmpty(searchText))
            {
                parameters.Add("search=" + System.Uri.EscapeDataString(searchText));
            }
            if (latitude.HasValue && longitude.HasValue)
            {
                // Invariant formatting keeps a dot as the decimal point, e.g. lat=52.1&lon=4.3, in
                // any locale.
                parameters.Add(FormattableString.Invariant($"lat={latitude.Value}&lon={longitude.Value}"));
            }
            // Example: Query("rd new", 52.1, 4.3) gives ?search=rd%20new&lat=52.1&lon=4.3. With no
            // inputs the result is an empty string.
            return parameters.Any() ? "?" + string.Join("&", parameters) : string.Empty;
        }

        private async Task<JToken> Send(HttpMethod method, string route, JToken body, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var client = HttpClient())
            using (var request = new HttpRequestMessage(method, Uri(route)))
            {
                if (body != null)
                {
                    request.Content = new StringContent(jsonSerializerUtility.SerializeObject(body), Encoding.UTF8, "application/json");
                }

                var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // The body is read before the status check so the error log can include the
                // service's reply.
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    log.Error($"Coordinates service {method} {route}: {response.StatusCode} {content}");
                    // The thrown message holds only the status code and route; the reply text goes
                    // only to the log.
                    throw new HttpRequestException($"The coordinates service answered {(int)response.StatusCode} to {method} {route}");
                }
                // A successful reply must be JSON; an empty body makes JToken.Parse throw.
                return JToken.Parse(content);
            }
        }

        private Uri Uri(string route)
        {
            // Trailing slashes of the base are trimmed, so a base with or without a final '/'
            // joins "zones" with exactly one slash.
            return new Uri(baseUrl.TrimEnd('/') + "/" + route);
        }

        private HttpClient HttpClient()
        {
            // A new client is made for each request and disposed by the caller's using, so no
            // headers are shared between calls.
            var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
            // The token is read for each request, so it follows the latest sign-in or refresh.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", applicationState.TIDAuthToken);
            return client;
        }
    }
}
