/*
 * Backs a view of the current project's synchronized file tree. The constructor reads the project
 * name from project storage and then starts loading. Loading pulls files through the file
 * synchronizer and publishes the attachment config's file-set collection as
 * ConnectFilesItemSource, whose null or non-null state drives IsLoading. The selection, link and
 * delete commands hand the clicked ConnectFilesUI to delegates that the owner assigns. Replacing
 * the config, replacing FolderToShow or changing the bound collection's contents all raise change
 * notification for ConnectFilesItemSource.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seltevel.Common;
using Seltevel.Attachments;
using System.Collections.ObjectModel;
using Brimeto.Connect.Data.Models;
using Seltevel.ConnectAPI;
using Brimeto.Connect.Data;
using Seltevel.OtherAPIs;
using System.Collections.Specialized;
using Seltevel.ProjectSetup;

namespace Seltevel.Jobs
{
    public class ConnectFolderViewModel : ProjectBaseViewModel
    {
        public readonly string ProjectName;

        public JobFolders JobRootFolder;
        readonly IProjectFoldersClient projectFoldersClient;

        public List<FileAttachment> ProjectFiles = new List<FileAttachment>();
        public List<FileAttachment> AllProjectFiles = new List<FileAttachment>();
        public Seltevel.ProjectSetup.ConnectFiles CurrentSelectedItem;
        public List<Seltevel.ProjectSetup.ConnectFiles> SystemFiles = new List<Seltevel.ProjectSetup.ConnectFiles>();

        private ConnectAttachmentConfig projectConnectAttachmentConfig;
        public List<FileAttachment> LocalLinkedFiles = new List<FileAttachment>();
        private ObservableCollection<ConnectFilesUI> connectFilesItemSource;

        public ConnectFolderViewModel(IApplicationState applicationState,
                                                    IAttributesClient attributesClient,
                                                    ILogger logger,
                                                    ITodoSync todoSync,
                                                    IFileSynchronizer fileSync,
                                                    ILocalJobConverterClient localJobConverterClient,
                                                    IRemoteJobConverterClient remoteJobConverterClient,
                                                    ICoordinatesApiClient coordinatesAPIClient,
                                                    IJobFoldersClient jobFoldersClient
                                                    ,IProjectFoldersClient projectFoldersClient
                                                    ) : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, coordinatesAPIClient)
        {
            this.projectFoldersClient=projectFoldersClient;


            // Null when no job-folders client is supplied.
            JobRootFolder = jobFoldersClient?.RootFolder;

            // Storage is opened only to read the project record and is disposed right after, so
            // ProjectName stays fixed for the view model's lifetime.
            using (Storage s = new Storage(applicationState?.CurrentProjectPath))
            {
                var p = s.Project.Get();
                ProjectName = p.Name;
            }

            // LoadView is started without awaiting, so the constructor returns while the pull is
            // still running, and IsLoading stays true until a collection is published.
            LoadView();
        }

        /// <summary>
        /// The empty collection makes IsLoading false and subscribes its handler. The final
        /// assignment then replaces it with the config's file sets, which are null if no config has
        /// been set, turning IsLoading back to true.
        /// </summary>
        private async Task LoadView()
        {
            IsLoading = true;
            await PullProjectFilesAsync();
            ConnectFilesItemSource = new ObservableCollection<ConnectFilesUI>();


            FolderToShow = projectConnectAttachmentConfig?.FileSetCollection;      
           
            ConnectFilesItemSource = FolderToShow;
        }

        /// <summary>
        /// The bound collection's contents changed, so bindings re-read ConnectFilesItemSource.
        /// </summary>
        private void ConnectFilesItemSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ConnectFilesItemSource");

        }

        public Action<object> CurrentSelectedItemAction { get; set; }

        public Func<object, Task> CurrentLinkedItemAction { get; set; }
        public Func<object, Task> CurrentDeletedItemAction { get; set; }

        private ObservableCollection<ConnectFilesUI> folderToShow = new ObservableCollection<ConnectFilesUI>();
        public ObservableCollection<ConnectFilesUI> FolderToShow
        {
            get { return folderToShow; }
            set
            {
                SetValue(ref folderToShow, value, "FolderToShow");
                RaisePropertyChanged("ConnectFilesItemSource");
            }
        }

        private bool isloading = true;
        public bool IsLoading
        {
            get { return isloading; }
            set { SetValue(ref isloading, value); }
        }

        public ConnectAttachmentConfig ProjectConnectAttachmentConfig
        {
            get => projectConnectAttachmentConfig;
            // Setting the config also pushes its FileSetCollection into ConnectFilesItemSource, so
            // a config without file sets puts the view back into the loading state.
            set { SetValue(ref projectConnectAttachmentConfig, value, "ProjectConnectAttachmentConfig"); ConnectFilesItemSource = projectConnectAttachmentConfig?.FileSetCollection; }
        }

        public ObservableCollection<ConnectFilesUI> ConnectFilesItemSource
        {
            get
            {
                return connectFilesItemSource;
            }

            set
            {
                SetValue(ref connectFilesItemSource, value, "ConnectFilesItemSource");

                // Loading is shown exactly while no collection is bound; for example, assigning
                // null sets IsLoading to true.
                IsLoading = (connectFilesItemSource == null);
                if(connectFilesItemSource != null)
                {
                    // Each non-null assignment subscribes the change handler on the assigned
                    // collection.
                    connectFilesItemSource.CollectionChanged += ConnectFilesItemSource_CollectionChanged;

                }
            }
        }
        public List<Seltevel.ProjectSetup.ConnectFiles> configurationFiles = new List<Seltevel.ProjectSetup.ConnectFiles>();



        #region UI Events

        [CommandHandler]
        public void SelectedFolderCommand(Object parameter)
        {
            try
            {
                // A parameter that is not a ConnectFilesUI makes the cast throw, and the exception
                // is logged instead of reaching the command system.
                CurrentSelectedItemAction?.Invoke((ConnectFilesUI)parameter);
            }
            catch (Exception ex)
            {
                Seltevel.Common.Log.Error("Failed to select connect file...", ex);
            }
            return;
        }

        [CommandHandler]
        public async Task ToggleLinked(Object parameter)
        {
            if (parameter is ConnectFilesUI connectFiles && !connectFiles.IsFolder)
            {
                await CurrentLinkedItemAction?.Invoke(connectFiles);
                // Raised after the delegate's task completes so the item's link state shown in the
                // tree is re-read.
                RaisePropertyChanged("ConnectFilesItemSource");
            }
            return;
        }

        [CommandHandler]
        public void OnDeletingFile(Object parameter)
        {
            // Only files reach the delegate. Its task is not awaited, so the handler returns as
            // soon as the task is handed back.
            if (parameter is ConnectFilesUI connectFiles && !connectFiles.IsFolder)
            {
                CurrentDeletedItemAction(connectFiles);
                return;
            }
        }
        #endregion
        private async Task PullProjectFilesAsync()
        {           

            // Pulls with no cancellation, so loading waits for the whole sync to finish.
            await fileSync.PullAsync(base.Host, System.Threading.CancellationToken.None);
                
            
        }      

    }

}
