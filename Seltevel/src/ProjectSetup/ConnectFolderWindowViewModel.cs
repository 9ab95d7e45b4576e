/*
 * Backs a folder-picker window over the project's stored folders. Load builds a tree of display
 * nodes from the project store, skipping files and the Configuration and Pipelines folders. It
 * then merges in every job folder path, creating any nodes that are missing. The view receives the
 * config and a selection callback through ViewParameter, and each selection updates
 * CurrentSelectedItem. Closing returns the selected path with the folders created in this session.
 * Load runs from the constructor and again after each folder is added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Jobs;
using Fusion;

namespace Seltevel.ProjectSetup
{
    public class ConnectFolderWindowViewModel : WindowViewModel
    {
        protected readonly ILogger log;
        private readonly IJobFoldersClient jobFolder;
        private readonly IProjectFoldersClient projectFolder;
        public ObservableCollection<ConnectFiles> FolderToShow;
        public ConnectFilesUI folder;
        /// <summary>
        /// Flattened list of job folders below the job root, appended to by LoadJobFolders on each
        /// Load.
        /// </summary>
        public List<JobFolders> folderLocationCollection = new List<JobFolders>();
        private ConnectFilesUI currentSelectedItem;
        /// <summary>
        /// Folders created through the new-folder dialog. The list survives reloads and is returned
        /// when the window closes.
        /// </summary>
        private readonly List<ConnectFilesUI> NewFolders;

        public ConnectFolderWindowViewModel(ILogger log, IJobFoldersClient jobFoldersClient, IProjectFoldersClient projectFoldersClient)
        {
            this.log = log;
            jobFolder = jobFoldersClient;
            projectFolder = projectFoldersClient;
            NewFolders = new List<ConnectFilesUI>();
            Load();
        }

        private void Load()
        {
            LoadJobFolders(jobFolder.RootFolder);

            // An empty id list means no file in the loaded tree is marked added or checked.
            projectFolder.LoadConnectFolders(new List<FileAttachment>());
            FolderToShow = new ObservableCollection<ConnectFiles> {projectFolder.RootFolder};
            folder = new ConnectFilesUI(projectFolder.RootFolder, false, false, false);
            SetConnectFoldersUI(projectFolder.RootFolder, folder);

            foreach (var folders in folderLocationCollection)
            {
                // Job folder paths are split on backslashes, and each segment becomes one level of
                // the tree.
                var folderlist = folders.Path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                IntegrateJobFoldersToConnectFolders(folder, folderlist, 0);
            }

            ProjectConnectAttachmentConfig = new ConnectAttachmentConfig
            {
                ConnectViewType = ConnectViewType.Folder,
                RestrictFolders = new List<string> {"Configuration", "Pipelines"},
                FileSet = folder,
                FileSetCollection = new ObservableCollection<ConnectFilesUI> { folder }
            };

            ViewParameter = new List<object>()
            {
                ProjectConnectAttachmentConfig,
                new Action<object>(OnSeletingConnectItem)
            };

            // ViewParameter is a plain auto-property, so the view is told about the new value
            // explicitly.
            RaisePropertyChanged(nameof(ViewParameter));
        }

        public ConnectAttachmentConfig ProjectConnectAttachmentConfig { get; set; }
        public List<object> ViewParameter { get; set; }

        public ConnectFilesUI CurrentSelectedItem
        {
            get => currentSelectedItem;
            set => SetValue(ref currentSelectedItem, value, nameof(CurrentSelectedItem));
        }

        private void OnSeletingConnectItem(object selectedItem)
        {
            // A direct cast lets null through, and any object that is not a ConnectFilesUI throws
            // here.
            CurrentSelectedItem = (ConnectFilesUI) selectedItem;
        }

        [CommandHandler]
        public void OnSelectFileCommand()
        {
            try
            {
                if (CurrentSelectedItem != null)
                {
                    var connectPath = CurrentSelectedItem?.Path ?? "";
                    var returnobject = new Tuple<string, List<ConnectFilesUI>>(connectPath, NewFolders);
                    // The window is closed on the UI thread with a tuple of the selected path
                    // (empty if Path is null) and NewFolders. Any exception is logged and not
                    // rethrown.
                    Application.Current.Dispatcher.Invoke(new Action(() => Window.Close(returnobject)));
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to return selected connect file...", ex);
            }
        }

        [CommandHandler]
        public void AddFolderInConnect()
        {
            // Only a ConnectFilesUI result counts. Any other result, including null, leaves the
            // state untouched.
            if (Host.UI.ShowDialog("Jobs.NewFolderDialogue", CurrentSelectedItem) is ConnectFilesUI newConnectFolder)
            {
                NewFolders.Add(newConnectFolder);
                Load();
            }
        }

        /// <summary>
        /// Mirrors the folder-only part of a ConnectFiles tree into connectUI. Children named
        /// exactly "Configuration" or "Pipelines" are skipped, as are all files. Recursion
        /// continues into the first UI child whose ID matches the node just added.
        /// </summary>
        public void SetConnectFoldersUI(ConnectFiles connect, ConnectFilesUI connectUI)
        {
            if (connect != null && connect.SubFolders.Any())
            {
                foreach (var folders in connect?.SubFolders)
                {
                    if (folders.DisplayName.Equals("Configuration") || folders.DisplayName.Equals("Pipelines") || !folders.IsFolder) continue;

                    var temp = new ConnectFilesUI(folders, false, false, true);
                    connectUI?.SubFolders.Add(temp);
                    SetConnectFoldersUI(folders, connectUI?.SubFolders.FirstOrDefault(f => f.ID == temp.ID));
                }
            }
        }

        /// <summary>
        /// Adds every descendant of folders in pre-order, parents before children; the root itself
        /// is not added.
        /// </summary>
        private void LoadJobFolders(JobFolders folders)
        {
            if (folders.SubFolders.Any())
            {
                foreach (var sub in folders.SubFolders)
                {
                    folderLocationCollection.Add(sub);

                    if (sub.SubFolders.Any())
                    {
                        LoadJobFolders(sub);
                    }
                }
            }
        }

        /// <summary>
        /// Walks folderlist one segment per level. Each existing child folder whose name matches
        /// segment count exactly is descended into. If none matches, it creates the folder and
        /// continues below it. Example: for "A\B" where A exists but B does not, level 0 descends
        /// into A and level 1 creates B with Path "\A\B".
        /// </summary>
        private void IntegrateJobFoldersToConnectFolders(ConnectFilesUI connect, string[] folderlist, int count)
        {
            var exist = 0;

            if (count >= folderlist.Length)
            {
                return;
            }

            foreach (var folder in connect.SubFolders)
            {
                if (folder.DisplayName.Equals(folderlist[count]) && folder.IsFolder)
                {
                    exist = 1;

                    if (folderlist.Length - 1 != count)
                    {
                        IntegrateJobFoldersToConnectFolders(folder, folderlist, count + 1);
                    }
                }
            }

            if (exist == 0)
            {
                var tempPath = string.Empty;

                for (var i = 0; i <= count; i++)
                {
                    // The built path always starts with a backslash and includes every segment up
                    // to and including the current one.
                    tempPath += "\\" + folderlist[i];
                }

                var newFolder = new ConnectFilesUI(new ConnectFiles
                    {DisplayName = folderlist[count], IsFolder = true, Path = tempPath}, false, false, false);
                connect.SubFolders.Add(newFolder);

                IntegrateJobFoldersToConnectFolders(newFolder, folderlist, count + 1);
            }
        }

        /// <summary>
        /// Copies only the folder structure of connect, keeping name and path, into folder. The
        /// recursive target is found by display name, so with duplicate names the first match
        /// receives the children.
        /// </summary>
        private void ExtractFoldersFromConnect(ConnectFiles connect, ConnectFiles folder)
        {
            if (connect.SubFolders.Any())
            {
                foreach (var sub in connect.SubFolders)
                {
                    if (sub.IsFolder)
                    {
                        var sub1 = new ConnectFiles
                        {
                            DisplayName = sub.DisplayName,
                            IsFolder = true,
                            Path = sub.Path
                        };

                        folder.SubFolders.Add(sub1);

                        ExtractFoldersFromConnect(sub, folder.SubFolders.FirstOrDefault(x => x.DisplayName == sub.DisplayName));
                    }
                }
            }
        }
    }
}
