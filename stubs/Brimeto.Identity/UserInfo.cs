// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
namespace Brimeto.Identity
{
    public class UserInfo
    {
        public string UniqueId { get; set; }

        public string Email { get; set; }

        public string GivenName { get; set; }

        public string FamilyName { get; set; }
    }
}
