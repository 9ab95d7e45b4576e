using System.Collections.Generic;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Jobs
{
    /// <summary>
    /// The folders that the jobs of the current project are organised in.
    /// </summary>
    public interface IJobFoldersClient
    {
        JobFolders RootFolder { get; set; }

        string GetJobFolderLocation(string todoId);

        void SetJobFolderLocation(long todoId, string jobFolderLocation);

        Task<List<string>> OnProjectRefreshed(List<Todo> oldList, List<Todo> newList);

        void DeleteTodoFolderProperty(string todoId);

        void DeleteFolder(string path);

        JobFolders GetAvailableParentFolder(string path);
    }
}
