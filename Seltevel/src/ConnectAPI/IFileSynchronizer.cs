using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Fusion;
using Seltevel.ProjectsSync.ConnectAPI;

namespace Seltevel.ConnectAPI
{
    /// <summary>
    /// Synchronises the files and folders of the current project with Connect.
    /// </summary>
    public interface IFileSynchronizer : IScheduleFileSynchronizer
    {
        new Task PullAsync(IHost host, CancellationToken cancellationToken = default(CancellationToken));

        Task PullContentAsync(IHost host, FileVersion fileVersion, Progress progress);

        Task<bool> PushAsync(IHost host, long identifier, Progress progress);

        Task SyncFolders(IHost host, Progress progress);
    }
}
