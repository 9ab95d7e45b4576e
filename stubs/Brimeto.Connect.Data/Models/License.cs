// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// A licence of the signed-in user, as a project's store names it.
    /// </summary>
    public class License
    {
        public string Identifier { get; set; }

        public int? InvitesLimit { get; set; }
    }
}
