// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
namespace Brimeto.Connect.Client.Models
{
    public class Profile
    {
        public string Identifier { get; set; }

        public string Phone { get; set; }
    }
}
