// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;

namespace Brimeto.Connect.Data.Models
{
    public class Group : Principal
    {
        public string Name { get; set; }

        public System.DateTimeOffset? Deleted { get; set; }

        public List<string> MemberIdentifiers { get; set; } = new List<string>();
    }
}
