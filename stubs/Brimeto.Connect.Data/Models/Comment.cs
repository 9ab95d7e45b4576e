// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    public class Comment : Entity
    {
        public string TodoIdentifier { get; set; }

        public string Text { get; set; }
    }
}
