// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
using System;

namespace Brimeto.Identity
{
    public class ClientCredential
    {
        public ClientCredential(string consumerKey, string consumerSecret, string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Uri RedirectUri { get; set; }
    }
}
