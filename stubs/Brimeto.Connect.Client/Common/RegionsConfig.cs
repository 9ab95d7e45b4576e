// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;

namespace Brimeto.Connect.Client.Common
{
    /// <summary>
    /// Where the clients read the regions of the service from, when it is not the service itself.
    /// </summary>
    public static class RegionsConfig
    {
        public static Uri RegionsUri { get; set; }
    }
}
