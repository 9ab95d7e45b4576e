namespace Seltevel.Utils
{
    using System;

    /// <summary>
    /// The base of the clients of the Brimeto platform services, which take the sign-in token where the service is on the platform's gateway.
    /// </summary>
    public abstract class TPaasAPIClient
    {
        protected readonly IJsonSerializerUtility jsonSerializerUtility;

        protected TPaasAPIClient(IJsonSerializerUtility jsonSerializerUtility)
        {
            this.jsonSerializerUtility = jsonSerializerUtility;
        }

        /// <summary>
        /// Determines whether the URL is on the platform's gateway (its host names "tpaas"), whose services ask for the bearer token.
        /// </summary>
        protected bool IsTPaaSUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Host.IndexOf("tpaas", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
