using Seltevel.Common;

namespace Seltevel.ProjectsSync.ScheduleUtils
{
    /// <summary>
    /// The program's state as the background download sees it: its own current project, the rest as the program's.
    /// </summary>
    public interface IScheduleApplicationState : IApplicationState
    {
        /// <summary>
        /// Hides the inherited property to add a setter. ScheduleApplicationState's single property
        /// serves both interfaces.
        /// </summary>
        new string CurrentProjectPath { get; set; }
    }
}
