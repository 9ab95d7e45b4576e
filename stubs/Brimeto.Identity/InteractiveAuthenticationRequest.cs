// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
namespace Brimeto.Identity
{
    public class InteractiveAuthenticationRequest
    {
        public string Scope { get; set; } = "openid";
    }
}
