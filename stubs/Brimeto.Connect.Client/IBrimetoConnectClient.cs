// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brimeto.Connect.Client
{
    public interface IBrimetoConnectClient
    {
        /// <summary>
        /// Gets the regions of the service; null until <see cref="ReadConfigurationAsync"/> has read them.
        /// </summary>
        IEnumerable<Region> Configuration { get; }

        Uri ServiceUri { get; }

        Task ReadConfigurationAsync();

        Task<IProjectClient> GetProjectClientAsync(Models.Project project);

        Task<Models.Profile> GetProfileAsync(string userIdentifier);

        /// <summary>
        /// Gets the projects the service holds.
        /// </summary>
        Task<IEnumerable<Models.Project>> GetProjectsAsync();
    }
}
