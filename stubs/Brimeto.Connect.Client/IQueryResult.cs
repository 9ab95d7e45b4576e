// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System.Collections.Generic;

namespace Brimeto.Connect.Client
{
    public interface IQueryResult<T> : IEnumerable<T>
    {
    }
}
