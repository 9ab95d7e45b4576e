using System.Collections.Generic;
using System.Linq;

namespace Seltevel
{
    /// <summary>
    /// The Connect attributes in which the program keeps the settings of a project and of its jobs, and how a file is tagged with one.
    /// </summary>
    public class SettingsData
    {
        /// <summary>
        /// The version of the attribute set; a project checked with another version is checked again.
        /// </summary>
        public const string Version = "1";

        /// <summary>
        /// These names are the keys stored in Connect. Renaming one leaves existing projects'
        /// values under the old name.
        /// </summary>
        public const string ProjectReferenceFilesTag = "Seltevel.ProjectReferenceFiles";
        public const string FeatureCodeLibrary = "Seltevel.FeatureCodeLibrary";
        public const string PipelinesReferenceFilesTag = "Seltevel.PipelinesReferenceFiles";
        public const string Pipelines = "Seltevel.Pipelines";
        public const string WebMapService = "Seltevel.WebMapService";
        public const string CoordinateSystemFileTag = "Seltevel.CoordinateSystemFile";
        public const string JobTemplateFileTag = "Seltevel.JobTemplateFile";
        public const string JobStyleSheets = "Seltevel.JobStyleSheets";
        public const string TallyReportStyleSheets = "Seltevel.TallyReportStyleSheets";
        public const string TallyingGSXmlFile = "Seltevel.TallyingGSXmlFile";
        public const string TallyingJOTFile = "Seltevel.TallyingJOTFile";
        public const string CustomerReferenceTag = "Seltevel.CustomerReference";
        public const string AddressGeometryTag = "Seltevel.AddressGeometry";
        public const string TallyUploadFolderId = "Seltevel.TallyUploadFolderId";
        public const string TallyMasterFolderId = "Seltevel.TallyMasterFolderId";

        public const string JobAttachmentNameTag = "Seltevel.JobAttachmentName";
        public const string JobFolderLocation = "Seltevel.JobFolderLocation";
        public const string JobLatestDownload = "Seltevel.JobLatestDownload";
        public const string JobAssociatedFiles = "Seltevel.JobAssociatedFiles";
        public const string TBCProjectId = "Seltevel.TBCProjectId";
        public const string LinkedFilesTag = "Seltevel.LinkedFiles";
        public const string ActiveMapFilesTag = "Seltevel.ActiveMapFiles";

        /// <summary>
        /// The Connect folder the field crews put new tallies into, and the one that keeps the primary tallies.
        /// </summary>
        public const string PipelineInbox = "Pipelines/Inbox";
        /// <summary>
        /// Both are Connect folder paths written with forward slashes; the second name contains
        /// spaces.
        /// </summary>
        public const string PipelineTallyFileFolder = "Pipelines/Primary Tally Files";

        /// <summary>
        /// The ten project attributes holding file identifiers. ProjectSettings adds four more,
        /// giving 14; the two tally folder ids are not file attributes. Pipelines is in neither
        /// list. Lookups are exact, case-sensitive matches.
        /// </summary>
        private static readonly string[] ProjectFileSettings =
        {
            ProjectReferenceFilesTag, FeatureCodeLibrary, PipelinesReferenceFilesTag, WebMapService, CoordinateSystemFileTag,
            JobTemplateFileTag, JobStyleSheets, TallyReportStyleSheets, TallyingGSXmlFile, TallyingJOTFile
        };

        /// <summary>
        /// The three job attributes holding file identifiers. JobSettings adds four more, giving 7.
        /// </summary>
        private static readonly string[] JobFileSettings = { LinkedFilesTag, ActiveMapFilesTag, JobAssociatedFiles };

        /// <summary>
        /// Gets the attributes each project has.
        /// </summary>
        public static IEnumerable<string> ProjectSettings => ProjectFileSettings.Concat(new[] { CustomerReferenceTag, AddressGeometryTag, TallyUploadFolderId, TallyMasterFolderId });

        /// <summary>
        /// Gets the attributes each job (todo) has.
        /// </summary>
        public static IEnumerable<string> JobSettings => JobFileSettings.Concat(new[] { JobAttachmentNameTag, JobFolderLocation, JobLatestDownload, TBCProjectId });

        /// <summary>
        /// Determines whether a project attribute holds file identifiers.
        /// </summary>
        public static bool IsFileAttribute(string name) => ProjectFileSettings.Contains(name);

        /// <summary>
        /// Determines whether a job attribute holds file identifiers.
        /// </summary>
        public static bool IsTodoFileAttribute(string name) => JobFileSettings.Contains(name);

        /// <summary>
        /// Gets or sets the attribute that a file is tagged with.
        /// </summary>
        public string ConnectTag { get; set; }

        /// <summary>
        /// Gets or sets whether the attribute holds several files.
        /// </summary>
        public bool MultiFile { get; set; }
    }
}
