// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brimeto.Connect.Client
{
    public interface IUsersController
    {
        /// <summary>
        /// Gets the licences of the signed-in user; the free plan has none.
        /// </summary>
        Task<IEnumerable<Models.License>> GetLicensesAsync();
    }
}
