namespace Seltevel.Common
{
    using Brimeto.Identity;

    /// <summary>
    /// The state of the running program: its folders, the current project and the signed-in user.
    /// </summary>
    public interface IApplicationState
    {
        string AppDataFolder { get; }

        /// <summary>
        /// Gets the folder that holds the local store of each project, a folder per project identifier.
        /// </summary>
        string ConnectStoreFolder { get; }

        string CurrentProjectPath { get; }

        string IntermCurrentProjectPath { get; }

        string GeodataFolder { get; }

        string JobConverterFolder { get; }

        string TIDAuthToken { get; }

        string ConnectUserId { get; }

        string RegionPreference { get; }

        UserInfo CurrentTIDUser { get; }

        LicenseType UserLicenseType { get; }
    }
}
