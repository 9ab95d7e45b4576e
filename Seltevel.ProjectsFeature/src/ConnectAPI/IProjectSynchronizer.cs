using Fusion;
using System.Threading;
using System.Threading.Tasks;

namespace Seltevel.ProjectsFeature.ConnectAPI
{
    /// <summary>
    /// Contract for syncing projects between the local client and Connect. Each project is
    /// identified by its local path string. Methods that reach the cloud take an IHost and a
    /// CancellationToken. The address, settings, license, team-member and notification methods take
    /// neither, so callers cannot cancel them. RemovePersonFromProject returns a Task despite
    /// lacking the Async suffix, so it must be awaited like the rest. GetProjectAddress is the only
    /// synchronous member. RemoveProjectAsync affects only the local project list and leaves any
    /// remote project as it is.
    /// </summary>
    public interface IProjectSynchronizer
    {
        /// <summary>
        /// Syncs the metadata of all projects between Client and Connect.
        /// </summary>
        Task SyncProjectsAsync(IHost host, bool isInitial, CancellationToken cancellationToken);
        /// <summary>
        /// Pulls current metadata of a project from Connect to the local project.
        /// </summary>
        Task<ProjectState> PullProjectAsync(IHost host, string projectPath, CancellationToken cancellationToken);
        /// <summary>
        /// Pulls the contents (files, folders) of the project from Connect to local project.
        /// If a local copy of project is not available (ProjectState.CloudOnly), a top level 
        /// folder will be created and rest of the content will attached to that folder.
        /// </summary>
        Task PullProjectContentAsync(IHost host, string projectPath, CancellationToken cancellationToken);
        /// <summary>
        /// Pulls the current set of project member identities (User and Users) from Connect to local project.
        /// </summary>
        Task PullProjectTeamAsync(IHost host, string projectPath, CancellationToken cancellationToken);
        /// <summary>
        /// Pushes a local project to its designated region in the cloud
        /// </summary>
        Task<Brimeto.Connect.Data.Models.Project> PushProjectAsync(IHost host, string path, CancellationToken cancellationToken);
        /// <summary>
        /// Pushes the custom image of a project (overwrites the destination image)
        /// </summary>
        Task PushProjectImageAsync(IHost host, string projectPath, CancellationToken cancellationToken);
        /// <summary>
        /// Removes the project from list of managed projects. Only local project is removed; while remote project, if any, remains untouched.
        /// </summary>
        Task RemoveProjectAsync(IHost host, string path);
        /// <summary>
        /// Provides project address associated with the local project; otherwise default address
        /// </summary>
        ProjectAddress GetProjectAddress(string projectPath);
        /// <summary>
        /// Update address for project (or default address)
        /// </summary>
        Task<bool> UpdateAddressAsync(string projectPath, ProjectAddress address);
        /// <summary>
        /// Provides project settings associated with the local project; otherwise default
        /// </summary>
        Task<Brimeto.Connect.Data.Models.ProjectSettings> GetProjectSettingsAsync(string projectPath);
        /// <summary>
        /// Updates license for a project. (license to be distributed to project users)
        /// </summary>
        Task<bool> UpdateLicenseAsync(string projectPath, string licenseId);
        /// <summary>
        /// Removes (or updates) a team member from project.
        /// </summary>
        Task RemovePersonFromProject(string projectPath, string personIdentifier);
        /// <summary>
        /// Provides project notification settings for specified user profile object.
        /// </summary>
        Task<NotificationSettings> GetProjectNotificationSettingsAsync(string projectPath, string objectName, string activityName);
        /// <summary>
        /// Updates notification settings for specified user profile object.
        /// </summary>
        Task SetProjectNotificationSettingsAsync(
            string projectPath,
            string objectName,
            NotificationSettings notificationSettings);
    }
}
