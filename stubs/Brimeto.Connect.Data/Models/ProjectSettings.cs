// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    public class ProjectSettings
    {
        public bool TodosAreRestricted { get; set; }

        public bool InvitesAreRestricted { get; set; }
    }
}
