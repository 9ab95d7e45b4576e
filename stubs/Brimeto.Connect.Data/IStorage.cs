// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using Brimeto.Connect.Data.Models;

namespace Brimeto.Connect.Data
{
    public interface IStorage
    {
        FileStore Files { get; }

        PersonStore Persons { get; }

        GroupStore Groups { get; }

        ProjectStore Project { get; }

        AttachmentStore Attachments { get; }

        EntityState GetState(Entity entity);

        EntityState GetState(long id);

        void SetProperty(Entity entity, string key, string value);

        bool TryGetProperty(Entity entity, string key, out string value);
    }
}
