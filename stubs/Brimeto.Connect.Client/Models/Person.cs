// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Brimeto.Connect.Client.Models
{
    public class Person
    {
        public string Identifier { get; set; }

        public string Email { get; set; }

        public string Role { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public IDictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
    }
}
