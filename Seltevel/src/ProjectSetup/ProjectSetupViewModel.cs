/*
 * Holds the selection flags of the project setup tabs and blocks leaving the download tab while
 * its settings are invalid. The Details, Templates, Reference, Reporting and Team setters pass the
 * requested value through HandleViewChange. When the download tab is selected, that call validates
 * and saves the download settings, and if they are invalid it shows a dialog and forces the value
 * to false. The download page registers its validator through SetDownloadSetup; when its settings
 * are valid, the schedule is saved to the user configuration and handed to the auto-downloader.
 */
using Seltevel.Common;
using Seltevel.ProjectsSync.Interface;
using Fusion;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data;

namespace Seltevel.ProjectSetup
{
    public class ProjectSetupViewModel : ViewModel
    {
        private readonly ILogger log;
        private readonly IApplicationState applicationState;
        private readonly IUserConfigHandler UserConfigHandler;
        private readonly IAutoDownloader autoDownloader;

        /// <summary>
        /// Names of the setup views, one per tab.
        /// </summary>
        public const string DetailsView = "Seltevel.ProjectSetupDetailsView";
        public const string TemplatesView = "Seltevel.ProjectSetupTemplatesView";
        public const string ReferenceView = "Seltevel.ProjectSetupReferenceView";
        public const string ReportingView = "Seltevel.ProjectSetupReportingView";
        public const string TeamView = "Seltevel.ProjectSetupTeamView";
        public const string DownloadView = "Seltevel.ProjectSetupDownloadView";
        public const string PipelinesView = "Seltevel.ProjectSetupPipelinesView";

        /// <summary>
        /// Validator for the download page; only a ProjectSetupDownloadViewModel supplies the
        /// schedule that gets saved.
        /// </summary>
        private IProjectSetupValidate DownloadSetup;
        public ProjectSetupViewModel(ILogger logger, IApplicationState applicationState, IUserConfigHandler userConfig, IAutoDownloader autoDownloader)
        {
            this.log = logger;
            this.applicationState = applicationState;
            UserConfigHandler = userConfig;
            this.autoDownloader = autoDownloader;
        }

        /// <summary>
        /// The details tab starts selected.
        /// </summary>
        private bool detailsSelected = true;
        public bool DetailsSelected
        {
            get => detailsSelected;
            // Runs validation before storing; e.g. with the download tab selected and its settings
            // invalid, setting true stores false and shows the dialog.
            set => SetValue(ref detailsSelected, HandleViewChange(value), nameof(DetailsSelected));
        }

        private bool templatesSelected;
        public bool TemplatesSelected
        {
            get => templatesSelected;
            set => SetValue(ref templatesSelected, HandleViewChange(value), nameof(TemplatesSelected));
        }

        private bool referenceSelected;
        public bool ReferenceSelected
        {
            get => referenceSelected;
            set => SetValue(ref referenceSelected, HandleViewChange(value), nameof(ReferenceSelected));
        }

        private bool reportingSelected;
        public bool ReportingSelected
        {
            get => reportingSelected;
            set => SetValue(ref reportingSelected, HandleViewChange(value), nameof(ReportingSelected));
        }

        private bool teamSelected;
        public bool TeamSelected
        {
            get => teamSelected;
            set => SetValue(ref teamSelected, HandleViewChange(value), nameof(TeamSelected));
        }

        private bool downloadSelected;
        public bool DownloadSelected
        {
            get => downloadSelected;
            // Selecting the download tab itself skips validation, as does selecting pipelines.
            set => SetValue(ref downloadSelected, value, nameof(DownloadSelected));
        }

        private bool pipelinesSelected;
        public bool PipelinesSelected
        {
            get { return pipelinesSelected; }
            set
            {
                SetValue(ref pipelinesSelected, value, nameof(PipelinesSelected));
            }
        }
        /// <summary>
        /// Always true, so the pipelines tab is never hidden.
        /// </summary>
        public bool ShowPipelines => true;

        [PublishedMethod(InvokeIn.Attached)]
        public async Task<bool> HandleDownloadViewValidation()
        {
            // Task.Delay(0) returns a completed task, so the body runs synchronously; the result
            // is true when the download settings failed validation.
            await Task.Delay(0);

            // Validating View change to DownloadView.
            return !HandleViewChange(true);
        }

        /// <summary>
        /// Also called for deselection, so a false value still triggers validation and possibly the
        /// dialog.
        /// </summary>
        public bool HandleViewChange(bool selectedViewBool)
        {
            // If it already DownloadView or it is valid then go to the requested view.
            if (!ValidateAndSaveDownloadSettings())
            {
                Host.UI.ShowMessageDialog("TC.Common.MandateFieldsDescription", "TC.Common.ProjectDownloadSettingCaption");
                // Go back to the DownloadView
                selectedViewBool = false;
            }

            return selectedViewBool;
        }

        public bool ValidateAndSaveDownloadSettings()
        {
            // Nothing to validate or save while another tab is selected.
            if (!downloadSelected)
            {
                return true;
            }

            var validDownload = ValidateDownloadSetup();
            // The project is read even when validation failed; only the saving below depends on
            // the result.
            using (var storage = new Storage(applicationState.CurrentProjectPath))
            {
                var project = storage.Project.Get();
                var schedule = (DownloadSetup as ProjectSetupDownloadViewModel)?.Schedule;

                if (validDownload && schedule != null)
                {
                    // The schedule is stored under the project identifier, then the name and path
                    // are recorded, and the auto-download queue gets this project's entry plus a
                    // flag that is true for a MANUAL frequency.
                    UserConfigHandler[project.Identifier] = schedule;
                    UserConfigHandler.SetProjectProperties(project.Identifier, project.Name, applicationState.CurrentProjectPath);
                    autoDownloader.UpdateProjectQueue(UserConfigHandler.userConfiguration.Projects.FirstOrDefault(x => x.ProjectID == project.Identifier), schedule.Frequency.Type == ProjectsSync.Model.SyncFrequency.MANUAL);
                }
            }

            return validDownload;
        }

        private bool ValidateDownloadSetup()
        {
            // No registered download page means nothing to validate.
            if (DownloadSetup == null)
            {
                return true;
            }

            return DownloadSetup.ValidateSetup();
        }

        /// <summary>
        /// Until this is called, the download settings always count as valid.
        /// </summary>
        public void SetDownloadSetup(IProjectSetupValidate downloadSetup)
        {
            DownloadSetup = downloadSetup;
        }
    }
}
