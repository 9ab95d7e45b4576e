/*
 * Drives a dialog that creates a subfolder beneath the folder the caller selects. Assigning
 * SelectedFolder records the names of its existing subfolders, which CanCreateFolder uses to
 * reject duplicates as the user types. The create command trims and validates the name, then
 * creates or finds the folder in project storage and syncs folders if it is new. The window then
 * closes with the new folder as its result, or with null on an empty name, a failed validation or
 * an error.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Fusion;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using System.Windows;

namespace Seltevel.Jobs
{
    public class CreateFolderViewModel : WindowViewModel
    {
        private List<string> SubFolders;
        private readonly string projectname;
        private readonly ILogger log;
        private readonly IApplicationState applicationState;
        private readonly IFileSynchronizer fileSync;

        /// <summary>
        /// False until the first name is typed, so the create action starts enabled before any
        /// input.
        /// </summary>
        private bool isinit = false;

        public CreateFolderViewModel(IApplicationState applicationState,
                                            ILogger logger,
                                            IFileSynchronizer fileSynchronizer
            )
        {
            this.log = logger;
            this.applicationState = applicationState;
            this.fileSync = fileSynchronizer;
            
            using (Storage s = new Storage(applicationState?.CurrentProjectPath))
            {
                var p = s.Project.Get();
                projectname = p.Name;
            }
        }

        #region Props

        public bool CanCreateFolder
        {
            get
            {
                // && binds tighter than ||, so this reads as: untouched, or (non-empty, not an
                // existing sibling name compared case-insensitively, and free of directory
                // separators). For example, with a sibling "Survey", typing "survey" disables
                // creation.
                return !isinit ||
                !string.IsNullOrEmpty(NewFolderName) &&
                !SubFolders.Any(f =>
                f.Equals(NewFolderName, System.StringComparison.InvariantCultureIgnoreCase)) && 
                !NewFolderName.Contains(Path.DirectorySeparatorChar);
            }
        }

        private ConnectFilesUI selectedFolder;
        public ConnectFilesUI SelectedFolder
        {
            get => selectedFolder; set
            {
                // Null is ignored, keeping the previous folder and its subfolder list.
                if (value != null)
                {
                    selectedFolder = value;
                    this.ExtractSubFolderNames();
                }

            }
        }
        private string newFolderName;

        public string NewFolderName
        {
            get => newFolderName; 
            set
            {
                SetValue(ref newFolderName, value, "NewFolderName");
                // Marks the dialog as having input, so CanCreateFolder starts enforcing its
                // checks.
                this.isinit = true;
                RaisePropertyChanged("CanCreateFolder");

            }
        }

        #endregion

        [CommandHandler]
        public async void OnCreateFolder()
        {
            if (!string.IsNullOrEmpty(NewFolderName))
            {
                // Separators are stripped from the ends before whitespace, so "\Survey\" becomes
                // "Survey". The validation below checks the name as entered.
                var trimmedFolderName = NewFolderName.Trim(Path.DirectorySeparatorChar).Trim();
                bool isValid = Validator.JobPathName(NewFolderName, System.Globalization.CultureInfo.CurrentCulture);
                if (isValid)
                {
                    try
                    {
                        await CreateFolder(trimmedFolderName);
                    }
                    catch (System.Exception ex)
                    {
                        log.Error("TC.CreateJob.InvalidFolder " + ex.Message);
                        Host.UI.ShowMessageDialog("Unable to create folder on the given path. Please try again", "Error", "Geometry.Alert");
                        // Each failure path closes the window with a null result, sent through the
                        // dispatcher so Close runs on the UI thread.
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            Window.Close(null);
                        }));

                        return;
                    }
                }
                else
                {
                    // An invalid name is only logged, and the dialog closes without a message.
                    log.Error("TC.CreateJob.InvalidFolder");
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        Window.Close(null);
                    }));
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    Window.Close(null);
                }));
            }
        }

        private void ExtractSubFolderNames()
        {
            this.SubFolders = new List<string>();
            if (SelectedFolder == null) return;

            // Only folder children count, by display name, so a file with the same name does not
            // block creation.
            SelectedFolder.SubFolders.Where(i => i.IsFolder).ForEach(folders =>
            {
                SubFolders.Add(folders.DisplayName);
            });
        }

        private async Task CreateFolder(string trimmedFolderName)
        {
            using (Storage storage = new Storage(this.applicationState.CurrentProjectPath))
            {
                // For example, selected path "\Jobs" and name "Survey" give "\Jobs\Survey".
                string temp = SelectedFolder.Path + "\\" + trimmedFolderName;

                // folderCreated gates the sync below, so folders are synchronized only when this
                // call reports a new folder.
                var configurationFolder = Seltevel.Attachments.Extensions.CreateOrFindFolder(storage, temp, true, out var folderCreated);

                using (var progress = new Progress())
                {
                    if (folderCreated)
                        await fileSync.SyncFolders(Host, progress);
                    
                }

                Seltevel.ProjectSetup.ConnectFiles connecttemp = Seltevel.ProjectSetup.ConnectFiles.GetConnectFile(configurationFolder);
                // The path is overwritten with the built path, so the returned item is the
                // selected path plus the new name.
                connecttemp.Path = temp;

                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    Window.Close(new ConnectFilesUI(connecttemp, false, false, false));
                }));
            }
        }
    }
}
