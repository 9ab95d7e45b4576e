// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;

namespace Brimeto.Connect.Client
{
    public class BrimetoConnectClientConfig
    {
        public Uri ServiceURI { get; set; }

        public RetryConfig RetryConfig { get; set; }
    }
}
