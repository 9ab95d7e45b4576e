/*
 * Runs a dialog where the user ticks files in a Connect folder tree to add them to, or remove them
 * from, the project's reference files. The constructor starts loading the tree without awaiting
 * it. Checkbox commands keep two pending lists, additions and removals, and conflict handling
 * adjusts them. OnAddFiles applies the removals first, then the additions. It then notifies the
 * host through the two delegate types and closes the window. DeleteFile instead removes one file
 * at once, and the search text filters the tree using a simple wildcard.
 */
using System;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Fusion;
using System.Threading;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brimeto.Connect.Client.Common;
using Seltevel.Common;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Attachments;

namespace Seltevel.ProjectSetup
{
    public class AddConnectFilesToProjectViewModel : ProjectBaseViewModel
    {
        //Events
        delegate Task ProjectSetup_FilesChangedExternally(object sender, IEnumerable<SettingsData> settings);
        /// <summary>
        /// These delegate types serve as the type argument to Host.Invoke; OnAddFiles awaits the
        /// invocation for this one but not for the files-changed one.
        /// </summary>
        delegate void ProjectSetup_ProjectReferenceFilesChanged(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates);

        private Progress progress;
        private IProjectFoldersClient projectFoldersClient;

        private ObservableCollection<ConnectFiles> connectFilesItemSource;
        /// <summary>
        /// Holds the shared SettingsItem instance once per file added in OnAddFiles.
        /// </summary>
        private List<SettingsData> changedSettings = new List<SettingsData>();
        public List<FileAttachment> projectFiles = new List<FileAttachment>();
        /// <summary>
        /// Checked files not yet in the project; CanAdd depends only on this list.
        /// </summary>
        private List<ConnectFiles> addProjectFiles = new List<ConnectFiles>();
        /// <summary>
        /// Already-added files the user unchecked, plus existing files displaced by a name
        /// conflict.
        /// </summary>
        private List<ConnectFiles> removeProjectFiles = new List<ConnectFiles>();

        /// <summary>
        /// Anchor for shift-click range selection; it starts as a fresh empty item, so the first
        /// shift-click finds no anchor in the folder.
        /// </summary>
        private ConnectFiles PrevSelectedItem = new ConnectFiles();

        /// <summary>
        /// One settings entry for the multi-file reference tag is shared by every addition and by
        /// DeleteFile.
        /// </summary>
        private SettingsData SettingsItem = new SettingsData { ConnectTag = SettingsData.ProjectReferenceFilesTag, MultiFile = true };

        public AddConnectFilesToProjectViewModel(IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILogger logger, ITodoSync todoSync,
            IFileSynchronizer fileSync,
            ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, ICoordinatesApiClient coordinatesAPIClient,
            IProjectFoldersClient projectFoldersClient) : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.projectFoldersClient = projectFoldersClient;
            // Not awaited, so ConnectFilesItemSource stays null until the pull and folder load
            // complete.
            PullProjectFilesAsync();
        }


        public Progress Progress
        {
            get { return progress; }
            set { SetValue(ref progress, value); }
        }

        public ObservableCollection<ConnectFiles> ConnectFilesItemSource
        {
            get { return connectFilesItemSource; }
            set { SetValue(ref connectFilesItemSource, value); }
        }

        private string searchText = string.Empty;
        public string SearchText
        {
            get { return searchText; }
            set
            {
                SetValue(ref searchText, value);
                FilterConnectFiles(value);
            }
        }

        public bool CanAdd
        {
            // Pending removals alone do not enable the add command.
            get { return addProjectFiles.Count() > 0; }
        }

        [CommandHandler]
        public async Task OnAddFiles()
        {
            try
            {
                Progress = new Progress();
                Progress.Report("TC.Common.ValidateMessage");

                // Removals run before additions, so an existing file queued by HandleConflict is
                // detached before its same-named replacement is attached.
                foreach (ConnectFiles currentFile in removeProjectFiles)
                {
                    // Remove project attachment
                    await RemoveProjectAttribute(SettingsData.ProjectReferenceFilesTag, currentFile.Identifier);
                }

                foreach (ConnectFiles currentFile in addProjectFiles)
                {
                    Progress.Report("TC.Common.FileUploadToTA");
                    await SetProjectAttribute(SettingsItem, currentFile.Identifier);

                    changedSettings.Add(SettingsItem);
                    // After the attribute is set, the file's content is pulled locally, with
                    // progress reported to the dialog.
                    await fileSync.PullContentAsync(Host, currentFile.ID, Progress);
                }

                if (changedSettings.Any())
                {
                     Host.Invoke<ProjectSetup_FilesChangedExternally>(m => m(this, changedSettings));
                }

                // Added and removed IDs are passed as arrays and updates as null; this invocation
                // is awaited before the window closes.
                await Host.Invoke<ProjectSetup_ProjectReferenceFilesChanged>(m => m(addProjectFiles.Select(file => file.ID).ToArray(), removeProjectFiles.Select(file => file.ID).ToArray(), null));
                // The close is marshalled to the UI thread because the code after the awaits may
                // not be running on it.
                Application.Current.Dispatcher.Invoke(() => {
                    Window.Close();
                });
            }
            catch (Exception exception)
            {
                // On failure the window stays open, and finally clears Progress either way.
                Debug.Error("Failed to add connect files...", exception);
            }
            finally
            {
                Progress = null;
            }
        }

        [CommandHandler]
        public void Cancel()
        {
            Application.Current.Dispatcher.Invoke(()=> {
                Window.Close();
            });
        }

        [CommandHandler]
        public void FileChecked(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is ConnectFiles connectFile)
                {
                    // Folder checkboxes are handled by FolderSelectCommand, not here.
                    if (connectFile.IsFolder)
                    {
                        return;
                    }

                    if (connectFile.IsChecked)
                    {
                        // Runs before queuing, so a same-named existing file is queued for
                        // removal, or an earlier same-named pending addition is dropped.
                        HandleConflict(connectFile);

                        // Re-checking a file already in the project just cancels its pending
                        // removal.
                        if (!connectFile.IsAdded)
                        {
                            addProjectFiles.Add(connectFile);
                        }
                        else
                        {
                            removeProjectFiles.Remove(connectFile);
                        }
                    }
                    else if (!addProjectFiles.Remove(connectFile))
                    {
                        // Unchecking a pending addition cancels it; otherwise the file was already
                        // added and is queued for removal.
                        removeProjectFiles.Add(connectFile);
                    }
                }
            }

            // Raised on every call, including a null or non-file parameter.
            RaisePropertyChanged("CanAdd");
        }
        /// <summary>
        /// Deletes the file at once rather than queuing it: it looks up the local file by ID in the
        /// project store, removes it through RemoveDeletedFiles, drops it from the tree, re-filters
        /// and notifies the host. If no local file is found, nothing changes.
        /// </summary>
        [CommandHandler]
        public async void DeleteFile(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is ConnectFiles param)
                {
                    try
                    {
                        using (Storage store = new Storage(AppSettings.CurrentProjectPath))
                        {
                            this.Progress = new Progress();
                            this.Progress.Report("FileTree.RemovingFile");

                            Brimeto.Connect.Data.Models.LocalFile localFile = store.Files.Get((long)param.ID);
                            if (localFile != null)
                            {
                                var currentFile = new FileAttachment(localFile);
                                await RemoveDeletedFiles(this.Progress, new List<SettingsData>() { SettingsItem }, new List<FileAttachment>() { currentFile });
                                projectFoldersClient.RemoveFile(param);
                                // Re-filtering rebuilds the displayed tree after the removal.
                                FilterConnectFiles(this.SearchText);
                                Host.Invoke<ProjectSetup_FilesChangedExternally>(m => m(this, new List<SettingsData>() { SettingsItem }));

                            }
                            this.Progress = null;
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.Error("Failed to delete connect file...", exception);
                    }
                    finally
                    {
                        this.Progress = null;
                    }
                }
            }
        }

        [CommandHandler]
        public void MultiSelectCommand(object parameter)
        {
            try
            {
                if (parameter == null) { return; }
                if ((parameter as ConnectFiles).IsFolder) { return; }
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    var selectedItem = parameter as ConnectFiles;
                    if (PrevSelectedItem != selectedItem)
                    {
                        // A range is made only among siblings in the clicked item's parent folder.
                        var currentDir = projectFoldersClient.RootFolder.FindParent(selectedItem);

                        var tempList = currentDir.SubFolders.ToList();
                        var start = tempList.IndexOf(PrevSelectedItem);
                        var end = tempList.IndexOf(selectedItem);

                        // If the anchor is not in this folder, the clicked item is checked alone
                        // and becomes the new anchor.
                        if (start == -1) // search from latest in directory
                        {
                            selectedItem.IsChecked = true;
                            PrevSelectedItem = selectedItem;
                            return;
                        }
                        var newlist = tempList.GetRange((start < end) ? start : end, Math.Abs(end - start));
                        newlist.ForEach(item => item.IsChecked = true);
                    }

                    selectedItem.IsChecked = true;
                    PrevSelectedItem = selectedItem;
                }
                else
                {
                    // A plain click checks the item and makes it the anchor for a later
                    // shift-click.
                    PrevSelectedItem = parameter as ConnectFiles;
                    PrevSelectedItem.IsChecked = true;
                }
            }
            catch (Exception exception)
            {
                Debug.Error("Problem in connect files multi selection.", exception);
            }
        }

        [CommandHandler]
        public void FolderSelectCommand(object parameter)
        {
            try
            {
                if (parameter == null) { return; }
                // A folder's checkbox state is pushed down to its files through SelectAllFiles.
                if ((parameter as ConnectFiles).IsFolder)
                {
                    (parameter as ConnectFiles).SelectAllFiles((parameter as ConnectFiles).isChecked);
                }
            }
            catch (Exception exception)
            {
                Debug.Error("Problem in connect files folder selection.", exception);
            }
        }
        private async Task PullProjectFilesAsync()
        {
            await fileSync.PullAsync(Host, CancellationToken.None);
            // The tree is loaded from projectFiles as it stands, and the folder client then holds
            // RootFolder for all later lookups.
            projectFoldersClient.LoadConnectFolders(projectFiles);
            ConnectFilesItemSource = projectFoldersClient.RootFolder.SubFolders;
            RaisePropertyChanged("CanAdd");
        }

        private void HandleConflict(ConnectFiles newFile)
        {
            // The folder client reports an existing project file that conflicts with newFile. If
            // there is one, it is queued for removal only once, and the user is told.
            ConnectFiles oldFile = projectFoldersClient.HandleConflict(newFile);
            if (oldFile != null)
            {
                if (!removeProjectFiles.Contains(oldFile))
                {
                    removeProjectFiles.Add(oldFile);
                }

                Host.UI.ShowMessageDialog(Host.UI.GetLocalizedText("TC.Common.FileCollisionMessage1") + " " + newFile.DisplayName + " " + Host.UI.GetLocalizedText("TC.Common.FileCollisionMessage2"), "TC.Common.FileNameCollision", null, new string[] { "TC.Common.Ok" });
            }
            else
            {
                // If there is no conflict in the project, a pending addition with the same display
                // name, compared case-insensitively, is unchecked and dropped. For example,
                // ticking "A.DXF" after "a.dxf" leaves only "A.DXF" pending.
                oldFile = addProjectFiles.Find(folders => folders.DisplayName.Equals(newFile.DisplayName, StringComparison.InvariantCultureIgnoreCase));
                if (oldFile != null)
                {
                    oldFile.IsChecked = false;
                    addProjectFiles.Remove(oldFile);
                }
            }
        }

        private void FilterConnectFiles(string searchText = null)
        {
            try
            {
                if (string.IsNullOrEmpty(searchText))
                {
                    ConnectFilesItemSource = projectFoldersClient.RootFolder.SubFolders;
                }
                else
                {
                    // Escaping makes every character literal, and then each escaped "*" becomes
                    // ".*". For example, "road*.dxf" becomes "road.*\.dxf". The match is
                    // unanchored, so "road" also matches "Main road.dxf".
                    string pattern = Regex.Escape(searchText).Replace(@"\*", ".*");
                    // If Filter returns null, the item source becomes null and the tree shows
                    // nothing.
                    ConnectFilesItemSource = projectFoldersClient.RootFolder.Filter(x => Regex.Match(x.DisplayName, pattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant).Success)?.SubFolders;
                }
            }
            catch (Exception exception)
            {
                Debug.Error("Problem in connect files filtering", exception);
            }
        }
    }
}
