// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data
{
    public enum ClearOptions
    {
        /// <summary>Keeps the entities with local changes.</summary>
        None,
        /// <summary>Drops every entity, local changes included.</summary>
        IgnoreConflicts
    }
}
