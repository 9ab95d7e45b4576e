// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.

namespace Brimeto.Connect.Data.Models
{
    public class Project : NamedEntity
    {
        public string Description { get; set; }

        public string Location { get; set; }

        public string LicenseIdentifier { get; set; }

        public string AccessLevel { get; set; }

        /// <summary>
        /// Gets or sets the project's address, as the program gives it (JSON).
        /// </summary>
        public string Address { get; set; }

        public Person CreatedBy { get; set; }

        public ProjectSettings Settings { get; set; } = new ProjectSettings();

        public ProjectStatistics Statistics { get; set; } = new ProjectStatistics();
    }
}
