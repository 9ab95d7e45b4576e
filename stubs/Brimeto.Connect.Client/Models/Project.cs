// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
namespace Brimeto.Connect.Client.Models
{
    public class Project
    {
        public string Identifier { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// Gets or sets whether the service deleted the project.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
