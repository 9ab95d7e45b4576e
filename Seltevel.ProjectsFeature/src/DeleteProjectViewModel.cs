/*
 * Removes the local copy of a project through the project synchronizer once the user confirms. The
 * dialog closes with true on success and with false on cancel. If removal fails, the error is
 * logged, the user is told to close the project's files, and the dialog stays open.
 */
using System;
using System.Threading.Tasks;
using Fusion;
using Seltevel.Common;
using Seltevel.ProjectsFeature.ConnectAPI;

namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// The dialog that removes the local copy of a project; it closes with true once the copy is gone.
    /// </summary>
    public class DeleteProjectViewModel : WindowViewModel
    {
        private readonly IProjectSynchronizer projectSynchronizer;
        private readonly ILogger log;

        public DeleteProjectViewModel(IProjectSynchronizer projectSynchronizer, ILogger logger)
        {
            this.projectSynchronizer = projectSynchronizer;
            this.log = logger;
        }

        public ProjectItem Project { get; set; }

        [CommandHandler]
        public async Task Delete()
        {
            try
            {
                // Project must be set before Delete runs. The window closes only after the removal
                // has finished, so a true result means the copy is gone.
                await projectSynchronizer.RemoveProjectAsync(Host, Project.ProjectFolder);
                Window.Close(true);
            }
            catch (Exception exception)
            {
                // The dialog is left open so the user can close the project's files and try again.
                log.Error($"Failed to remove the local copy of project {Project.Name}", exception);
                Host.UI.ShowMessageDialog("The local copy of the project could not be removed. Close the files of the project and try again.", "Remove Project", "Geometry.Alert");
            }
        }

        [CommandHandler]
        public void Cancel()
        {
            Window.Close(false);
        }
    }
}
