// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// A person or a group of a project's team.
    /// </summary>
    public abstract class Principal : Entity
    {
    }
}
