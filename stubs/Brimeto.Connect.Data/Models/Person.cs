// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Brimeto.Connect.Data.Models
{
    public class Person : Principal
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public string Role { get; set; }

        public string Status { get; set; }

        public string ThumbnailUrl { get; set; }

        public System.DateTimeOffset? Deleted { get; set; }

        public IDictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
    }
}
