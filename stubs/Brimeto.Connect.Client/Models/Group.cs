// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System.Collections.Generic;

namespace Brimeto.Connect.Client.Models
{
    public class Group
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public List<string> MemberIdentifiers { get; set; } = new List<string>();
    }
}
