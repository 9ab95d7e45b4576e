using Seltevel.ProjectsSync.Model;

namespace Seltevel.ProjectsSync.Interface
{
    public interface IAutoDownloader
    {
        /// <summary>
        /// Starts or stops the minute timer that looks for due downloads.
        /// </summary>
        void TimerHandler(bool isStop = false);

        /// <summary>
        /// Called with a project whose schedule changed; isDeleted marks it as removed.
        /// </summary>
        void UpdateProjectQueue(SelteVelProjects project, bool isDeleted = false);
    }
}
