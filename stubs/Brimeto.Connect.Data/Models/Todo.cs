// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;

namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// A task of the project; the program keeps its jobs as todos.
    /// </summary>
    public class Todo : Entity, IAssigneable
    {
        public string Title { get; set; }

        public string Label { get; set; }

        public string Text { get; set; }

        public string Priority { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }

        public Person CreatedBy { get; set; }

        public ICollection<Principal> AssignedTo { get; set; } = new List<Principal>();
    }
}
