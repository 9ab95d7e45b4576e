/*
 * Builds POST requests that subscribe to a definition, a library, one pset, or all psets of a
 * link, plus the response they deserialize into. Each request marks its identifiers JsonIgnore, so
 * none go into the body; they are URI-escaped into the relative path instead. Validate rejects
 * null or empty identifiers with a named error before Uri.EscapeDataString would throw on a null
 * while URI is built.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;



namespace Brimeto.Connect.PSet.Client
{
    /// <summary>
    /// Every field, ExpiresAt included, is kept as the raw JSON string, with no parsing or
    /// conversion here.
    /// </summary>
    public class SubscribeToResponse : PSetModel
    {
        [JsonProperty(PropertyName = "accessKeyId")]
        public string AccessKeyId { get; set; }

        [JsonProperty(PropertyName = "secretKey")]
        public string SecretKey { get; set; }

        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        [JsonProperty(PropertyName = "sessionToken")]
        public string SessionToken { get; set; }

        [JsonProperty(PropertyName = "topic")]
        public string Topic { get; set; }

        [JsonProperty(PropertyName = "expiresAt")]
        public string ExpiresAt { get; set; }
    }

    public class SubscribeToDefinitionRequest : PSetRequest
    {
        [JsonIgnore]
        public string LibraryId { get; set; }

        [JsonIgnore]
        public string DefinitionId { get; set; }

        [JsonIgnore]
        public override string URI { get { return "libs/" + Uri.EscapeDataString(LibraryId) + "/defs/" + Uri.EscapeDataString(DefinitionId) + "/subscribe"; } }

        [JsonIgnore]
        public override HttpMethod Method { get { return HttpMethod.Post; } }

        public override void Validate()
        {
            // Base checks run first, then each identifier must be non-null and non-empty.
            base.Validate();

            ThrowIfPropertyIsNullOrEmpty(LibraryId, "LibraryId");
            ThrowIfPropertyIsNullOrEmpty(DefinitionId, "DefinitionId");
        }
    }

    public class SubscribeToLibraryRequest : PSetRequest
    {
        [JsonIgnore]
        public string LibraryId { get; set; }

        [JsonIgnore]
        public override string URI { get { return "libs/" + Uri.EscapeDataString(LibraryId) + "/subscribe"; } }

        [JsonIgnore]
        public override HttpMethod Method { get { return HttpMethod.Post; } }

        public override void Validate()
        {
            base.Validate();

            ThrowIfPropertyIsNullOrEmpty(LibraryId, "LibraryId");
        }
    }

    public class SubscribeToPSetRequest : PSetRequest
    {
        [JsonIgnore]
        public string LibraryId { get; set; }

        [JsonIgnore]
        public string DefinitionId { get; set; }

        [JsonIgnore]
        public string Link { get; set; }

        [JsonIgnore]
        public override string URI { get { return "psets/" + Uri.EscapeDataString(Link) + "/" + Uri.EscapeDataString(LibraryId) + "/" + Uri.EscapeDataString(DefinitionId) + "/subscribe"; } }

        [JsonIgnore]
        public override HttpMethod Method { get { return HttpMethod.Post; } }

        public override void Validate()
        {
            base.Validate();

            ThrowIfPropertyIsNullOrEmpty(LibraryId, "LibraryId");
            ThrowIfPropertyIsNullOrEmpty(DefinitionId, "DefinitionId");
            ThrowIfPropertyIsNullOrEmpty(Link, "Link");
        }
    }

    public class SubscribeToPSetsOfLinkRequest : PSetRequest
    {
        [JsonIgnore]
        public string Link { get; set; }

        /// <summary>
        /// Only the link selects the target here, so all psets under it are covered by one call.
        /// </summary>
        [JsonIgnore]
        public override string URI { get { return "psets/" + Uri.EscapeDataString(Link) + "/subscribe"; } }

        [JsonIgnore]
        public override HttpMethod Method { get { return HttpMethod.Post; } }

        public override void Validate()
        {
            base.Validate();

            ThrowIfPropertyIsNullOrEmpty(Link, "Link");
        }
    }
}
