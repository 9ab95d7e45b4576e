// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
using System;

namespace Brimeto.Identity
{
    public class AuthenticationResult
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTimeOffset ExpiresOn { get; set; }

        public UserInfo UserInfo { get; set; }
    }
}
