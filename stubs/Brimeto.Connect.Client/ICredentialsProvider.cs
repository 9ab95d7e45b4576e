// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System.Net.Http;
using System.Threading.Tasks;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// Sets the credentials of each request the client makes.
    /// </summary>
    public interface ICredentialsProvider
    {
        Task AuthorizeAsync(HttpRequestMessage request);

        Task InvalidateAndAuthorizeAsync(HttpRequestMessage request, HttpResponseMessage response);
    }
}
