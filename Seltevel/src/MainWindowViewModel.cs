/*
 * Drives the application's main window. It tracks the signed-in user, the open project and the
 * current view, and sits between the host's published-method calls and shared application state.
 * After login, Login_UserAuthenticated stores the session and works out the licence type; on its
 * first run after construction or sign-out it also loads settings and opens the first view. View
 * requests that arrive before that point are queued in pendingViewChanges. DoChangeView records a
 * back history, and backViewMap sets the Back target and label. A dispatcher timer checks
 * connectivity every 10 seconds and refreshes the login token; a separate timer re-checks for
 * updates each morning.
 */
namespace Seltevel
{
    using AutoUpdaterDotNET;
    using Seltevel.Common;
    using Seltevel.Common.Analytics;
    using Seltevel.ConnectAPI;
    using Seltevel.Jobs;
    using Seltevel.OtherAPIs;
    using Seltevel.ProjectsFeature;
    using Seltevel.ProjectsSync;
    using Seltevel.ProjectsSync.Interface;
    using Seltevel.Properties;
    using Seltevel.Utils;
    using CsvHelper.Configuration;
    using Fusion;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Timer = System.Timers.Timer;
    using AuthenticationResult = global::Brimeto.Identity.AuthenticationResult;
    using License = global::Brimeto.Connect.Client.Models.License;
    using Project = global::Brimeto.Connect.Data.Models.Project;
    using Brimeto.Connect.Client;
    using Brimeto.Connect.Client.Models;
    using Brimeto.Connect.Data;
    using Brimeto.Connect.Data.Models;
    using Brimeto.Connect.Data.Sync;
    using global::Brimeto.Identity;
    using System.Windows;
    using global::FenraLor.Pipelines.API;

    public class MainWindowViewModel : WindowViewModel, IDisposable
    {
        /// <summary>
        /// The registered views. allViews and backViewMap are keyed by ViewName, so each name here
        /// must stay unique.
        /// </summary>
        public static readonly SeltevelView ListProjects =
            new SeltevelView { ViewName = "Projects.ProjectLibrary", ViewTitle = "Projects", HelpTopic = "projects.htm" };
        public static readonly SeltevelView ProjectSetup =
            new SeltevelView { ViewName = "Seltevel.ProjectSetupView", ViewTitle = "Project Properties", HelpTopic = "project-properties.htm" };
        public static readonly SeltevelView CreateJob =
            new SeltevelView { ViewName = "Seltevel.CreateJobView", ViewTitle = "Create a Job", HelpTopic = "to-create-a-job.htm" };
        public static readonly SeltevelView ProjectContent =
            new SeltevelView { ViewName = "Seltevel.ProjectContent", ViewTitle = "Project Overview" };
        public static readonly SeltevelView ReviewJob =
            new SeltevelView { ViewName = "Seltevel.JobReview", ViewTitle = "Job Review", HelpTopic = "reviewing-jobs.htm" };
        public static readonly SeltevelView MergeTally =
            new SeltevelView { ViewName = "Seltevel.MergeTallyView", ViewTitle = "Merge Tally", HelpTopic = "merge-tally-updates.htm" };
        public static readonly SeltevelView PipelineDashboard =
            new SeltevelView { ViewName = "Seltevel.PipelineDashboardView", ViewTitle = "Pipeline Dashboard", HelpTopic = "pipeline-dashboard.htm" };
        /// <summary>
        /// Country code compared against the geo-IP result during login; a match shows a dialog and
        /// shuts the host down.
        /// </summary>
        private const string ChinaCountryCode = "CN";
        /// <summary>
        /// Lookup from ViewName to view. DoChangeView indexes it directly to save the prior view,
        /// so any view that can be current must be listed here.
        /// </summary>
        private static readonly Dictionary<string, SeltevelView> allViews =
            new Dictionary<string, SeltevelView>
            {
                { ListProjects.ViewName, ListProjects },
                { ProjectSetup.ViewName, ProjectSetup },
                { CreateJob.ViewName, CreateJob },
                { ProjectContent.ViewName, ProjectContent },
                { ReviewJob.ViewName, ReviewJob },
                { MergeTally.ViewName, MergeTally },
                { PipelineDashboard.ViewName, PipelineDashboard }
            };
        /// <summary>
        /// Fixed Back target for each view. ListProjects maps to null, which DoChangeView turns
        /// into an empty BackLabel. Every other view goes back to ProjectContent, and
        /// ProjectContent goes back to ListProjects.
        /// </summary>
        private static readonly Dictionary<string, SeltevelView> backViewMap =
            new Dictionary<string, SeltevelView>
            {
                { ListProjects.ViewName, null },
                { ProjectContent.ViewName, ListProjects },
                { ProjectSetup.ViewName, ProjectContent },
                { MergeTally.ViewName, ProjectContent },
                { PipelineDashboard.ViewName, ProjectContent },
                { ReviewJob.ViewName, ProjectContent },
                { CreateJob.ViewName, ProjectContent }
            };
        /// <summary>
        /// Holds the concrete ApplicationState produced by the cast in the constructor; if the
        /// injected object is another IApplicationState implementation, this is null.
        /// </summary>
        private readonly ApplicationState applicationState;
        private readonly IAttributesClient attributesClient;
        private readonly ILogger log;
        private readonly ICoordinatesApiClient coordinatesApiClient;
        private readonly IDriveViewerClient driveViewerClient;
        private readonly IBrimetoConnectClient connectClient;
        private readonly IFileSynchronizer fileSync;
        private readonly IRemoteJobConverterClient remoteJobConverterClient;
        private readonly ILocalJobConverterClient converterProcessClient;
        private readonly IGeoIPClient geoIPClient;
        private readonly IPipelinesServiceClient pipelinesSvcClient;
        private readonly IAutoDownloader autoDownloader;
        private UserInfo currentUser;
        private string backLabel = string.Empty;
        private bool canChangeView = true;
        private Project currentProject;
        /// <summary>
        /// Set by OnEulaShown so ShowEula stops asking for the EULA during this session; volatile
        /// because it can be read and written on different threads.
        /// </summary>
        private volatile bool eulaShown;
        private bool isOffline;
        private bool isUpdateAvailable;
        private IEnumerable<License> userLicenses;
        /// <summary>
        /// Connectivity and token-expiry poll. Started on successful login and stopped on sign-out
        /// or when a refresh fails.
        /// </summary>
        private DispatcherTimer connectivityCheckTimer;
        /// <summary>
        /// Daily update-check timer. InitiateUpdateTimer replaces it on every check, so this always
        /// points at the latest instance.
        /// </summary>
        private Timer UpdateCheckTimer;
        /// <summary>
        /// Set before AttemptRefreshLogin and cleared in its continuation's finally block, so
        /// CheckConnectivity does not start a second refresh while one is in progress.
        /// </summary>
        private bool isTokenRefreshing;
        private readonly IUserConfigHandler userConfig;
        private string viewName;
        /// <summary>
        /// Flags for the licence limits already warned about. License_LimitReached ORs a flag in so
        /// the dialog for that limit is shown only once per instance.
        /// </summary>
        private LicenseLimitType reportedLicenseLimits;
        /// <summary>
        /// True until the first-login setup in Login_UserAuthenticated has run, and set back to
        /// true by OnSignOut. While it is true, view changes are queued instead of applied.
        /// </summary>
        private volatile bool needInit = true;
        /// <summary>
        /// View requests received before initialisation, keyed by view. A second request for the
        /// same view keeps the first parameter because ContainsKey prevents a duplicate Add.
        /// </summary>
        private Dictionary<SeltevelView, object> pendingViewChanges = new Dictionary<SeltevelView, object>();

        /// <summary>
        /// View and parameter that were current before the last change. LoadView uses them to
        /// restore the view after a project opens, and GoBack uses them as a fallback.
        /// </summary>
        private SeltevelView priorView;
        private object priorViewParameter;
        /// <summary>
        /// Starts at MaxValue, so before login the expiry check in CheckConnectivity is never under
        /// 15 minutes and no refresh is attempted.
        /// </summary>
        private DateTime tidAccessTokenExpiryUTC = DateTime.MaxValue;

        [Obsolete("For designer")]
        public MainWindowViewModel()
        {
        }

        /// <summary>
        /// Takes the service clients by injection. This must run on the UI thread, because the
        /// connectivity timer is bound to Dispatcher.CurrentDispatcher and its callback shows
        /// dialogs.
        /// </summary>
        public MainWindowViewModel(IApplicationState applicationState,
                                   IAttributesClient attributesClient,
                                   ILogger logger,
                                   ICoordinatesApiClient coordinatesApiClient,
                                   IDriveViewerClient driveViewerClient,
                                   IBrimetoConnectClient connectClient,
                                   IFileSynchronizer fileSync,
                                   IRemoteJobConverterClient remoteJobConverterClient,
                                   ILocalJobConverterClient converterProcessClient,
                                   IPipelinesServiceClient pipelinesSvcClient,
                                   IGeoIPClient geoIPClient,
                                   IAutoDownloader autoDownloader,
                                   IUserConfigHandler userConfig)
        {
            // Uses an as-cast to the concrete type, because members such as UserLicenseType and
            // CurrentTIDUser are set on ApplicationState itself.
            this.applicationState = applicationState as ApplicationState;
            this.attributesClient = attributesClient;
            this.log = logger;
            this.coordinatesApiClient = coordinatesApiClient;
            this.driveViewerClient = driveViewerClient;
            this.connectClient = connectClient;
            this.fileSync = fileSync;
            this.remoteJobConverterClient = remoteJobConverterClient;
            this.converterProcessClient = converterProcessClient;
            this.geoIPClient = geoIPClient;
            this.pipelinesSvcClient = pipelinesSvcClient;
            this.autoDownloader = autoDownloader;
            // The DispatcherTimer constructor that takes a callback starts the timer straight
            // away, so the Stop on the next line keeps it idle until a user has logged in.
            this.userConfig = userConfig;            connectivityCheckTimer = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Normal, CheckConnectivity, Dispatcher.CurrentDispatcher);
            connectivityCheckTimer.Stop();
            log.Info("connectivity timer - stopped");
            // Stores the callback in the event field and subscribes it to
            // UpdateService.UpdateInfo, so update results set IsUpdateAvailable.
            this.CheckForUpdatesAction = this.CheckForUpdatesCallback;
            UpdateService.UpdateInfo += this.CheckForUpdatesAction;

            // Runs an update check at once. CheckForUpdate also creates UpdateCheckTimer, which
            // Login_UserAuthenticated later restarts with Start.
            CheckForUpdate(this, null);
        }



        /// <summary>
        /// When true, DoChangeView tries to reopen the last project whenever no project is loaded.
        /// </summary>
        public bool RunningWithTBC { get; set; }

        /// <summary>
        /// True when the EULA should be displayed. It is true if the user's accepted EULA version
        /// is not "2.0" and a user configuration exists. Otherwise it follows
        /// Settings.Default.ShowEulaOnStartup and stays true only until OnEulaShown runs. Example:
        /// a stored version of "1.0" gives true; "2.0" with ShowEulaOnStartup on and the EULA
        /// already shown gives false.
        /// </summary>
        public bool ShowEula
        {
            get
            {
                // A null stored version is compared as an empty string, so it never matches "2.0"
                // and forces the EULA to show.
                if (userConfig.userConfiguration == null ||
                    "2.0".Equals(userConfig.UserAcceptedEulaVersion ?? "", StringComparison.InvariantCultureIgnoreCase))
                {
                    return Settings.Default.ShowEulaOnStartup ? !this.eulaShown : false;
                }
                return true;
            }
        }

        public bool IsOffline
        {
            get { return this.isOffline; }
            set
            {
                // Logs only when the value actually changes; SetValue then raises the property
                // notification.
                if (this.isOffline != value)
                    log.Info($"network check changed- IsOffline =  {isOffline}");
                this.SetValue(ref this.isOffline, value);
            }
        }

        /// <summary>
        /// Setting the user also refreshes UserDescription, but only when SetValue reports a
        /// change.
        /// </summary>
        public UserInfo CurrentUser
        {
            get { return this.currentUser; }
            set
            {
                if (this.SetValue(ref this.currentUser, value))
                {
                    RaisePropertyChanged(nameof(UserDescription));
                }
            }
        }

        /// <summary>
        /// Raw avatar bytes. ApplySavedUserImage, ClearUserImage and LoadUserImage set this and
        /// raise the notification themselves, because the setter is a plain auto-property.
        /// </summary>
        public byte[] UserImage { get; private set; }

        /// <summary>
        /// Shows "Personal license" for LicenseType.Professional and "Business license" for any
        /// other type. Login_UserAuthenticated raises a change for it after setting
        /// UserLicenseType.
        /// </summary>
        public string LicenseInfo
        {
            get
            {
                var licenseDescription = "Unlimited (exempt)";
                if (applicationState.UserLicenseType == LicenseType.Professional)
                {
                    licenseDescription = "Personal";
                }
                else
                {
                    licenseDescription = "Business";
                }
                return licenseDescription + " license";
            }
        }

        /// <summary>
        /// Formats as "Given Family (email)" from CurrentUser, or returns an empty string when no
        /// user is set.
        /// </summary>
        public string UserDescription
        {
            get
            {
                return this.CurrentUser != null ?
                    $"{this.CurrentUser.GivenName} {this.CurrentUser.FamilyName} ({this.CurrentUser.Email})"
                    : string.Empty;
            }
        }

        public string BackLabel
        {
            get { return this.backLabel; }
            set { this.SetValue(ref this.backLabel, value); }
        }

        /// <summary>
        /// False while a project save is running (see Seltevel_ProjectSave), so the UI can block
        /// navigation.
        /// </summary>
        public bool CanChangeView
        {
            get
            {
                return this.canChangeView;
            }

            set
            {
                this.SetValue(ref this.canChangeView, value);
            }
        }

        public string CurrentTitle
        {
            get
            {
                if (string.IsNullOrEmpty(ViewName))
                {
                    return null;
                }
                // An unregistered ViewName gives a null title instead of throwing.
                var current = MainWindowViewModel.allViews.ContainsKey(ViewName) ? MainWindowViewModel.allViews[ViewName] : null;
                if (current == null)
                {
                    return null;
                }
                if (current == ReviewJob && ViewParameter is JobListItem)
                {
                    return $"Reviewing job '{((JobListItem)ViewParameter).Job.Name}'";
                }
                if (current == CreateJob && ViewParameter is Todo)
                {
                    return $"Editing job '{((Todo)ViewParameter).Title}'";
                }
                if (current == ProjectSetup && this.CurrentProject != null)
                {
                    return $"'{this.CurrentProject.Name}' Properties";
                }
                return current.ViewTitle;
            }
        }

        /// <summary>
        /// Changing the project also raises CurrentTitle, because the ProjectSetup title includes
        /// the project name.
        /// </summary>
        public Project CurrentProject
        {
            get
            {
                return this.currentProject;
            }
            set
            {
                this.SetValue(ref this.currentProject, value);
                // Raised even when SetValue reports no change.
                RaisePropertyChanged(nameof(CurrentTitle));
            }
        }

        public bool IsUpdateAvailable
        {
            get { return this.isUpdateAvailable; }
            set { this.SetValue(ref this.isUpdateAvailable, value); }
        }

        /// <summary>
        /// Back command. It asks two host-side handlers whether navigation should be stopped before
        /// calling SeltevelDesktop_GoBack. Any exception is logged and the view stays as it is.
        /// </summary>
        [CommandHandler]
        public async Task Back(object parameter)
        {
            try
            {
                // Only on the project properties view does the download-settings validator get a
                // chance to cancel; a true result from it stops navigation.
                if (IsPropertyView())
                {
                    if (await Host.Invoke<HandleDownloadViewValidation, Boolean>(m => m()))
                    {
                        return;
                    }
                }

                // A true result from the GoBackBlocked handler cancels the navigation.
                var block = await Host.Invoke<GoBackBlocked, bool>(m => m());
                if (!block)
                {
                    await this.SeltevelDesktop_GoBack();
                }
            }
            catch (Exception exc)
            {
                this.log.Error("Failed to go back to prior view", exc);
            }
        }

        /// <summary>
        /// True only when the current view is ProjectSetup and a project is open, matching the
        /// condition CurrentTitle uses for the properties title.
        /// </summary>
        private bool IsPropertyView()
        {
            if (string.IsNullOrEmpty(ViewName))
            {
                return false;
            }
            var current = MainWindowViewModel.allViews.ContainsKey(ViewName) ? MainWindowViewModel.allViews[ViewName] : null;
            if (current == null)
            {
                return false;
            }
            if (current == ProjectSetup && this.CurrentProject != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops the periodic work, asks the host to sign out, and sets needInit so the next login
        /// runs the full first-login setup again and queues early view requests.
        /// </summary>
        [CommandHandler]
        public void OnSignOut(object parameter)
        {
            // Stopping the poll first prevents a token refresh or reconnect prompt from firing
            // during sign-out.
            connectivityCheckTimer.Stop();
            log.Info("Connectivity timer stopped - (OnSignOut())");
            autoDownloader?.TimerHandler(true);//Condition added as auto downloader can be null as we are calling on sign out before user login as well.
            Host.Invoke<SignOut>(m => m());
            this.needInit = true;
            ClearUserImage();
        }

        /// <summary>
        /// Shows the no-connection dialog with Close and Settings buttons and returns true only
        /// when Close was chosen. isProxyError is only logged; the message is the same in both
        /// cases.
        /// </summary>
        private bool CanCloseApplication(bool isProxyError)
        {
            log.Info($"CanCloseApplication() isProxyError- {isProxyError}");
            string message = "Online.NoConnection";
            var result = Host.UI.ShowMessageDialog(message,
                  "BrimetoConnect.Name",
                  "Geometry.Alert",
                  new[] { "TC.Common.Close", "TC.Common.Settings" },
                    null, null);

            // The dialog returns the key of the pressed button, so the result is compared with the
            // Close key and not with displayed text.
            return result.Equals("TC.Common.Close", StringComparison.InvariantCulture);
        }

        [CommandHandler]
        public void ShowProfile(object parameter)
        {
            Process.Start(Config.ConnectApp + "#/profile");
        }

        [CommandHandler]
        public void ShowAccount(object parameter)
        {
            Process.Start(Config.EcomWebPortal + "/account");
        }

        /// <summary>
        /// async void because it is a command handler. The try/catch keeps an exception from
        /// GetRegions or the dialog from escaping to the dispatcher.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async void ShowSettings(object parameter)
        {
            try
            {
                // Region names come from the Connect client's configuration, which GetRegions
                // reads on first use.
                var regions = await GetRegions();
                Host.UI.ShowDialog("Seltevel.AppSettingsView", regions);
            }
            catch (Exception exc)
            {
                this.log.Error("Failed to launch settings dialog", exc);
            }
        }

        [CommandHandler(MeasurePerformance = false)]
        public void ShowAbout(object parameter)
        {
            try
            {
                Host.UI.ShowDialog("Seltevel.AppAboutView", null);
            }
            catch (Exception exc)
            {
                this.log.Error("Failed to open the application About dialog", exc);
            }
        }

        /// <summary>
        /// Opens help for the current view's HelpTopic. It falls back to "Default.htm" when no view
        /// is set, the view is unregistered, or the view has no topic, as ProjectContent does.
        /// </summary>
        [CommandHandler]
        public void ShowHelp(object parameter)
        {
            var currentView = ViewName != null && MainWindowViewModel.allViews.ContainsKey(ViewName) ? MainWindowViewModel.allViews[ViewName] : null;
            var helpTopic = currentView?.HelpTopic ?? "Default.htm";
            this.Host.UI.Help.RequestHelp(helpTopic);
        }

        [CommandHandler]
        public void ShowBrimetoPrivacyDoc(object parameter)
        {
            Process.Start(@"https://privacy.example/data-privacy-center");
        }

        #region Public Members

        public string ViewName
        {
            get { return this.viewName; }
            set { this.SetValue(ref this.viewName, value); }
        }

        public object ViewParameter { get; set; }

        /// <summary>
        /// Holds CheckForUpdatesCallback and is subscribed to UpdateService.UpdateInfo in the
        /// constructor.
        /// </summary>
        public event EventHandler<UpdateInfoEventArgs> CheckForUpdatesAction;

        #endregion

        #region Published Methods

        /// <summary>
        /// Marks the EULA as shown for this session and raises ShowEula so bindings re-read it,
        /// which now gives false unless the stored accepted version differs from "2.0".
        /// </summary>
        [PublishedMethod]
        public void OnEulaShown()
        {
            this.eulaShown = true;
            RaisePropertyChanged(nameof(ShowEula));
        }


        [PublishedMethod(InvokeIn.Ui)]
        public void Login_TIDAuthenticated(AuthenticationResult tidAuthResult)
        {
        }

        /// <summary>
        /// Handles a completed login. Invalid or offline results only show the connection dialog. A
        /// valid result stores the session and sets the licence type. On the first call after
        /// construction or sign-out, it also loads settings, coordinate data and the avatar, and
        /// opens either the queued view or the default view. Returns true only when the connection
        /// dialog was dismissed with something other than Close; all other paths return false.
        /// </summary>
        [PublishedMethod(InvokeIn.WindowUiContext)]
        public async Task<bool> Login_UserAuthenticated(AuthenticationResult tidAuthResult,
                                                        BrimetoConnectUser user,
                                                        IEnumerable<License> connectLicenses,
                                                        bool offline,
                                                        bool isProxyError)
        {
            try
            {
                // Any missing token, user or licence list, a token that has already expired, or an
                // offline or proxy failure sends the user to the connection dialog without
                // touching application state.
                if (tidAuthResult == null || tidAuthResult.UserInfo == null ||
                    string.IsNullOrEmpty(tidAuthResult.AccessToken) ||
                    tidAuthResult.ExpiresOn.UtcDateTime <= DateTime.UtcNow ||
                    user == null || connectLicenses == null ||
                    offline || isProxyError)
                {
                    return !CanCloseApplication(isProxyError);
                }

                // Recorded so CheckConnectivity can refresh the login when fewer than 15 minutes
                // remain.
                this.tidAccessTokenExpiryUTC = tidAuthResult.ExpiresOn.UtcDateTime;
                applicationState.TIDAuthToken = tidAuthResult.AccessToken;
                applicationState.CurrentTIDUser = tidAuthResult.UserInfo;
                applicationState.ConnectUserId = user.UserId;
                applicationState.RegionPreference = Settings.Default.RegionPreference;

                // Geo-IP lookup by country code; a null result skips the country check and sends
                // null location values to analytics later.
                var geoIPInfo = await geoIPClient.GetAmbientLocation();
                if (geoIPInfo?.Country_code == ChinaCountryCode) // User is in China
                {
                    // If connecting in China, show China notification warning the application is not authorized and shut down the process.
                    this.Host.UI.ShowMessageDialog("This application is not supported in your country.",
                            "Unsupported Country",
                            "Geometry.Alert",
                            new[] { "TC.Common.Close" },
                            null, null);
                    Host.Shutdown();
                    return false;
                }
                log.Info($"{tidAuthResult.UserInfo.Email} logged in. TID login expiry is {tidAuthResult.ExpiresOn.LocalDateTime}.");

                // The published method is invoked with no arguments and its result is not awaited.
                Host.Invoke<ProjectAutoDownloadTrigger>(m =>
                {
                    m();
                });
                IsOffline = offline;

                // Connectivity polling starts here, so CheckConnectivity only runs for a logged-in
                // session.
                connectivityCheckTimer.Start();
                log.Info("Connectivity timer started.. (LoginUserAuthenticated())");
                // Adds up invite limits across all licences; null limits add nothing. Example:
                // limits 5 and null give 5, which is Professional; 5 and 5 give 10, which is
                // Standard; an empty list or all nulls give 0, which is Unlimited.
                int invitesLimit = connectLicenses.Sum(ll => ll.InvitesLimit) ?? 0;
                switch (invitesLimit)
                {
                    case 5:
                        this.applicationState.UserLicenseType = LicenseType.Professional;
                        break;
                    case 0:
                        this.applicationState.UserLicenseType = LicenseType.Unlimited;
                        break;
                    default:
                        this.applicationState.UserLicenseType = LicenseType.Standard;
                        break;
                }
                // UserLicenseType is a plain state field, so LicenseInfo has to be raised by hand.
                this.RaisePropertyChanged(nameof(LicenseInfo));

                // Also raises UserDescription through the CurrentUser setter.
                CurrentUser = tidAuthResult?.UserInfo;
                this.userLicenses = connectLicenses;
                // Restarts the daily update timer that the constructor's CheckForUpdate created.
                UpdateCheckTimer.Start();

                // One-time setup for this login. Repeat calls while needInit is false only update
                // the token, user, licences and timers above.
                if (this.needInit)
                {
                    // True when the user's email contains the fixed domain fragment; it is sent
                    // only as an analytics flag.
                    bool isBrimetoUserPersona = currentUser?.Email.Contains("@example.") ?? false;
                    userConfig.LoadProjectDownloadSettings();
                    this.RaisePropertyChanged(nameof(ShowEula));

                    AnalyticsFacade.SendUserInfoEvent(geoIPInfo?.Country, geoIPInfo?.City, isBrimetoUserPersona);

                    // Cleared so TryOpenLastProject or a project selection chooses the project
                    // afresh.
                    applicationState.CurrentProjectPath = null;
                    this.needInit = false;

                    LoadCoordinateSystems();
                    ApplySavedUserImage();

                    // Uses the entry that enumerates last in pendingViewChanges and skips the
                    // other queued entries; with no queued request, LoadView picks ListProjects or
                    // a project view.
                    if (pendingViewChanges.Any())
                    {
                        var mostRecentView = pendingViewChanges.Last();
                        await DoChangeView(mostRecentView.Key, mostRecentView.Value);
                        
                        
                    }
                    else
                    {
                        await LoadView();
                    }
                    // Runs after the view change so the metadata handler sees the view that was
                    // just selected.
                    await Host.Invoke<ShowTbcMetaData>(m => m());
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and followed by a full sign-out, which leaves
                // needInit true for the next attempt.
                log.Error("Unexpected error following login of user " + tidAuthResult?.UserInfo?.Email + ". Connect user is " + user?.UserId, ex);
                OnSignOut(null);
            }

            return false;
        }

        #endregion

        protected override void Initialize()
        {
            base.Initialize();
        }

        private delegate Task<bool> GoBackBlocked();

        private delegate Task<bool> HandleDownloadViewValidation();


        #region Published Method declarations

        /// <summary>
        /// Warns once per limit type that a licence limit was hit, choosing the localised text by
        /// type. ProjectCreation is not recorded in reportedLicenseLimits, so its warning can
        /// repeat. An unknown type uses the default message.
        /// </summary>
        [PublishedMethod(InvokeIn.WindowUiContext)]
        public void License_LimitReached(LicenseLimitType limitType)
        {
            try
            {
                // HasFlag checks whether this limit has already been warned about in the current
                // session.
                if (!this.reportedLicenseLimits.HasFlag(limitType))
                {
                    // Defaults
                    var message = "Access denied. Please consider upgrading your account.";
                    switch (limitType)
                    {
                        case LicenseLimitType.ProjectCreation:
                            message = Host.UI.GetLocalizedText("TC.License.Upgrade.ProjectCreation");
                            break;
                        case LicenseLimitType.ProjectUserInvitation:
                            // Get invites limit from project license
                            using (var store = new Storage(this.applicationState.CurrentProjectPath))
                            {
                                var project = store.Project.Get();
                                // Matches the open project's licence identifier against the
                                // licences received at login; userLicenses is null before login.
                                var userLicense = userLicenses?.FirstOrDefault(ll => ll.Identifier == project.LicenseIdentifier);
                                // Falls back to 5 invites when no licence matches or its limit is
                                // null. The number is inserted into the localised template with
                                // string.Format.
                                var invites = userLicense?.InvitesLimit ?? 5;
                                message = string.Format(Host.UI.GetLocalizedText("TC.License.Upgrade.UserInvites"), invites);
                            }
                            // Recorded only after the message was built, so an exception from
                            // Storage leaves the flag unset and the warning can be attempted
                            // again.
                            this.reportedLicenseLimits = this.reportedLicenseLimits | limitType;
                            break;
                        case LicenseLimitType.ProjectStorage:
                            message = Host.UI.GetLocalizedText("TC.License.Upgrade.Storage");
                            this.reportedLicenseLimits = this.reportedLicenseLimits | limitType;
                            break;
                    }
                    // Shown once for every type not yet recorded, including the default message
                    // for types not handled above.
                    Host.UI.ShowMessageDialog(message, "Upgrade Needed", null, new[] { "TC.Common.Ok" }, null, "TC.Common.Ok");
                }
            }
            catch (Exception exc)
            {
                this.log.Error("Problem showing license limit reached warning", exc);
            }
        }

        /// <summary>
        /// Clears all session state held here and in ApplicationState after the host signs the user
        /// out, then raises CurrentTitle, which becomes null because ViewName is null.
        /// </summary>
        [PublishedMethod(InvokeIn.Ui)]
        public void Seltevel_UserSignedOut()
        {
            this.ViewName = null;
            CurrentProject = null;
            CurrentUser = null;
            applicationState.CurrentTIDUser = null;
            applicationState.ConnectUserId = null;
            applicationState.TIDAuthToken = null;
            applicationState.CurrentProjectPath = null;
            applicationState.RegionPreference = null;
            RaisePropertyChanged(nameof(CurrentTitle));
        }

        /// <summary>
        /// Drops the open project from both this object and ApplicationState, then notifies project
        /// views. DoChangeView calls this when navigating to ListProjects with a project loaded.
        /// </summary>
        [PublishedMethod(InvokeIn.Ui)]
        public void Seltevel_CloseProject()
        {
            try
            {
                CurrentProject = null;
                applicationState.CurrentProjectPath = null;

                Host.Invoke<ProjectView_ProjectClosed>(m => m());
            }
            catch (Exception exc)
            {
                this.log.Error("Unexpected error following Close Project", exc);
            }
        }

        /// <summary>
        /// Blocks view changes while a save is running and allows them again when it ends.
        /// </summary>
        [PublishedMethod(InvokeIn.Ui)]
        public void Seltevel_ProjectSave(bool started)
        {
            this.CanChangeView = !started;
        }

        // BB sends this when the user chooses to open a prject of their Seltevel Library
        [PublishedMethod(InvokeIn.WindowUiContext)]
        public async Task SeltevelDesktop_ProjectSelected(Project project, string projectPath)
        {
            try
            {
                // Remembers the chosen project so TryOpenLastProject can reopen it later; a null
                // project clears the setting.
                Settings.Default.LastProjectIdentifier = project?.Identifier;
                Settings.Default.Save();

                var watch = System.Diagnostics.Stopwatch.StartNew();
                // The path is set before OpenProject because OpenProject and LoadUserImage read it
                // from ApplicationState.
                applicationState.CurrentProjectPath = projectPath;
                using (Fusion.App.Busy())
                {
                    // Runs inside Busy, in this order: open, then pick the view, then load the
                    // avatar from the opened project's storage. The elapsed time sent to analytics
                    // covers all three.
                    await OpenProject();
                    await LoadView();
                    LoadUserImage();
                }
                watch.Stop();
                var elapsedMs = watch.ElapsedMilliseconds;
                AnalyticsFacade.SendProjectOpenEvent(elapsedMs);
            }
            catch (Exception exc)
            {
                this.log.Error("Problem handling project selected", exc);
            }
        }

        [PublishedMethod(InvokeIn.WindowUiContext)]
        public void SeltevelDesktop_ProjectUpdated(Project project, string projectPath)
        {
            try
            {
                // Ignores updates for any project other than the open one; paths are compared
                // case-insensitively.
                if (!string.IsNullOrEmpty(applicationState.CurrentProjectPath) && applicationState.CurrentProjectPath.Equals(projectPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    CurrentProject = project;

                    // Fire-and-forget notification. The continuation runs only on a fault and
                    // marks each inner exception as handled after logging it.
                    this.Host.Invoke<ProjectView_ProjectUpdated>(m => m())
                        .ContinueWith(t =>
                        {
                            t.Exception.Handle(ex =>
                            {
                                log.Error($"Published method {nameof(ProjectView_ProjectUpdated)} faulted", ex);
                                return true;
                            });
                        },
                        TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (Exception exc)
            {
                this.log.Error($"Problem handling project updated, for project at {projectPath}. CurrentProjectPath={applicationState.CurrentProjectPath}", exc);
            }
        }

        // Plugin sends this if it wants this app to load a particualr view at any time
        [PublishedMethod(InvokeIn.Ui)]
        public async Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter)
        {
            // Before first-login setup the request is queued for Login_UserAuthenticated;
            // afterwards it is applied at once.
            try
            {
                if (this.needInit)
                {
                    if (!this.pendingViewChanges.ContainsKey(view))
                    {
                        this.pendingViewChanges.Add(view, parameter);
                    }
                }
                else
                {
                    await this.DoChangeView(view, parameter);
                }
            }
            catch (Exception ex)
            {
                this.log.Error($"Unable to change to view {view?.ViewName}", ex);
            }
        }

        [PublishedMethod(InvokeIn.Ui)]
        public async Task SeltevelDesktop_GoBack()
        {
            try
            {
                // Uses the fixed parent view from backViewMap when the current view is listed
                // there, otherwise priorView. A null target makes DoChangeView show ListProjects.
                SeltevelView previous = MainWindowViewModel.backViewMap.ContainsKey(this.ViewName)
                                        ? MainWindowViewModel.backViewMap[this.ViewName] : this.priorView;
                await this.DoChangeView(previous, null);
            }
            catch (Exception exc)
            {
                this.log.Error("Problem going back a view", exc);
            }
        }

        /// <summary>
        /// Only reacts when the deleted project is the open one. With onException set and the
        /// project not already flagged deleted, it first removes the local folder and tells the
        /// user. It then clears the project and the remembered identifier, and LoadView returns to
        /// ListProjects.
        /// </summary>
        [PublishedMethod(InvokeIn.Ui)]
        public async Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false)
        {
            try
            {
                if (projectPath == applicationState.CurrentProjectPath)
                {
                    if (onException && CurrentProject != null && !CurrentProject.IsDeleted)
                    {
                        await RemoveLocalProjectFolderDirectory(applicationState.CurrentProjectPath);
                        // Marshalled to the UI thread, because the awaited folder removal may have
                        // continued on another thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            return Host.UI.ShowMessageDialog("Projects.RemovedFromCloud", "Error", null);
                        });
                    }

                    this.CurrentProject = null;
                    Settings.Default.LastProjectIdentifier = null;
                    Settings.Default.Save();
                    applicationState.CurrentProjectPath = null;
                    await LoadView();
                }
            }
            catch (Exception exc)
            {
                this.log.Error("Unexpected error handling project deletion", exc);
            }
        }

        /// <summary>
        /// Deletes the project's pipelines before the project itself goes away; errors are logged
        /// inside DeleteProjectPipelines.
        /// </summary>
        [PublishedMethod(InvokeIn.Ui)]
        public async Task SeltevelDesktop_ProjectDeleting(string projectIdentifier)
        {
            await this.DeleteProjectPipelines(projectIdentifier);
        }

        #endregion

        #region Implementation        

        /// <summary>
        /// Delegate types used only as type arguments to Host.Invoke; each fixes the signature of a
        /// call made through the host.
        /// </summary>
        private delegate Task<IEnumerable<License>> License_GetLicenses();

        private delegate void ProjectAutoDownloadTrigger();

        private delegate void ProjectView_ProjectClosed();

        private delegate Task ProjectView_ProjectSelected();

        private delegate void ProjectView_ProjectUpdated();

        private delegate Task<NotificationSettings> ProjectsFeature_GetNotificationSettings(string projectPath, string objectName, string activityName);

        private delegate Task<ProjectState> ProjectsFeature_GetProjectState(string projectPath);

        private delegate Task ProjectsFeature_OpenProject(string projectPath);

        private delegate Task ProjectsFeature_SetNotificationSettings(string projectPath, string objectName, NotificationSettings notificationSettings);

        private delegate Task ShowTbcMetaData();

        private delegate Task SignOut();


        /// <summary>
        /// Schedules the next update check for 07:00 local time. Example: at 09:30 the target is
        /// 07:00 the next day, an interval of 21.5 hours; at 06:00 it is 1 hour.
        /// </summary>
        private void InitiateUpdateTimer()
        {
            var now = DateTime.Now;
            // Today's 07:00; moved to tomorrow once that time has passed.
            var schedTime = new DateTime(now.Year, now.Month, now.Day, 7, 0, 0, 0);
            if (now > schedTime)
                schedTime = schedTime.AddDays(1);

            var timeForUpdate = (schedTime - DateTime.Now).TotalMilliseconds;
            // A new System.Timers.Timer each time. Its Elapsed event runs CheckForUpdate on a
            // thread-pool thread, which closes this timer and creates the next one.
            UpdateCheckTimer = new Timer(timeForUpdate);
            this.UpdateCheckTimer.Elapsed += CheckForUpdate;
            UpdateCheckTimer.Start();
        }

        /// <summary>
        /// Reopens the project named by Settings.Default.LastProjectIdentifier. It needs a store
        /// folder and a remembered identifier, a local storage folder for that project, and a
        /// project state of active or archived. If any check fails, CurrentProjectPath is left
        /// unchanged.
        /// </summary>
        private async Task TryOpenLastProject()
        {
            if (!string.IsNullOrEmpty(applicationState.ConnectStoreFolder))
            {
                if (!string.IsNullOrEmpty(Settings.Default.LastProjectIdentifier))
                {
                    string projectPath = TryFindProject(Settings.Default.LastProjectIdentifier);
                    // Storage.Exists is checked before asking the host for the project state.
                    bool ok = !string.IsNullOrEmpty(projectPath) && Storage.Exists(projectPath);
                    if (ok)
                    {
                        ok = await StillHaveAccessToProject(projectPath);
                    }
                    if (ok)
                    {
                        applicationState.CurrentProjectPath = projectPath;

                        await OpenProject();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the host for the project state; any state other than active or archived counts as
        /// no access.
        /// </summary>
        private async Task<bool> StillHaveAccessToProject(string projectPath)
        {
            var state = await this.Host.Invoke<ProjectsFeature_GetProjectState, ProjectState>(m => m(projectPath));

            return state == ProjectState.ActiveProject || state == ProjectState.ArchivedProject;
        }

        /// <summary>
        /// Loads the project at CurrentProjectPath into CurrentProject, saves its region as the
        /// preferred region if it differs, then opens it in the projects feature, checks its
        /// configuration, and notifies project views. These steps run in that order. A missing path
        /// or storage returns without changes.
        /// </summary>
        private async Task OpenProject()
        {
            if (string.IsNullOrEmpty(applicationState?.CurrentProjectPath) ||
                !Storage.Exists(applicationState?.CurrentProjectPath))
            {
                return;
            }
            SetCurrentProject();

            // Compares against the session's region and saves the project's location to settings
            // only when they differ.
            if (applicationState.RegionPreference != this.CurrentProject.Location)
            {
                Settings.Default.RegionPreference = this.CurrentProject.Location;
                Settings.Default.Save();
            }

            // The configuration check runs after this open because it reads project storage and
            // calls the attribute services for the project just opened.
            await this.Host.Invoke<ProjectsFeature_OpenProject>(m => m(applicationState.CurrentProjectPath));
            await CheckProjectConfiguration();
            await this.Host.Invoke<ProjectView_ProjectSelected>(m => m());
        }

        /// <summary>
        /// Picks the view after a project change: ListProjects with no project, the saved prior
        /// view and parameter if one exists, otherwise ProjectContent.
        /// </summary>
        private async Task LoadView()
        {
            if (this.CurrentProject == null)
            {
                await DoChangeView(ListProjects, null);
            }
            else if (this.priorView != null)
            {
                await DoChangeView(this.priorView, this.priorViewParameter);
            }
            else
            {
                await DoChangeView(ProjectContent, null);
            }
        }

        /// <summary>
        /// Reads the project record from local storage; the Storage instance is disposed straight
        /// after.
        /// </summary>
        private void SetCurrentProject()
        {
            if (!string.IsNullOrEmpty(this.applicationState.CurrentProjectPath) && Storage.Exists(this.applicationState.CurrentProjectPath))
            {
                using (var store = new Storage(applicationState.CurrentProjectPath))
                {
                    this.CurrentProject = store.Project.Get();

                    log.Info("CurrentProject=" + CurrentProject?.Name + ", Id " + CurrentProject?.Identifier);
                }
            }
        }

        /// <summary>
        /// Runs once per application version for each project, recorded as the ConfigCheckedAt
        /// property. Admins turn off assignment notifications, create missing attributes and clean
        /// stale file references. Other users only see a dialog listing the project admins when
        /// attributes are missing. The version is stored only when configuration is complete, so
        /// non-admins are checked again on every open.
        /// </summary>
        private async Task CheckProjectConfiguration()
        {
            using (var store = new Storage(applicationState.CurrentProjectPath))
            {
                // Have we done this check for this version of Brimeto Connect Plugin already?
                if (store.TryGetProperty(CurrentProject, "ConfigCheckedAt", out string checkedVersion) &&
                    SettingsData.Version.Equals(checkedVersion, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                // If we are an admin then make sure that the project has been configured correctly
                var currentUser = store.Persons.Get(store.CurrentUserIdentifier);
                // Role matching ignores case, so "admin" and "ADMIN" are both treated as
                // administrators.
                if ("ADMIN".Equals(currentUser?.Role, StringComparison.InvariantCultureIgnoreCase))
                {
                    await DisableConnectNotifications();
                }

                // ConfigureAwait(false) means the code after this may run off the UI thread, which
                // is why the dialog below goes through Application.Current.Dispatcher.
                bool isConfiguredOk = await this.IsConfiguredForGallaTro().ConfigureAwait(false);
                if (!isConfiguredOk)
                {
                    if ("ADMIN".Equals(currentUser?.Role, StringComparison.InvariantCultureIgnoreCase))
                    {
                        await this.ConfigureProjectForGallaTro().ConfigureAwait(false);
                        isConfiguredOk = true;
                    }
                    else
                    {
                        // Lists admins who have not been deleted, formatted as "First Last
                        // (email)" and joined with commas.
                        var admins = store.Persons.Where(pp => pp.Role == "ADMIN" && pp.Deleted == null)
                                                 .Select(pp => $"{pp.FirstName} {pp.LastName} ({pp.Email})");

                        string adminList = string.Join(",", admins);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            return Host.UI.ShowMessageDialog($"This project has not been configured for use with GallaTro. " +
                                $"{Environment.NewLine}It needs to be opened and configured in this application by an Administrator of the project." +
                                $"{Environment.NewLine}{Environment.NewLine}Please contact a project Administrator ({adminList}) for assistance.",
                            "Restricted Access", null);
                        });
                    }
                }

                // If we are an admin then make sure that any stale project attribute references to project files are removed.
                if ("ADMIN".Equals(currentUser?.Role, StringComparison.InvariantCultureIgnoreCase))
                {
                    await CleanProjectAttributes(store);
                }

                // After a successful admin configuration isConfiguredOk is true, so the check is
                // skipped on later opens with the same version.
                if (isConfiguredOk)
                {
                    store.SetProperty(CurrentProject, "ConfigCheckedAt", SettingsData.Version);
                }
            }
        }

        private async Task<bool> IsConfiguredForGallaTro()
        {
            // Check that all the expected project and job attributes are there
            var expected = SettingsData.ProjectSettings;
            var projectAttributes = await attributesClient.GetProjectAttributesAsync(false).ConfigureAwait(false);
            var actual = projectAttributes.Select(aa => aa.Name).ToArray();

            var missing = expected.Except(actual);
            bool missingProjectAttributesFound = missing.Any();
            // Any missing project attribute gives false without a second request.
            if (!missingProjectAttributesFound)
            {
                expected = SettingsData.JobSettings;
                var jobAttributes = await attributesClient.GetToDoAttributesAsync();
                actual = jobAttributes.Select(aa => aa.Name).ToArray();

                missing = expected.Except(actual);
                missingProjectAttributesFound = missing.Any();
            }

            return !missingProjectAttributesFound;
        }

        private async Task ConfigureProjectForGallaTro()
        {
            var projectAttributes = await attributesClient.GetProjectAttributesAsync(false).ConfigureAwait(false);
            // Except gives the distinct expected names not already present. It is evaluated
            // lazily, so Any and the loop below each re-enumerate it against the list fetched
            // here.
            var missing = SettingsData.ProjectSettings.Except(projectAttributes.Select(aa => aa.Name));

            List<Task> createTasks = new List<Task>();

            // The client's attribute sync is cleared only when something will be created.
            if (missing.Any())
            {
                attributesClient.ClearProjectAttributeSync();
            }

            foreach (var missing1 in missing)
            {
                // The lambda captures the loop variable, which is scoped per iteration in C# 5 and
                // later, so each task creates its own attribute.
                createTasks.Add(Task.Run(() => attributesClient.CreateAttributeAsync(AttributeType.PROJECT, missing1)));
            }

            var jobAttributes = await attributesClient.GetToDoAttributesAsync().ConfigureAwait(false);
            var missingProjectAttributes = SettingsData.JobSettings.Except(jobAttributes.Select(aa => aa.Name));

            if (missingProjectAttributes.Any())
            {
                attributesClient.ClearToDoAttributeSync();
            }

            foreach (var missing1 in missingProjectAttributes)
            {
                createTasks.Add(Task.Run(() => attributesClient.CreateAttributeAsync(AttributeType.TODO, missing1)));
            }

            await Task.WhenAll(createTasks).ConfigureAwait(false);
        }

        private async Task DisableConnectNotifications()
        {
            var assignmentSettings = await this.Host.Invoke<ProjectsFeature_GetNotificationSettings, NotificationSettings>(m =>
                                     m(applicationState.CurrentProjectPath, "todo", "TODO_ASSIGNMENT"));
            if (assignmentSettings != null && (assignmentSettings.InstantNotification || assignmentSettings.DailyDigestNotification))
            {
                assignmentSettings.InstantNotification = false;
                assignmentSettings.DailyDigestNotification = false;

                await this.Host.Invoke<ProjectsFeature_SetNotificationSettings>(m =>
                        m(applicationState.CurrentProjectPath, "todo", assignmentSettings));
            }
        }

        /// <summary>
        /// Removes references to deleted files from file-type project attributes. It pulls from the
        /// cloud first, then rewrites each affected attribute with the ids that remain. A failure
        /// on one attribute is logged and the loop moves on to the next.
        /// </summary>
        private async Task CleanProjectAttributes(IStorage store)
        {
            // Sync with cloud - this seems to be necessary for removal of certain files to succeed.
            await fileSync.PullAsync(Host);

            // Val check on project attributes in case files have been deleted in Connect.
            var projectAttributes = await attributesClient.GetProjectAttributesAsync(true).ConfigureAwait(false);
            // Only file attributes with a value are examined; others are skipped.
            foreach (var projectAttribute in projectAttributes)
            {
                if (!SettingsData.IsFileAttribute(projectAttribute.Name) || string.IsNullOrEmpty(projectAttribute.Value))
                    continue;

                // Existing ids are collected per attribute, and the value is written back only
                // when at least one reference was dropped.
                try
                {
                    // Pull out file ids again (keeping track of any files that are deleted)
                    var existingFileIds = new List<string>();
                    if (ValidateFileStatus(projectAttribute, store, existingFileIds))
                    {
                        // Set the attribute to the list of file ids that remain
                        await attributesClient.SetProjectAttributeValueAsync(projectAttribute.Id, string.Join(",", existingFileIds));
                    }
                }
                catch (Exception ex)
                {
                    this.log.Error($"Failed to clean project attributes. Failed when examining {projectAttribute.Name}", ex);
                }
            }
        }

        /// <summary>
        /// Splits the comma-separated ids and keeps those whose file exists and is not marked for
        /// removal. Missing or removed files are logged, and removed ones are deleted locally.
        /// Example: "a,b,c" with b missing leaves [a, c] and returns true, so the attribute becomes
        /// "a,c".
        /// </summary>
        private bool ValidateFileStatus(ConnectAttribute projectAttribute, IStorage store, List<string> existingFileIds)
        {
            var anyFileRefsRemoved = false;
            var allFileIds = projectAttribute.Value.Split(',');
            foreach (var fileId in allFileIds)
            {
                var file = store.Files.Get(fileId);
                // A null file is deleted from the project; one marked for removal is still present
                // locally and gets Delete called on it.
                if (file == null || file.GetStatus() == LocalFileStatus.MarkedForRemoval) // Deleted file
                {
                    anyFileRefsRemoved = true;
                    this.log.Warn("Project attribute is referencing deleted file " + file?.Name + ". Removing reference to file id " + fileId);
                    file?.Delete();
                }
                else
                {
                    existingFileIds.Add(fileId);
                }
            }

            return anyFileRefsRemoved;
        }

        /// <summary>
        /// Scans the immediate subfolders of the Connect store folder for one holding a .storage
        /// file whose project identifier matches, and returns its full path. Returns null if there
        /// is no match or no folder is configured.
        /// </summary>
        private string TryFindProject(string projectId)
        {
            // Check if the project directory exists. If it does, check if the project id matches.
            string connectFolder = applicationState.ConnectStoreFolder;
            if (!string.IsNullOrEmpty(connectFolder))
            {
                var connectDirectory = new DirectoryInfo(connectFolder);
                // Creates the store folder if it does not exist, so the enumeration below does not
                // fail on a missing directory.
                CreateConnectFolder(connectDirectory, connectFolder);

                // check sub directories
                foreach (var directory in connectDirectory.EnumerateDirectories())
                {
                    // Only folders containing a .storage file are opened as project storage.
                    if (File.Exists(Path.Combine(directory.FullName, ".storage")))
                    {
                        try
                        {
                            using (var projStorage = new Storage(directory.FullName))
                            {
                                // A storage format mismatch skips the folder; other exceptions
                                // propagate to the caller.
                                Project project = projStorage.Project.Get();
                                if (project != null && project.Identifier == projectId)
                                {
                                    return directory.FullName;
                                }
                            }
                        }
                        catch (VersionMismatchException)
                        {
                            //Do not fail over to returning last project that was used.
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates connectFolder when directoryInfo reports that it does not exist.
        /// </summary>
        private void CreateConnectFolder(DirectoryInfo directoryInfo, string connectFolder)
        {
            if (!directoryInfo.Exists)
            {
                // Create it!                
                Directory.CreateDirectory(connectFolder);
            }
        }

        /// <summary>
        /// Returns the Location of each region in the Connect client configuration, reading the
        /// configuration on first use.
        /// </summary>
        private async Task<IEnumerable<string>> GetRegions()
        {
            if (this.connectClient.Configuration == null)
            {
                await connectClient.ReadConfigurationAsync();

            }
            return connectClient.Configuration.Select(region => region.Location).ToList();
        }

        /// <summary>
        /// Switches to a view on a thread-pool thread; callers await the returned task. It saves
        /// the current view as priorView unless that view is ListProjects. It may reopen the last
        /// project, falls back to ListProjects without a project or target, closes the project when
        /// going to ListProjects, then sets the parameter, name, title and back label. Errors are
        /// logged and the view stays as it was.
        /// </summary>
        private Task DoChangeView(SeltevelView view, object parameter)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // ListProjects is never stored as a prior view, so LoadView does not restore
                    // the project list after a project opens.
                    if (!string.IsNullOrEmpty(this.ViewName) && this.ViewName != MainWindowViewModel.ListProjects.ViewName)
                    {
                        this.priorView = MainWindowViewModel.allViews[this.ViewName];
                        this.priorViewParameter = this.ViewParameter;
                    }

                    // Only happens when RunningWithTBC is true, and may set CurrentProject through
                    // OpenProject before the check below.
                    if (this.RunningWithTBC && this.CurrentProject == null)
                    {
                        await TryOpenLastProject();
                    }

                    // Without an open project only the project list can be shown, and the history
                    // is cleared so LoadView cannot restore a project view later.
                    if (this.CurrentProject == null || view == null)
                    {
                        view = MainWindowViewModel.ListProjects;
                        this.priorView = null;
                        this.priorViewParameter = null;
                    }

                    // Going to the list with a project loaded closes it, which resets
                    // CurrentProject and the project path.
                    if (view == MainWindowViewModel.ListProjects && this.CurrentProject != null)
                    {
                        // Get out of the loaded project
                        this.Seltevel_CloseProject();
                    }

                    // The parameter is set before ViewName, so anything reacting to the ViewName
                    // change reads the new parameter.
                    this.ViewParameter = parameter;
                    this.ViewName = view.ViewName;
                    this.RaisePropertyChanged(nameof(CurrentTitle));

                    // Label for the Back button; null for ListProjects, whose backViewMap entry is
                    // null.
                    this.BackLabel = MainWindowViewModel.backViewMap[this.ViewName]?.ViewTitle;
                }
                catch (Exception exc)
                {
                    this.log.Error("Problem changing view", exc);
                }
            });
        }

        /// <summary>
        /// Lists the project's pipelines and deletes them one at a time. The first failure is
        /// logged and the rest are not deleted.
        /// </summary>
        private async Task DeleteProjectPipelines(string projectIdentifier)
        {
            try
            {
                var pipelines = await this.pipelinesSvcClient.List(projectIdentifier);

                if (pipelines != null && pipelines.Any())
                {
                    foreach (var pipeline in pipelines)
                    {
                        await this.pipelinesSvcClient.Delete(pipeline);
                    }
                }
            }
            catch (Exception exc)
            {
                this.log.Error("Unexpected error handling project pipelines deletion", exc);
            }
        }
        #endregion

        #region Update Checking

        /// <summary>
        /// Dispatcher tick every 10 seconds. It updates IsOffline and passes it to the auto
        /// downloader. When the network has just come back, it asks whether to go online: Yes
        /// refreshes the login, No signs out. Otherwise, while online and no refresh is running, it
        /// refreshes the token once under 15 minutes remain.
        /// </summary>
        private void CheckConnectivity(object sender, EventArgs e)
        {
            // Both checks must pass: a network interface must be up, and the WinINet
            // connected-state check must succeed.
            bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable() && HaveInternetConnectivity();

            // Read before IsOffline is updated, so it is true only on the change from offline to
            // online.
            bool offlineRecovered = this.IsOffline && isNetworkAvailable;
            this.IsOffline = !isNetworkAvailable;

            // The offline state is only passed on when the downloader is the concrete
            // AutoDownloader.
            if (autoDownloader is AutoDownloader)
            {
                ((autoDownloader as AutoDownloader)).IsOffline = this.IsOffline;
            }

            if (offlineRecovered)
            {
                var message = Host.UI.ShowMessageDialog("Network connectivity is restored. Go online now?",
                    "Network Connectivity Restored",
                    "Geometry.Alert",
                    new[] { "Yes", "No" },
                    "Yes",
                    "No");
                log.Info("Network connectivity restored alert box : choice is " + message);
                if (message == "Yes")
                {
                    AttemptRefreshLogin();
                }
                else
                {
                    OnSignOut(null);
                }
            }
            else if (isNetworkAvailable && !isTokenRefreshing)
            {
                // Example: a token expiring in 12 minutes gives 12, which is under 15, so a
                // refresh starts and isTokenRefreshing blocks further attempts until it finishes.
                var deltaExpiryInMinutes = tidAccessTokenExpiryUTC.Subtract(DateTime.UtcNow);
                if (tidAccessTokenExpiryUTC.Subtract(DateTime.UtcNow) < TimeSpan.FromMinutes(15))
                {
                    log.Info(string.Format("Expiry time of last token - {0}, {1}", this.tidAccessTokenExpiryUTC.ToLocalTime(), deltaExpiryInMinutes.TotalMinutes));

                    this.isTokenRefreshing = true;
                    AttemptRefreshLogin();
                }
            }
        }

        /// <summary>
        /// Asks the host to refresh the login. A null result stops polling, tells the user the
        /// session expired and signs out, all on the UI dispatcher because the continuation runs on
        /// a pool thread.
        /// </summary>
        private void AttemptRefreshLogin()
        {
            log.Info("Login session is about to expire. Attempting refresh...");

            this.Host.Invoke<RefreshLogin, AuthenticationResult>(m => m())
                .ContinueWith(async t =>
                    {
                        try
                        {
                            // The continuation is an async lambda, so awaiting the finished task
                            // here rethrows its exception into the catch below.
                            var result = await t;
                            log.Info($"After execution of refresh login - expires on: {result?.ExpiresOn.UtcDateTime.ToLocalTime()}");
                            if (result == null)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    connectivityCheckTimer.Stop();
                                    log.Info("Connectivity timer stopped (AttemptRefreshlogin())");
                                    Host.UI.ShowMessageDialog("Your login session has expired. Please log in again.",
                                            "Session Expired",
                                            "Geometry.Alert");
                                    log.Info("Session expired box ");
                                    OnSignOut(null);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Refresh login failed", ex);
                        }
                        finally
                        {
                            // Always cleared, so a failed refresh does not block later attempts
                            // from CheckConnectivity.
                            isTokenRefreshing = false;
                        }
                    });
        }

        /// <summary>
        /// Calls the native WinINet connected-state check; the connection description flags are
        /// discarded.
        /// </summary>
        private bool HaveInternetConnectivity()
        {
            int connectionDescription;
            return NativeMethods.InternetGetConnectedState(out connectionDescription, 0);
        }

        private delegate Task<AuthenticationResult> RefreshLogin();

        #region Update Checking
        /// <summary>
        /// Sets IsUpdateAvailable from the update service's result; null arguments count as no
        /// update.
        /// </summary>
        public void CheckForUpdatesCallback(object sender, UpdateInfoEventArgs args)
        {
            if (args != null && args.IsUpdateAvailable)
                this.IsUpdateAvailable = true;
            else
                this.IsUpdateAvailable = false;
        }

        /// <summary>
        /// Shared by the constructor and the daily timer. It closes the current timer, asks the
        /// update service to check, then schedules the next 07:00 run. Any exception is logged as a
        /// warning, and in that case no new timer is scheduled.
        /// </summary>
        private void CheckForUpdate(object sender, EventArgs arg)
        {
            try
            {
                //We have to stop this timer for a while and restart after the scheduled day. 
                this.UpdateCheckTimer?.Close();
                UpdateService.CheckForUpdates();
                this.InitiateUpdateTimer();
            }
            catch (Exception e)
            {
                log.Warn("Update trigger failed: ", e);
            }
        }
        #endregion

        #region Remove Local Project Folder
        /// <summary>
        /// Tries up to 5 times to delete the folder, waiting 500 ms after each attempt, including
        /// the last, so at most about 2.5 seconds. A folder that still exists afterwards is only
        /// logged.
        /// </summary>
        public async Task RemoveLocalProjectFolderDirectory(string FolderPath)
        {
            if (Directory.Exists(FolderPath))
            {
                int retries = 0;
                bool deleted = false;
                while (!deleted && retries < 5)
                {
                    deleted = ForceDeleteDirectoryContents(FolderPath);
                    retries++;
                    await Task.Delay(500);
                }

                // Check this directory still exists and write to log if it does...
                if (Directory.Exists(FolderPath))
                {
                    log.Warn("Failed to remove project local folder " + FolderPath);
                }
            }
        }

        /// <summary>
        /// Clears the read-only flag on every file in the tree first, because Directory.Delete with
        /// recursion fails on read-only files. Returns false when the delete throws.
        /// </summary>
        private bool ForceDeleteDirectoryContents(string path)
        {
            var success = true;
            // AllDirectories covers files in nested subfolders as well.
            var filePaths = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            foreach (var filePath in filePaths)
            {
                try
                {
                    var attrs = File.GetAttributes(filePath);
                    if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Disable readonly ...
                        File.SetAttributes(filePath, attrs & ~FileAttributes.ReadOnly);
                    }
                }
                catch (Exception ex)
                {
                    this.log.Warn($"Not able to disable read-only property on file {filePath} during project delete.", ex);
                }
            }

            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception exc)
            {
                success = false;
                this.log.Warn("Not able to delete project folder " + path, exc);
            }
            return success;
        }
        #endregion

        #endregion

        /// <summary>
        /// Restores the avatar saved in settings as base64 at login, so it appears before any
        /// project is opened. Invalid base64 is logged and leaves UserImage null.
        /// </summary>
        private void ApplySavedUserImage()
        {
            // Load and Set user image from settings
            log.Debug("Applying last saved user image...");
            try
            {
                this.UserImage = null;
                if (!string.IsNullOrEmpty(Settings.Default.UserImageBase64))
                {
                    this.UserImage = Convert.FromBase64String(Settings.Default.UserImageBase64);
                }
                this.RaisePropertyChanged(nameof(UserImage));
            }
            catch (Exception ex)
            {
                log.Warn("Problem setting user image from settings", ex);
            }
            log.Debug("Last saved user image applied.");
        }

        /// <summary>
        /// Clears the saved avatar, saving settings only when there was one, and always resets
        /// UserImage.
        /// </summary>
        private void ClearUserImage()
        {
            if (!string.IsNullOrEmpty(Settings.Default.UserImageBase64))
            {
                Settings.Default.UserImageBase64 = string.Empty;
                Settings.Default.Save();
            }

            this.UserImage = null;
            this.RaisePropertyChanged(nameof(UserImage));
        }

        /// <summary>
        /// Reloads the current user's avatar from the open project's storage and saves it to
        /// settings as base64 for the next login. Settings and the image are reset first, so a
        /// missing person, thumbnail or usable image ends with none saved. Nothing happens when no
        /// project path is set.
        /// </summary>
        private void LoadUserImage()
        {
            log.Debug("Loading user image...");
            try
            {
                if (!string.IsNullOrEmpty(applicationState.CurrentProjectPath))
                {
                    Settings.Default.UserImageBase64 = string.Empty;
                    this.UserImage = null;
                    using (var storage = new Storage(applicationState.CurrentProjectPath))
                    {
                        var person = storage.Persons.Get(storage.CurrentUserIdentifier);
                        if (!string.IsNullOrEmpty(person?.ThumbnailUrl))
                        {
                            var avatar = storage.Thumbnails.Get(person.ThumbnailUrl);
                            // Thumbnails whose media type contains "svg", compared
                            // case-insensitively, are skipped.
                            if (avatar != null && !avatar.MediaType.ToLowerInvariant().Contains("svg"))
                            {
                                var b64 = Convert.ToBase64String(avatar.Data);
                                if (b64 != Settings.Default.UserImageBase64)
                                {
                                    Settings.Default.UserImageBase64 = b64;
                                }
                                this.UserImage = avatar.Data;
                            }
                        }
                    }
                    Settings.Default.Save();
                    this.RaisePropertyChanged(nameof(UserImage));
                }
            }
            catch (Exception ex)
            {
                log.Warn("Problem loading user image", ex);
            }
            log.Debug("User image loaded.");
        }

        /// <summary>
        /// Fire-and-forget: loads zones, datums and geoids one after another on a pool thread. The
        /// continuation passes the finished task to LogErrors with the log.
        /// </summary>
        private void LoadCoordinateSystems()
        {
            Task.Run(async () =>
            {
                await this.coordinatesApiClient.ListZonesAsync().ConfigureAwait(false);
                await this.coordinatesApiClient.ListDatumsAsync().ConfigureAwait(false);
                await this.coordinatesApiClient.ListGeoidsAsync().ConfigureAwait(false);
            }).ContinueWith(t => t.LogErrors(log, "Problem loading coordinate system model"));
        }


        #region IDisposable Support

        /// <summary>
        /// Standard dispose pattern; SuppressFinalize is called even though the class declares no
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes only the update-check timer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UpdateCheckTimer.Dispose();
            }
        }
        #endregion
    }
}
