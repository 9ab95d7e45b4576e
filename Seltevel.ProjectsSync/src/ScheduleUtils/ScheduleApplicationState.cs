using Brimeto.Identity;
using Seltevel.Common;

namespace Seltevel.ProjectsSync.ScheduleUtils
{
    /// <summary>
    /// The program's state, with a current project of its own, so that a background download does not change the project the user works in.
    /// </summary>
    public class ScheduleApplicationState : IScheduleApplicationState
    {
        private readonly IApplicationState applicationState;

        public ScheduleApplicationState(IApplicationState applicationState)
        {
            this.applicationState = applicationState;
        }

        /// <summary>
        /// Stored here and never passed on, so setting it leaves the program's own current project
        /// unchanged. It starts null.
        /// </summary>
        public string CurrentProjectPath { get; set; }

        public string AppDataFolder => applicationState.AppDataFolder;

        public string ConnectStoreFolder => applicationState.ConnectStoreFolder;

        /// <summary>
        /// Read through from the program's state, unlike CurrentProjectPath, so it can still name
        /// the user's project.
        /// </summary>
        public string IntermCurrentProjectPath => applicationState.IntermCurrentProjectPath;

        public string GeodataFolder => applicationState.GeodataFolder;

        public string JobConverterFolder => applicationState.JobConverterFolder;

        /// <summary>
        /// Read through on every access rather than copied here.
        /// </summary>
        public string TIDAuthToken => applicationState.TIDAuthToken;

        public string ConnectUserId => applicationState.ConnectUserId;

        public string RegionPreference => applicationState.RegionPreference;

        public UserInfo CurrentTIDUser => applicationState.CurrentTIDUser;

        public LicenseType UserLicenseType => applicationState.UserLicenseType;
    }
}
