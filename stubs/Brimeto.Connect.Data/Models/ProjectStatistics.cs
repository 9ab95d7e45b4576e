// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;

namespace Brimeto.Connect.Data.Models
{
    public class ProjectStatistics
    {
        public DateTimeOffset? LastVisited { get; set; }

        public DateTimeOffset? Updated { get; set; }
    }
}
