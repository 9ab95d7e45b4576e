// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    public abstract class NamedEntity : Entity
    {
        public string Name { get; set; }
    }
}
