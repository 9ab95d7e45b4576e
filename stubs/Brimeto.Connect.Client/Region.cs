// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// A region of the service, where projects are kept.
    /// </summary>
    public class Region
    {
        public string Location { get; set; }

        public Uri ServiceUri { get; set; }
    }
}
