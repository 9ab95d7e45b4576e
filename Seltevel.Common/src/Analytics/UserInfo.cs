using Newtonsoft.Json.Linq;

namespace Seltevel.Common.Analytics
{
    /// <summary>
    /// USER_INFO event in the USER_DETAILS group. The keys are seeded in the constructor.
    /// </summary>
    class UserInfo : Analytics
    {
        public UserInfo() : base("USER_INFO", "USER_DETAILS")
        {
            //Initially set the city, country and internal user property values to empty strings
            //so that data can be found under these attributes for the specified record in the Analytics database
            AdditionalProperties.Add("city", (JToken)string.Empty);
            AdditionalProperties.Add("country", (JToken)string.Empty);
            AdditionalProperties.Add("internal user", (JToken)string.Empty);
        }

        public string City { set => AdditionalProperties["city"] = value; }
        public string Country { set => AdditionalProperties["country"] = value; }
        /// <summary>
        /// Stores a JSON boolean, so "internal user" changes from its empty-string placeholder to a
        /// bool.
        /// </summary>
        public bool InternalUser { set => AdditionalProperties["internal user"] = value; }

    }
}
