/*
 * Loads the project's file tree from the storage at the current project path into RootFolder.
 * Conflict handling and removal are delegated to that tree. Every call to LoadConnectFolders
 * replaces RootFolder, so results of earlier loads are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seltevel.Attachments;
using Seltevel.Common;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectSetup
{
    public class ProjectFoldersClient : IProjectFoldersClient
    {
        private readonly IApplicationState applicationState;
        private readonly ILogger log;
        public ConnectFiles RootFolder { get; set; }

        public ProjectFoldersClient(IApplicationState applicationState, ILogger logger)
        {
            this.applicationState = applicationState;
            log = logger;
            RootFolder = new ConnectFiles();
        }

        public ConnectFiles LoadConnectFolders(List<FileAttachment> projectFiles)
        {
            try
            {
                RootFolder = new ConnectFiles();
                using (var connections = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath, null))
                {
                    RootFolder.AddSubFolder(connections.Files.RootFolder,
                        projectFiles.Select(x => x.Id).ToList(), connections.Files.RootFolder.Name);
                }

                return RootFolder;
            }
            catch (Exception ex)
            {
                log.Error("Failed to load connect files", ex);
                // On failure the caller gets a new empty node, which is a separate object from
                // RootFolder.
                return new ConnectFiles();
            }
        }

        /// <summary>
        /// Finds another added, checked file with the same name ignoring case, unchecks it and
        /// returns it, or returns null if there is none.
        /// </summary>
        public ConnectFiles HandleConflict(ConnectFiles newFile)
        {
            var foundFile = RootFolder.FindFile(newFile);
            if (foundFile != null)
                foundFile.IsChecked = false;
            return foundFile;
        }

        public bool RemoveFile(ConnectFiles removeFile)
        {
            return RootFolder.RemoveFile(removeFile);
        }
    }
}
