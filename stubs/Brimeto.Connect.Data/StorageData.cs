// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;
using Brimeto.Connect.Data.Models;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// What a project's store holds, as written to its .storage file.
    /// </summary>
    internal class StorageData
    {
        public const int CurrentVersion = 1;

        public int Version { get; set; } = CurrentVersion;

        public long NextId { get; set; } = 1;

        public string CurrentUserIdentifier { get; set; }

        public Project Project { get; set; }

        public List<Person> Persons { get; set; } = new List<Person>();

        public List<Group> Groups { get; set; } = new List<Group>();

        public List<LocalFile> Files { get; set; } = new List<LocalFile>();

        public List<FileVersion> FileVersions { get; set; } = new List<FileVersion>();

        public List<Todo> Todos { get; set; } = new List<Todo>();

        public List<Comment> Comments { get; set; } = new List<Comment>();

        public List<AttachmentLink> Links { get; set; } = new List<AttachmentLink>();

        public List<Thumbnail> Thumbnails { get; set; } = new List<Thumbnail>();

        /// <summary>
        /// Gets or sets the key/value properties of each entity, by entity key.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Properties { get; set; } = new Dictionary<string, Dictionary<string, string>>();
    }

    /// <summary>
    /// A link from a todo to a file of the project or to another entity.
    /// </summary>
    internal class AttachmentLink
    {
        public long TodoId { get; set; }

        public long TargetId { get; set; }

        public bool IsFile { get; set; }

        public string Name { get; set; }
    }
}
