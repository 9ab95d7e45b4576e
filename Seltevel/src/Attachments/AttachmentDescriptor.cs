/*
 * Wraps an entity descriptor and, for an entity that already has an Id, loads its local file and
 * state from the given storage; both arguments must be non-null or the constructor throws.
 */
using System;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Attachments
{
    public class AttachmentDescriptor
    {
        
        public AttachmentDescriptor(IStorage storage, EntityDescriptor entityDescriptor)
        {
            if (entityDescriptor == null)
                throw new ArgumentNullException(nameof(entityDescriptor));
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            EntityDescriptor = entityDescriptor;

            // An Id of 0 skips the storage lookup, leaving LocalFile and State at their defaults.
            if (entityDescriptor.Id != 0)
            {
                LocalFile = storage.Files.Get(entityDescriptor.Id);
                State = storage.GetState(entityDescriptor.Id);
            }
        }

        public EntityState State { get; private set; }

        public EntityDescriptor EntityDescriptor { get; set; }

        public LocalFile LocalFile { get; set; }

    }
}
