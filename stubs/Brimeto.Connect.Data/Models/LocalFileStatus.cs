// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    public enum LocalFileStatus
    {
        Unknown,
        Current,
        IsNew,
        Updated,
        Push,
        Pull,
        Remote,
        Conflict,
        MarkedForRemoval,
        DeletedLocal,
        Deleted,
        EvictedAndCurrent,
        EvictedAndDeleted
    }
}
