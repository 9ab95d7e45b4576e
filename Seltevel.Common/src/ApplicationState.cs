namespace Seltevel.Common
{
    using System.IO;
    using Brimeto.Identity;

    /// <summary>
    /// The state of the running program, set as the user signs in and opens projects.
    /// </summary>
    public class ApplicationState : IApplicationState
    {
        private string currentProjectPath;

        public string AppDataFolder { get; set; }

        public string ConnectStoreFolder => AppDataFolder == null ? null : Path.Combine(AppDataFolder, "Projects");

        /// <summary>
        /// Gets or sets the project the program works in: while the user has chosen another project for files from TBC
        /// (<see cref="IntermCurrentProjectPath"/>), that one.
        /// </summary>
        public string CurrentProjectPath
        {
            get => IntermCurrentProjectPath ?? currentProjectPath;
            set => currentProjectPath = value;
        }

        public string IntermCurrentProjectPath { get; set; }

        public string GeodataFolder => AppDataFolder == null ? null : Path.Combine(AppDataFolder, "Geodata");

        public string JobConverterFolder { get; set; }

        public string TIDAuthToken { get; set; }

        public string ConnectUserId { get; set; }

        public string RegionPreference { get; set; }

        public UserInfo CurrentTIDUser { get; set; }

        public LicenseType UserLicenseType { get; set; }
    }
}
