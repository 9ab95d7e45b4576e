using System.Collections.Generic;
using Seltevel.Attachments;

namespace Seltevel.ProjectSetup
{
    /// <summary>
    /// The folders and files of the current project in Connect, for choosing files to add.
    /// </summary>
    public interface IProjectFoldersClient
    {
        ConnectFiles RootFolder { get; set; }

        /// <summary>
        /// Takes the project's files as attachments and returns the root of the Connect folder
        /// tree.
        /// </summary>
        ConnectFiles LoadConnectFolders(List<FileAttachment> projectFiles);

        ConnectFiles HandleConflict(ConnectFiles newFile);

        bool RemoveFile(ConnectFiles removeFile);
    }
}
