// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using Brimeto.Connect.Data.Models;

namespace Brimeto.Connect.Data.Sync
{
    /// <summary>
    /// An entity could not be synchronised, e.g. because it changed both locally and in the service.
    /// </summary>
    public class SynchronizationException : Exception
    {
        public SynchronizationException(string message, Entity entity)
            : base(message)
        {
            Entity = entity;
        }

        public Entity Entity { get; }
    }
}
