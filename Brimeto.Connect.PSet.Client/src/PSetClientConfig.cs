/*
 * Resolves the PSet service base URI for a region. GetServiceURIForRegion first looks the region
 * up in a static table keyed by environment, then by region. On a miss it falls back to the shared
 * RegionsConfig.Regions list, which must already be filled by
 * RegionsConfig.InitializeFromServerAsync. A null region fails before any lookup.
 */
using System;
using Brimeto.Connect.Client;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.Connect.Client.Common;

namespace Brimeto.Connect.PSet.Client
{
    /// <summary>
    /// Configuration for the PSetClient that resolves the service endpoint from the environment and region.
    /// </summary>
    public class PSetClientConfig : ClientConfig
    {
        /// <summary>
        /// Environment setting to target URIs map.
        /// </summary>
        private static readonly IDictionary<string, IDictionary<string, string>> EnvsAndRegionsToURI =
            new Dictionary<string, IDictionary<string, string>>
            {
                {
                    "PROD", new Dictionary<string, string>         {
                           { "us-east-1",  "https://pset-api.us-east-1.cloud.example/v1/"         },
                           { "eu-west-1",  "https://pset-api.eu-west-1.cloud.example/v1/"         },
                           { "ap-southeast-1",  "https://pset-api.ap-southeast-1.cloud.example/v1/" },
                       }
                },
                {
                    "STAGE", new Dictionary<string, string>         {
                           { "us-east-1",  "https://pset-api.us-east-1.stage.cloud.example/v1/"         },
                           { "us-west-2",  "https://pset-api.us-west-2.stage.cloud.example/v1/"         },
                           { "ap-southeast-1",  "https://pset-api.ap-southeast-1.stage.cloud.example/v1/" },
                       }
                }
            };

        /// <summary>
        /// This function maps the passed region to the PSet API endpoint.
        /// </summary>
        /// <returns>
        /// The PSet API endpoint for the based region
        /// </returns>
        public override Uri GetServiceURIForRegion(string region)
        {
            if (region == null)
            {
                throw new InvalidDataException("Service URI cannot be determined because the Region is not set.");
            }

            // A null or empty Environment is treated as PROD, and other values are upper-cased, so
            // "stage" finds the STAGE table. Region keys use the default case-sensitive comparer,
            // so they must match as written. For example, Environment "stage" with region
            // "us-west-2" hits the table, while an empty Environment with "us-west-2" finds no
            // PROD entry.
            if (EnvsAndRegionsToURI.TryGetValue(string.IsNullOrEmpty(Environment) ? "PROD" : Environment.ToUpper(), out var regionsToURI))
            {
                if (regionsToURI.TryGetValue(region, out var target))
                {
                    return new Uri(target);
                }
            }

            // Reached when the environment has no table or its table lacks the region.
            return GetServiceURIForProjectLocation(region);
        }


        private Uri GetServiceURIForProjectLocation(string location)
        {
            // An empty list throws just like a null one, so a missing initialization surfaces as
            // an InvalidOperationException rather than a lookup miss.
            if (RegionsConfig.Regions == null || RegionsConfig.Regions.Count() == 0)
            {
                throw new InvalidOperationException("RegionsConfig.Regions is null or not initialized. Call RegionsConfig.InitializeFromServerAsync to initialize regions.");
            }
            if (RegionsConfig.Regions.Any(d => d.Location == location))
            {
                // Location is compared exactly, and if several entries share a location, the first
                // one's PSetApi is returned.
                return RegionsConfig.Regions.First(d => d.Location == location).PSetApi;

            }
            
            // The location appears neither in the static table nor in RegionsConfig.
            throw new InvalidDataException(
                "Service URI cannot be determined because there is no corresponding service URI for the specified region.");
            
        }
    }
}
