using System.Collections.Generic;

namespace Seltevel.ProjectsSync.Model
{
    /// <summary>
    /// What the user configured: the EULA accepted and the projects' download schedules.
    /// </summary>
    public class UserConfiguration
    {
        public string UserAcceptedEulaVersion { get; set; }

        /// <summary>
        /// Starts empty rather than null, so projects can be added at once.
        /// </summary>
        public List<SelteVelProjects> Projects { get; set; } = new List<SelteVelProjects>();
    }
}
