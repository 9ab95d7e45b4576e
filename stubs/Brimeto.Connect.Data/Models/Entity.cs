// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using Newtonsoft.Json;

namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// An entity of a project's store: a local id, and the service's identifier once it has been pushed.
    /// </summary>
    public abstract class Entity
    {
        public long Id { get; set; }

        public string Identifier { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        /// <summary>
        /// Gets or sets whether the entity was deleted in the service.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets or sets whether the entity has local changes the service does not have yet.
        /// </summary>
        public bool IsModified { get; set; }

        [JsonIgnore]
        internal Storage Storage { get; set; }
    }
}
