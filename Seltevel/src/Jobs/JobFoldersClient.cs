using Seltevel.Common;
using Seltevel.ConnectAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Jobs
{
    class JobFoldersClient : IJobFoldersClient
    {
        /// <summary>
        /// Used both as the root folder's path and as the prefix every stored job folder location
        /// is given.
        /// </summary>
        private static string DirectorySeparatorString = "\\";

        protected readonly IApplicationState applicationState;
        protected readonly IAttributesClient attributesClient;

        protected readonly ILogger log;

        public JobFoldersClient(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger) : base()
        {
            this.applicationState = applicationState;
            this.attributesClient = attributesClient;
            log = logger;
            // The root node is never replaced; resets and deletions only change its subfolders.
            RootFolder = new JobFolders
            {
                DisplayName = DirectorySeparatorString,
                Path = DirectorySeparatorString,
                PathLowerCase = DirectorySeparatorString
            };
        }
        public JobFolders RootFolder { get; set; }

        /// <summary>
        /// Empty until the first refresh; ResetFolders compares it case-insensitively with the
        /// application's project path to decide whether the folder tree belongs to another project.
        /// </summary>
        string CurrentProjectPath = string.Empty;

        /// <summary>
        /// Get Job Folder location from storage
        /// </summary>
        /// <param name="todoId">todo Identifier</param>
        /// <returns>folder location</returns>
        public string GetJobFolderLocation(string todoId)
        {
            using (var brimetoProject = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
            {
                var job = brimetoProject.Todos.Get(todoId);
                // The location is stored as a property whose key is the job's own Identifier.
                brimetoProject.TryGetProperty<Todo>(job, job.Identifier, out string jobFolderLocation);
                return jobFolderLocation;
            }
        }

        /// <summary>
        /// Add Job folder location to database
        /// </summary>
        /// <param name="todoId">todo index</param>
        /// <param name="jobFolderLocation">folder location</param>
        public void SetJobFolderLocation(long todoId, string jobFolderLocation)
        {
            using (var brimetoProject = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
            {
                var job = brimetoProject.Todos.Get(todoId);
                brimetoProject.SetProperty(job, job.Identifier, jobFolderLocation);
            }
        }

        /// <summary>
        /// Refresh Project
        /// </summary>
        /// get updated job folder location
        /// Add updated job folder location
        /// Delete removed job folder location
        public async Task<List<string>> OnProjectRefreshed(List<Todo> oldList, List<Todo> newList)
        {
            // whenever project is updated reset the folders as the folders might have changed
            ResetFolders();
            // One entry per job in newList, in that order; jobs sharing a folder give repeated
            // entries.
            var returnFolderLocationList = new List<string>();
            using (var brimetoProject = new Brimeto.Connect.Data.Storage(applicationState.CurrentProjectPath))
            {
                foreach (var currentItem in newList)
                {
                    //get Updated folder location
                    var folderLocation = await GetUpdatedFolderLocation(currentItem, oldList, brimetoProject);

                    // A job without a location goes to the root, and a missing leading separator
                    // is added, so "Survey\North" is stored as "\Survey\North".
                    if (string.IsNullOrEmpty(folderLocation))
                        folderLocation = DirectorySeparatorString;

                    folderLocation = folderLocation.StartsWith(DirectorySeparatorString, StringComparison.InvariantCulture) 
						? folderLocation 
						: DirectorySeparatorString + folderLocation;

                    // Written back for every job, including unchanged ones, so the stored value is
                    // always the normalized form.
                    brimetoProject.SetProperty(currentItem, currentItem.Identifier, folderLocation);
                    RootFolder.AddFolderLocationPath(folderLocation);
                    returnFolderLocationList.Add(folderLocation);
                }
                // A null old list means a fresh import, so there are no removed jobs to clean up.
                if (oldList != null)
                    RemoveDeletedJobFolderLocation(oldList, newList, brimetoProject, returnFolderLocationList);
            }
            return returnFolderLocationList;
        }

        /// <summary>
        /// The stored location is kept unless there is none, there is no old list, or the job is
        /// newer than its old copy. The job is also newer when it is missing from the old list and
        /// the database copy is missing or older. In those cases the server attribute is used
        /// instead, and a null result becomes the root in the caller.
        /// </summary>
        private async Task<string> GetUpdatedFolderLocation(Todo currentItem, List<Todo> oldList, Brimeto.Connect.Data.Storage brimetoProject)
        {
            string folderLocation;
            var properties = brimetoProject.GetProperties(currentItem);
            folderLocation = properties.ContainsKey((currentItem).Identifier) ? properties[currentItem.Identifier] : string.Empty;

            if (!string.IsNullOrEmpty(folderLocation) && oldList != null)
            {
                var oldItem = oldList.FirstOrDefault(job => job.Identifier == currentItem.Identifier);
                if (oldItem == null)
                {
                    //If this is not the case, then Jobs is freshly added.
                    var dbItem = brimetoProject.Todos.FirstOrDefault(todo => todo.Identifier == currentItem.Identifier);
                    if (dbItem == null || dbItem.Modified < currentItem.Modified)
                    {
                        //when a job is freshly added to project and does not exist in import jcfg set it to root
                        folderLocation = (await GetJobAttribute(currentItem.Identifier, SettingsData.JobFolderLocation))?.Value;
                    }
                }
				// Modified dateTime is not a Utc due to TC API ending with a Z. Both records should be in same timezone so comparison should still be valid.
				else if (oldItem.Modified < currentItem.Modified)
				{
					folderLocation = (await GetJobAttribute(currentItem.Identifier, SettingsData.JobFolderLocation))?.Value;
				}
                //else job didn't change set to existing folder
            }
            else
            {
                //fresh file import, get job folder location from server and update it in database also
                folderLocation = (await GetJobAttribute(currentItem.Identifier, SettingsData.JobFolderLocation))?.Value;
            }

            return folderLocation;
        }

        /// <summary>
        /// For jobs missing from the new list, the folder leaves the tree only if no location still
        /// in use starts with it. "\A" stays while "\A\B" is returned for another job.
        /// </summary>
        private void RemoveDeletedJobFolderLocation(List<Todo> oldList, List<Todo> newList, Brimeto.Connect.Data.Storage brimetoProject, List<string> returnFolderLocationList)
        {
            foreach (var currentItem in oldList)
            {
                var newItem = newList.FirstOrDefault(item => item.Identifier == currentItem.Identifier);
                if (newItem == null)
                {
                    var properties = brimetoProject.GetProperties<Todo>(currentItem);
                    var folderLocation = properties.ContainsKey(currentItem.Identifier) ? properties[currentItem.Identifier] : string.Empty;

                    // The root and empty locations are never removed from the tree.
                    if (!string.IsNullOrEmpty(folderLocation) && folderLocation != DirectorySeparatorString)
                    {
                        if (returnFolderLocationList.FirstOrDefault(path => path.StartsWith(folderLocation, StringComparison.InvariantCulture)) == null)
                        {
                            RootFolder.RemoveFolderLocationPath(folderLocation);
                        }
                    }
                    // The job's property is removed even when its folder stays in the tree. This
                    // call opens its own storage while the caller's is still open.
                    DeleteTodoFolderProperty(currentItem.Identifier);
                }
            }
        }

        /// <summary>
        /// Delete Todo folder attribute
        /// </summary>
        /// <param name="todoId">todo item</param>
        public void DeleteTodoFolderProperty(string todoId)
        {
            using (var brimetoProject = new Storage(applicationState.CurrentProjectPath))
            {
                var job = brimetoProject.Todos.Get(todoId);
                // A job that is not in storage has nothing to delete.
                if (job == null)
                    return;
                var properties = brimetoProject.GetProperties<Todo>(job);
                if (properties.ContainsKey(job.Identifier))
                {
                    brimetoProject.RemoveProperty(job, job.Identifier);
                }
            }
        }

        /// <summary>
        /// Delete folder
        /// </summary>
        /// <param name="path"></param>
        public void DeleteFolder(string path)
        {
            // Ignoring the root and empty paths keeps the root node itself in place.
            if (!string.IsNullOrEmpty(path) && path != DirectorySeparatorString)
            {
                RootFolder.RemoveFolderLocationPath(path);
            }
        }

        /// <summary>
        /// Get avaliable parent folder
        /// </summary>
        /// <param name="path">json path</param>
        /// <returns>JobFolders type folder</returns>
        public JobFolders GetAvailableParentFolder(string path)
        {
            return RootFolder.GetAvailableParent(path);
        }

        #region private methods

        private async Task<ConnectAttribute> GetJobAttribute(string jobIdentifier, string attributeName)
        {
            return await attributesClient.GetToDoAttributeAsync(jobIdentifier, attributeName);
        }

        private void ResetFolders()
        {
            // Only a change of project clears the tree. A refresh of the same project keeps the
            // existing subfolders and adds to them.
            if (!applicationState.CurrentProjectPath.Equals(CurrentProjectPath, StringComparison.InvariantCultureIgnoreCase))
            {
                RootFolder.SubFolders.Clear();
                CurrentProjectPath = applicationState.CurrentProjectPath;
            }
        }
        #endregion
    }
}
