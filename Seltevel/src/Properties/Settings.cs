/*
 * Keeps per-user values between runs through ApplicationSettingsBase: each property reads and
 * writes the settings indexer under its own name and casts the value to its type. Each default is
 * a string that the settings provider converts to the property's type when no saved value exists.
 */
using System.Configuration;
using Fusion;

namespace Seltevel.Properties
{
    /// <summary>
    /// The user's settings, kept between runs by the .NET settings provider.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// A single synchronized instance that all callers share, so access from several threads
        /// goes through the synchronized wrapper.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get => (bool)this[nameof(UpgradeRequired)]; set => this[nameof(UpgradeRequired)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowEulaOnStartup { get => (bool)this[nameof(ShowEulaOnStartup)]; set => this[nameof(ShowEulaOnStartup)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MoveToCreateJob { get => (bool)this[nameof(MoveToCreateJob)]; set => this[nameof(MoveToCreateJob)] = value; }

        /// <summary>
        /// An empty string is the default for the text settings.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string RegionPreference { get => (string)this[nameof(RegionPreference)]; set => this[nameof(RegionPreference)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastProjectIdentifier { get => (string)this[nameof(LastProjectIdentifier)]; set => this[nameof(LastProjectIdentifier)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UserImageBase64 { get => (string)this[nameof(UserImageBase64)]; set => this[nameof(UserImageBase64)] = value; }

        /// <summary>
        /// The CSDlg position and size default to 0 until values are saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double CSDlgTop { get => (double)this[nameof(CSDlgTop)]; set => this[nameof(CSDlgTop)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double CSDlgLeft { get => (double)this[nameof(CSDlgLeft)]; set => this[nameof(CSDlgLeft)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double CSDlgHeight { get => (double)this[nameof(CSDlgHeight)]; set => this[nameof(CSDlgHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double CSDlgWidth { get => (double)this[nameof(CSDlgWidth)]; set => this[nameof(CSDlgWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CSDlgMaximized { get => (bool)this[nameof(CSDlgMaximized)]; set => this[nameof(CSDlgMaximized)] = value; }

        /// <summary>
        /// The default text "Metres" is converted to the LengthUnit value of that name, while
        /// PipelineDistanceUnit keeps the same text as a plain string.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Metres")]
        public LengthUnit JobUnitSystem { get => (LengthUnit)this[nameof(JobUnitSystem)]; set => this[nameof(JobUnitSystem)] = value; }

        [UserScopedSetting, DefaultSettingValue("Metres")]
        public string PipelineDistanceUnit { get => (string)this[nameof(PipelineDistanceUnit)]; set => this[nameof(PipelineDistanceUnit)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProjectJobsDownloadFolder { get => (string)this[nameof(ProjectJobsDownloadFolder)]; set => this[nameof(ProjectJobsDownloadFolder)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SelectedPipelineReportIds { get => (string)this[nameof(SelectedPipelineReportIds)]; set => this[nameof(SelectedPipelineReportIds)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string StyleSheetDownloadFolder { get => (string)this[nameof(StyleSheetDownloadFolder)]; set => this[nameof(StyleSheetDownloadFolder)] = value; }
    }
}
