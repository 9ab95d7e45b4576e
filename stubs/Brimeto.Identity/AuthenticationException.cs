// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
using System;

namespace Brimeto.Identity
{
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message)
            : base(message)
        {
        }
    }
}
