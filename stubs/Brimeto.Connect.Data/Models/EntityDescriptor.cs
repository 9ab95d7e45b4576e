// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// Names an entity that a todo links to.
    /// </summary>
    public class EntityDescriptor
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public bool IsDeleted { get; set; }
    }
}
