// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    public class Thumbnail
    {
        public string Url { get; set; }

        public string MediaType { get; set; }

        public byte[] Data { get; set; }
    }
}
