/*
 * Drives the reporting tab of project setup: it lists report style sheets grouped by section from
 * the drive viewer client, filtered by a search text, lets the user download one to a chosen
 * folder, and loads the project's chosen style sheets into the inherited file selector.
 * Construction limits the selector to XSLT files and starts the first style sheet load, and each
 * later change of SearchText starts another. LoadAllStyleSheets sets Categories and IsSearching,
 * which the view binds to. The job style sheets attribute is the one setting this tab exposes.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Fusion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Seltevel.Properties;
using System.Linq;

namespace Seltevel.ProjectSetup
{
    public class ProjectSetupReportingViewModel : ProjectSetupFileBaseViewModel
    {
        private readonly IDriveViewerClient driveViewerClient;
        public override string Label { get; } = "Reporting";

        public ProjectSetupReportingViewModel(
            IApplicationState applicationState,
            IAttributesClient attributesClient,
            ILogger logger,
            ITodoSync todoSync,
            IFileSynchronizer fileSync,
            IDriveViewerClient driveViewerClient,
            ILocalJobConverterClient localJobConverterClient,
            IRemoteJobConverterClient remoteJobConverterClient,
            IFileConflictResolver fileConflictResolver,
            ICoordinatesApiClient coordinatesAPIClient) : base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, fileConflictResolver, coordinatesAPIClient)
        {
            this.driveViewerClient = driveViewerClient;
            // Only .xsl and .xslt files can be attached through the selector on this tab.
            FileAttachmentSelector.FileTypes = new[]
            {
                new Fusion.FileType("Style Sheet", new[] {"xslt", "xsl"}),
            };

            // Fire-and-forget: the constructor returns before the load finishes, and SearchText is
            // still null for this first query.
            LoadAllStyleSheets();
        }

        public bool IsVisible { get; set; } = false;
        private bool isSearching;
        public bool IsSearching
        {
            get { return isSearching; }
            set { base.SetValue(ref isSearching, value); }
        }

        /*
         * Dictionary of Sections and their Stylesheets
         */
        private Dictionary<string, ObservableCollection<StyleSheetFiles>> categories = new Dictionary<string, ObservableCollection<StyleSheetFiles>>();
        public Dictionary<string, ObservableCollection<StyleSheetFiles>> Categories
        {
            get
            {
                return categories;
            }
            set
            {
                // Only a different instance is passed on to SetValue, so assigning the same
                // dictionary again raises nothing.
                if (value != categories)
                    base.SetValue(ref categories, value);
            }
        }

        /*
         * True if project has pipelines
         */
        public bool HasPipelines { get; set; }

        /*
         * Filter Search
         */

        private async void LoadAllStyleSheets()
        {
            // Categories is cleared before the call, so the view shows no old sections while
            // IsSearching is true; on failure it stays null and the error is only logged.
            IsSearching = true;
            Categories = null;
            try
            {
                Categories = await driveViewerClient.GetReportStyleSheetsWithSections(SearchText);
            }
            catch (Exception e)
            {
                aot.Error("Loading style sheets failed", e);
            }
            finally
            {
                IsSearching = false;
            }
        }

        private string searchText;
        public string SearchText
        {
            get { return searchText; }
            set
            {
                // SetValue's result gates the reload: setting the same text again starts no query,
                // while each real change starts one.
                if (base.SetValue(ref searchText, value))
                    LoadAllStyleSheets();
            }
        }

        /*
         * Actions for User controls
         */

        [Fusion.CommandHandler]
        public async Task DownloadStyleSheet(object parameter)
        {
            // Only a StyleSheetFiles parameter is acted on; anything else, including null, returns
            // at once.
            if (!(parameter is StyleSheetFiles styleSheet))
                return;

            var saved_DownloadPath = Settings.Default.StyleSheetDownloadFolder;
            // An empty saved folder becomes null, so the picker gets null rather than an empty
            // string as its starting folder.
            var downloadPath = string.IsNullOrEmpty(saved_DownloadPath) ? null : saved_DownloadPath;
            var downloadPath1 = this.Host.UI.ShowFolderPickerDialog("Style Sheet Download Folder", downloadPath);
            try
            {
                // An empty or null choice ends the command without saving the setting or
                // downloading anything.
                if (string.IsNullOrEmpty(downloadPath1))
                    return;
                // The setting is written only when the folder differs, so the next download
                // proposes the last folder used.
                if (downloadPath1 != saved_DownloadPath)
                {
                    Settings.Default.StyleSheetDownloadFolder = downloadPath1;
                    Settings.Default.Save();
                }

                /**
                 * Download Stylesheets to selected folder
                 */
                using (App.Busy())
                {
                    // The downloaded file keeps the style sheet's own name inside the chosen
                    // folder.
                    var saveDownloadPath = Path.Combine(downloadPath1, styleSheet.Name);
                    await driveViewerClient.DownloadFileAsync(styleSheet.Path, saveDownloadPath);
                }
                // After the download the folder itself is passed to Process.Start, which opens it
                // through the shell.
                Process.Start(downloadPath1);
            }
            catch (Exception e)
            {
                // Any failure in saving, downloading or opening is logged and shown to the user as
                // one generic message.
                aot.Error("Download failed", e);
                this.Host.UI.ShowMessageDialog("Download failed", null, "Geometry.Alert", new[] { "TC.Common.Close" });
            }
        }


        protected override async Task InitFileSelector()
        {
            // The work runs through the application dispatcher, and awaiting the Task returned by
            // the async lambda makes this method finish only after both loads complete.
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                // Preload stylesheets into ui
                await driveViewerClient.GetReportStyleSheetsWithSections("");

                // The attribute holds a comma-separated list, e.g. "a.xsl,b.xslt" loads two names;
                // a missing attribute passes null to Load.
                var stylesheets = await GetProjectAttribute(SettingsData.JobStyleSheets);
                FileAttachmentSelector.Load(stylesheets?.Split(','));
            });
        }

        public override IEnumerable<SettingsData> SettingsItems
        {
            get
            {
                // A single multi-file setting under the job style sheets tag is the only item, so
                // DefaultSetting always returns it.
                yield return new SettingsData { ConnectTag= SettingsData.JobStyleSheets, MultiFile = true };
            }
        }

        public override SettingsData DefaultSetting
        {
            get { return SettingsItems.First(); }
        }

    }
}
