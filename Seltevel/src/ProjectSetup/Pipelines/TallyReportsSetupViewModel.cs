/*
 * Sets up the project's tally report stylesheets as a single multi-file setting and fills the file
 * selector from the project attribute that lists them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The project's tally report stylesheets, which the pipeline dashboard offers as reports.
    /// </summary>
    public class TallyReportsSetupViewModel : ProjectSetupFileBaseViewModel
    {
        /// <summary>
        /// One shared settings item serves as the page's only setting and its default; MultiFile
        /// lets it hold several files.
        /// </summary>
        private static readonly SettingsData TallyReports = new SettingsData { ConnectTag = SettingsData.TallyReportStyleSheets, MultiFile = true };

        public TallyReportsSetupViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger,
            ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient, IFileConflictResolver fileConflictResolver, ICoordinatesApiClient coordinatesAPIClient)
            : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, fileConflictResolver, coordinatesAPIClient)
        {
        }

        public override string Label { get; } = "Tally reports";

        public override IEnumerable<SettingsData> SettingsItems { get; } = new[] { TallyReports };

        public override SettingsData DefaultSetting => TallyReports;

        protected override async Task InitFileSelector()
        {
            // The selector is cleared and reloaded on the UI dispatcher, with the attribute read
            // awaited inside that call.
            await Fusion.App.Current.Dispatcher.Invoke(async () =>
            {
                FileAttachmentSelector?.Clear();
                // The attribute holds comma-separated entries, so "a,b" loads two; a missing
                // attribute passes null.
                FileAttachmentSelector.Load((await GetProjectAttribute(SettingsData.TallyReportStyleSheets))?.Split(','));
            });
        }
    }
}
