// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data
{
    public enum EntityState
    {
        /// <summary>The store does not hold the entity.</summary>
        Unknown,
        /// <summary>The store and the service agree.</summary>
        Synchronized,
        /// <summary>Local changes wait to be pushed.</summary>
        Modified,
        /// <summary>Deleted locally; the deletion waits to be pushed.</summary>
        Deleted,
        /// <summary>Deleted in the service.</summary>
        Removed,
        /// <summary>Changed both locally and in the service.</summary>
        DeSynchronized
    }
}
