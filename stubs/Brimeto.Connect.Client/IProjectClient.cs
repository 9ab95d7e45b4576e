// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The client of one project, in the project's region.
    /// </summary>
    public interface IProjectClient : IBrimetoConnectClient
    {
        string ProjectIdentifier { get; }

        IMembersClient Members { get; }

        IGroupsClient Groups { get; }

        Task<TOut> InvokeApiAsync<TIn, TOut>(string path, TIn body, HttpMethod method, Dictionary<string, string> parameters);
    }

    public interface IMembersClient
    {
        Task<IEnumerable<Models.Person>> GetAllAsync();

        Task<Models.Person> AddAsync(string email, string role, CancellationToken cancellationToken, bool notify);

        Task RemoveAsync(string personIdentifier);

        Task SetRoleAsync(string personIdentifier, string role);
    }

    public interface IGroupsClient
    {
        Task<IQueryResult<Models.Group>> GetAllAsync();

        Task AddUsersAsync(string groupIdentifier, List<Models.Person> persons);

        Task AddUsersAsync(string groupIdentifier, Models.Person person);
    }
}
