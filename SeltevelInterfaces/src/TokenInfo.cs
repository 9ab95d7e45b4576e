/*
 * Holds the three token strings passed to SetTokens and GetTokens, each serialized as a data
 * member.
 */
using System.Runtime.Serialization;

namespace SeltevelInterfaces
{
    [DataContract]
    public class TokenInfo
    {
        [DataMember]
        public string ConnectAccessToken { get; set; }

        [DataMember]
        public string ConnectIdToken { get; set; }

        [DataMember]
        public string TidToken { get; set; }
    }
}
