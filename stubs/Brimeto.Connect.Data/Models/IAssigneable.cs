// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;

namespace Brimeto.Connect.Data.Models
{
    public interface IAssigneable
    {
        ICollection<Principal> AssignedTo { get; }
    }
}
