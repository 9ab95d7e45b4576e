// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;

namespace Brimeto.Connect.Data.Sync
{
    /// <summary>
    /// A file or folder as the service keeps it in files.json; its versions' content lies under content/&lt;identifier&gt;/.
    /// </summary>
    internal class RemoteFile
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string ParentIdentifier { get; set; }
        public long Version { get; set; }
        public string Hash { get; set; }
        public long Size { get; set; }
        public DateTimeOffset Modified { get; set; }
        public bool IsDeleted { get; set; }
        public List<RemoteVersion> Versions { get; set; } = new List<RemoteVersion>();
    }

    internal class RemoteVersion
    {
        public long Version { get; set; }
        public string Name { get; set; }
        public string Hash { get; set; }
        public long Size { get; set; }
        public DateTimeOffset Created { get; set; }
    }

    /// <summary>
    /// A todo as the service keeps it in todos.json, with its people and attached files by identifier.
    /// </summary>
    internal class RemoteTodo
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string Label { get; set; }
        public string Text { get; set; }
        public string Priority { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string CreatedBy { get; set; }
        public List<string> AssignedTo { get; set; } = new List<string>();
        public List<string> Attachments { get; set; } = new List<string>();
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public bool IsDeleted { get; set; }
    }

    internal class RemoteComment
    {
        public string Identifier { get; set; }
        public string TodoIdentifier { get; set; }
        public string Text { get; set; }
        public DateTimeOffset Created { get; set; }
    }

    /// <summary>
    /// The project record as the service keeps it in project.json.
    /// </summary>
    internal class RemoteProject
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string LicenseIdentifier { get; set; }
        public string AccessLevel { get; set; }
        public string Address { get; set; }
        public string CreatedBy { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public bool TodosAreRestricted { get; set; }

        public bool InvitesAreRestricted { get; set; }
        public bool IsDeleted { get; set; }
    }
}
