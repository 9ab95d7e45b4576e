using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;
using Fusion;

namespace Seltevel.ConnectAPI
{
    /// <summary>
    /// Synchronises the todos (jobs) of the current project, with their comments and attachments, with Connect.
    /// </summary>
    public interface ITodoSync
    {
        string GetCurrentUserAccessLevel(string todoId);

        Task PushAsync(IHost host, CancellationToken cancellationToken = default(CancellationToken));

        Task PullAsync(IHost host);

        Task<Todo> PullAsync(IHost host, string todoId);

        Task PullAttachmentsAsync(IHost host, string todoId, Progress progress, IEnumerable<long> attachedFileIds = null);
    }
}
