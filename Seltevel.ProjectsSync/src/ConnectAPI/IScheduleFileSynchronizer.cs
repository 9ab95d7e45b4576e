using System.Threading;
using System.Threading.Tasks;
using Fusion;

namespace Seltevel.ProjectsSync.ConnectAPI
{
    /// <summary>
    /// The file synchronisation of the background download, on the project of its <see cref="ScheduleUtils.IScheduleApplicationState"/>.
    /// </summary>
    public interface IScheduleFileSynchronizer
    {
        /// <summary>
        /// Brings the project's files and folders from Connect.
        /// </summary>
        Task PullAsync(IHost host, CancellationToken cancellationToken);

        /// <summary>
        /// Brings the content of a file from Connect.
        /// </summary>
        Task PullContentAsync(IHost host, long identifier, Progress progress);
    }
}
