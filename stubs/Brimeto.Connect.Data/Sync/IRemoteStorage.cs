// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Sync
{
    /// <summary>
    /// The service side of a project's store, which the stores pull from and push to.
    /// </summary>
    public interface IRemoteStorage
    {
    }
}
