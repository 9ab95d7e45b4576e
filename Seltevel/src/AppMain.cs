/*
 * Runs the desktop application from process start to exit. Main checks a named mutex to decide
 * whether to show the splash screen and set up file tracing, then starts the app. OnStartup
 * repairs corrupted user settings, builds the Autofac container kept in the static Container, and
 * sets up ApplicationState and remote tracing. Running does its one-time setup on the first call
 * (update checks, a daily upgrade timer, a restart task, the IPC host and the tray icon); later
 * calls only bring the window forward. The PublishedView factories resolve view models and copy
 * their parameter onto them. IPC callbacks from TBC clients feed IPCClients, the pending manifest
 * dialog and the lock-guarded importFiles list.
 */
using AutoUpdaterDotNET;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Core.Lifetime;
using Autofac.Features.Indexed;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.Common.JobService.Response;
using Seltevel.ConnectAPI;
using Seltevel.Jobs;
using Seltevel.Map;
using Seltevel.Pipelines;
using Seltevel.ProjectsFeature;
using Seltevel.ProjectsFeature.ConnectAPI;
using Seltevel.ProjectSetup;
using Seltevel.ProjectSetup.Pipelines;
using Seltevel.ProjectsSync;
using Seltevel.ProjectsSync.ConnectAPI;
using Seltevel.ProjectsSync.Interface;
using Seltevel.ProjectsSync.Other_API;
using Seltevel.ProjectsSync.ScheduleUtils;
using Seltevel.TBC_IPC;
using Seltevel.Team;
using Seltevel.Utils;
using SeltevelInterfaces;
using Fusion;
using MapControl;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using TDCAFAnalytics;
using TDCAFAnalytics.Http;
using TDCAFAnalytics.Interface;
using TDCAFAnalytics.Platforms.wpf;
using Brimeto.Connect.Client;
using Brimeto.Connect.Client.Common;
using Brimeto.Connect.Client.Models;
using Brimeto.Identity;
using Brimeto.Identity.OAuth.AuthCode;

namespace Seltevel
{
	using Application = System.Windows.Application;
	using IApplicationState = Common.IApplicationState;
	using IContainer = Autofac.IContainer;
	using ILogger = Common.ILogger;
	using KeyEventArgs = System.Windows.Input.KeyEventArgs;
	using MessageBox = System.Windows.MessageBox;
	using Task = System.Threading.Tasks.Task;
	using Timer = System.Timers.Timer;
	using AuthenticationResult = global::Brimeto.Identity.AuthenticationResult;

	/// <summary>
	/// The class overrides lifecycle hooks of App (OnStartup, LoadFeatures, Running, Stopping,
	/// OnExit, Crashed, OnKeyDown). The attributes point it at the locale dictionaries and the
	/// theme dictionary it loads.
	/// </summary>
	[LocalizedResources("Locales/en-US.xaml")]
	[LocalizedResources("Locales/ConnectDesktop/en-US.xaml")]
	[ThemeResources("Themes/Seltevel.xaml")]
	public class AppMain : App, IDisposable
	{
		/// <summary>
		/// Built once in OnStartup and read by every view factory and by the static
		/// BrimetoMapTileLayer property. Until OnStartup has run it is null, so nothing here may
		/// resolve from it earlier.
		/// </summary>
		public static IContainer Container { get; set; }
		/// <summary>
		/// The IApplicationState singleton, cast to its concrete type. It is set in OnStartup and
		/// shared with the remote trace listener, the token refresh handler and the TBC project
		/// flow.
		/// </summary>
		private ApplicationState applicationState;
		private ILogger log;
		/// <summary>
		/// Resolved in OnStartup. It feeds the RemoteLog trace listener and records the email of
		/// each authenticated user.
		/// </summary>
		private OtherAPIs.IDatadogCollectorClient dogstatsd;
		/// <summary>
		/// Created in the constructor, before ConfigureAutoFac runs. The same object is registered
		/// in the container and handed to the Connect client's credential provider, so both share
		/// one token cache.
		/// </summary>
		private readonly AuthenticationContext authenticationContext;
		/// <summary>
		/// Both fields are assigned on a background task in Running, so they can still be null
		/// shortly after start. OnExit uses null-conditional calls for that reason.
		/// </summary>
		private IIPCServiceHost serviceHost;
		private IPCService IPCService;
		/// <summary>
		/// Lets the static AutoUpdater_CheckForUpdateEvent reach the instance logger and Host.
		/// </summary>
		private static AppMain appMain;
		/// <summary>
		/// Guards importFiles, which background-thread published methods and IPC callbacks read and
		/// write at the same time.
		/// </summary>
		private static readonly object importFilesLock = new object();
		/// <summary>
		/// TBCIPC_AddImport fills this list, TBCIPC_ClearImports empties it, and
		/// IPCService_OnRequestIncomingData copies it out. Every access goes through
		/// importFilesLock.
		/// </summary>
		private readonly IList<SelteVelFile> importFiles = new List<SelteVelFile>();
		/// <summary>
		/// The client and manifest from the last metadata message. They stay set until
		/// ShowTbcMetaDataDialogue handles them while the main window has a view, so
		/// ShowTbcMetaData can replay a manifest that was not yet shown.
		/// </summary>
		private Guid? tbcClientId;
		private Manifest lastTbcManifest;
		private NotifyIcon notifyIcon;
		/// <summary>
		/// Only the tray Exit menu sets this to true. While it is false, Stopping cancels shutdown
		/// and hides the window.
		/// </summary>
		private bool CanExit;
		private AutoDownloader autoDownloader;
		private Timer autoUpgradeCheckTimer;
		/// <summary>
		/// Marks that Running has finished its one-time setup. It is volatile because it is read
		/// and written across threads.
		/// </summary>
		private volatile bool beenRunning;
		/// <summary>
		/// Keeps the session-expired dialog to one showing. Login_UserAuthenticated clears it after
		/// a successful login.
		/// </summary>
		private volatile bool haveShownRefreshErrorMessage;
		/// <summary>
		/// Connected IPC clients, kept to one entry per ClientId by IPCService_OnClientConnect and
		/// pruned by Channel_Faulted. The same list instance is shared with JobReviewViewModel.
		/// </summary>
		private readonly IList<ClientInfo> IPCClients = new List<ClientInfo>();
		/// <summary>
		/// Set by CreateMainWindow. Several factories read its ViewParameter instead of their own
		/// parameter, so they depend on the main window existing first.
		/// </summary>
		private MainWindowViewModel mainWindow;
		/// <summary>
		/// These delegate types are the type arguments passed to Host.Invoke. Each call goes
		/// through a lambda with the matching signature, for example m =&gt; m() for
		/// HandleDoRemember.
		/// </summary>
		private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);
		private delegate Task HandleDoRemember();
		private delegate void ProjectSetup_ProjectReferenceFilesChanged(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates);
		private delegate Task<AuthenticationResult> RefreshLogin();

		/// <summary>
		/// View model type names that ConfigureAutoFac matches case-insensitively and registers as
		/// SingleInstance, so every Resolve returns the same object. Any other type whose name ends
		/// in ViewModel gets a new instance per Resolve.
		/// </summary>
		private readonly string[] singleInstanceViewModels = new string[] {
			nameof(EulaViewModel),
			nameof(LoginViewModel),
			nameof(CreateJobViewModel),
			nameof(JobUnitsViewModel),
			nameof(JobCoordinateSystemViewModel),
			nameof(JobCogoViewModel),
			nameof(JobOtherViewModel),
			nameof(JobsListViewModel),
			nameof(ProjectSetupPipelinesViewModel),
			nameof(ProjectContentViewModel),
			nameof(PipelinesOverviewViewModel)
		};

		/// <summary>
		/// Any exception during start-up is only written to the trace, and the process then ends.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			try
			{
				// The mutex is created owned and released at the end of the using block.
				// aIsNotRunning only tells whether another process already held the name at that
				// moment, and that decides whether the splash screen and file trace listener are
				// set up. Start runs in both cases.
				using (
					new System.Threading.Mutex(true,
						App.InstanceIdentifier, out bool aIsNotRunning))
				{
					if (aIsNotRunning)
					{
						// Passing true lets the splash screen close by itself once the application
						// has loaded.
						new SplashScreen("TSMSplash.png").Show(true);
						ConfigureDefaultTraceListener();
					}
				}

				// The help provider is assigned before Start so it is in place when the app's
				// hooks begin to run.
				appMain = new AppMain
				{
					Help = new OnlineHelpProvider()
				};

				Start(appMain);
			}
			catch (Exception ex)
			{
				Trace.TraceError("App Main start-up error - " + ex.GetBaseException().Message + ". Application is stopping", ex);
			}
		}

		/// <summary>
		/// Private, so only Main creates the instance. The client credential comes from the
		/// configured consumer key, secret, app name and callback URI.
		/// </summary>
		private AppMain()
		{
			Common.Utils.TpaasApplicationSettings settings = Config.TIDApplicationCredential;
			ClientCredential cred =
				new ClientCredential(settings.ConsumerKey, settings.ConsumerSecret, settings.AppName)
				{
					RedirectUri = new Uri(settings.CallbackUri)
				};

			// The context uses the shared default token cache and the configured authority URI.
			authenticationContext = new AuthenticationContext(cred, TokenCache.DefaultShared)
			{
				AuthorityUri = new Uri(Config.TIDAuthorityUri)
			};
		}

		/// <summary>
		/// Schedules the next upgrade check for the coming 07:00 local time. At 05:30 the target is
		/// 07:00 the same day, an interval of 5,400,000 ms. At 09:00 the target moves to 07:00 the
		/// next day, 79,200,000 ms away. Failures are logged and leave no timer running.
		/// </summary>
		private void ScheduleAutoUpgradeCheckTimer()
		{
			try
			{
				DateTime now = DateTime.Now;
				DateTime later = new DateTime(now.Year, now.Month, now.Day, 7, 0, 0, 0);
				if (now > later)
				{
					later = later.AddDays(1);
				}

				// DateTime.Now is read a second time here, so the interval is measured from the
				// moment the timer is built.
				double millisecondsUntilLater = (later - DateTime.Now).TotalMilliseconds;

				// CheckAutoUpgrade closes this timer on its first firing and builds a new one, so
				// each check gets a freshly computed interval instead of repeating the first one.
				autoUpgradeCheckTimer = new Timer(millisecondsUntilLater);
				autoUpgradeCheckTimer.Elapsed += CheckAutoUpgrade;
				autoUpgradeCheckTimer.Start();

				log.Info("AutoUpgrade next shcheduled : " + Convert.ToString(later));
			}
			catch (Exception ex)
			{
				log.Error("Failed to schedule autoupgrade", ex);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread from the timer's Elapsed event.
		/// </summary>
		private void CheckAutoUpgrade(object sender, EventArgs e)
		{
			try
			{
				// The current timer is closed and the next one scheduled before the check, so a
				// failing check still leaves the following day's check in place.
				autoUpgradeCheckTimer.Close();

				ScheduleAutoUpgradeCheckTimer();

				// The check runs on the UI thread through the dispatcher because the update
				// handler can open the upgrade dialog. The handler is attached for this call and
				// detached after it returns.
				Application.Current.Dispatcher.Invoke(() =>
				{
					log.Info("Attempting to AutoUpgrade");
					UpdateService.UpdateInfo += AutoUpdater_CheckForUpdateEvent;
					UpdateService.CheckForUpdates();
					UpdateService.UpdateInfo -= AutoUpdater_CheckForUpdateEvent;

					PrepareRestartTask();

					return;
				});
			}
			catch (Exception ex)
			{
				log.Error("Problem in attempting to autoupgrade", ex);
			}
		}

		/// <summary>
		/// Static because Main calls it before any instance exists.
		/// </summary>
		private static void ConfigureDefaultTraceListener()
		{
			// The log lives in DataFolder. An oversized file is deleted before the listener opens
			// it, so a fresh file is started.
			var logContent = Path.Combine(DataFolder, "tracelog.txt");
			if(File.Exists(logContent))
			{
				var fileInfo = new FileInfo(logContent);
				// 10485760 constant = 10 MB in bytes
				if (fileInfo.Length > 10485760)
				{
					File.Delete(logContent);
				}
				
			}

			// The scan looks for a listener by the name ApplicationLog, so calling this more than
			// once never adds a second file listener.
			var hasExistingTraceListener = false;
			foreach (var listener in Trace.Listeners)
			{
				if (listener is TextWriterTraceListener && (listener as TextWriterTraceListener).Name == "ApplicationLog")
				{
					hasExistingTraceListener = true;
				}
			}

			if (!hasExistingTraceListener)
			{
				Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(DataFolder, "tracelog.txt"), "ApplicationLog"));
			}
		}

		/// <summary>
		/// Needs applicationState and dogstatsd, so OnStartup calls it only after resolving both.
		/// The name check keeps the RemoteLog listener from being added twice.
		/// </summary>
		private void ConfigureRemoteTraceListener()
		{
			var hasExistingTraceListener = false;
			foreach (var listener in Trace.Listeners)
			{
				if (listener is DogstatsdListener && (listener as DogstatsdListener).Name == "RemoteLog")
				{
					hasExistingTraceListener = true;
				}
			}

			if (!hasExistingTraceListener)
			{
				Trace.Listeners.Add(new DogstatsdListener(applicationState, dogstatsd, "RemoteLog"));
			}
		}

		/// <summary>
		/// DeleteSettingsIfCorrupted runs first because any read of the user settings would throw
		/// on a broken file. The container is built before anything is resolved. The logger is
		/// resolved early so later failures can be logged. A ConfigurationException deletes the bad
		/// file and shuts down without calling base.OnStartup. Any other exception is logged, where
		/// log may still be null, and start-up continues.
		/// </summary>
		protected override void OnStartup(StartupEventArgs startup)
		{
			try
			{
				if (DeleteSettingsIfCorrupted())
				{
					ShowConfigCorruptedDialogue();
					return;
				}
				else
				{
					// ConfigureAutoFac registers the authenticationContext built by the
					// constructor, so the constructor must have run first.
					var builder = new ContainerBuilder();
					ConfigureAutoFac(builder);

					Container = builder.Build();

					// The analytics facade gets its own reference to the container.
					Common.Analytics.AnalyticsFacade.Container = Container;
					log = Container.Resolve<ILogger>();
					dogstatsd = Container.Resolve<OtherAPIs.IDatadogCollectorClient>();

					// When UpgradeRequired is set, Upgrade carries the previous settings into the
					// current version's file. The flag is then cleared and saved so the upgrade
					// happens once.
					if (Seltevel.Properties.Settings.Default.UpgradeRequired)
					{
						Seltevel.Properties.Settings.Default.Upgrade();
						Seltevel.Properties.Settings.Default.UpgradeRequired = false;
						Seltevel.Properties.Settings.Default.Save();

						string directory = System.Configuration.ConfigurationManager.OpenExeConfiguration(
							ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;

						directory = Path.GetFullPath(Path.Combine(directory, @"..\..\"));

						string[] versionFolders = Directory.GetDirectories(directory);

						foreach (string versionFolder in versionFolders)
						{
							// Every sibling folder except the current version folder is deleted
							// recursively, which removes settings left by older versions.
							if (versionFolder != directory + Config.CurrentVersion)
								Directory.Delete(versionFolder, true);
						}
					}
					// ApplicationState is the registered implementation, so the cast succeeds. The
					// instance is a singleton shared with everything that resolves
					// IApplicationState.
					applicationState = Container.Resolve<IApplicationState>() as ApplicationState;
					applicationState.AppDataFolder = DataFolder;

					string currentApplicationFolder = Path.GetDirectoryName(typeof(AppMain).Assembly.Location);

					// When the running assembly's path contains "Program Files", the JobConversion
					// folder next to it is used. Otherwise a fixed absolute folder is used.
					if (!currentApplicationFolder.Contains("Program Files"))
					{
						applicationState.JobConverterFolder = @"C:\code\bellbirddesktop\src\Setup\JobConverter";
					}
					else
					{
						applicationState.JobConverterFolder = Path.Combine(currentApplicationFolder, "JobConversion");
					}

					// CreateDirectory is only reached when the geodata folder is missing.
					if (!Directory.Exists(applicationState.GeodataFolder))
					{
						Directory.CreateDirectory(applicationState.GeodataFolder);
					}

					ConfigureRemoteTraceListener();

					// The analytics context is resolved lazily here, and ?. guards a null result.
					// The returned task is not awaited, so start-up does not wait for the event to
					// be recorded.
					Container.Resolve<AnalyticsContext>()?.AddEventAsync(new Common.Analytics.SystemInformation().Event);
				}
			}
			catch (ConfigurationException ex)
			{
				DeleteSettingsFile(GetConfigFilePath(ex));
				ShowConfigCorruptedDialogue();
				return;
			}
			catch (Exception ex)
			{
				log?.Error("Failed to startup the application", ex);
			}

			base.OnStartup(startup);
		}

		/// <summary>
		/// The path is taken from the exception's Filename first and then from an inner
		/// ConfigurationException. If neither has one, the empty string makes DeleteSettingsFile do
		/// nothing.
		/// </summary>
		private string GetConfigFilePath(ConfigurationException configException)
		{
			if(!string.IsNullOrEmpty(configException?.Filename))
			{
				return configException.Filename;
			}

			if(!string.IsNullOrEmpty((configException?.InnerException as ConfigurationException)?.Filename))
			{
				return (configException.InnerException as ConfigurationException).Filename;
			}

			return string.Empty;
		}

		/// <summary>
		/// The window is brought forward and the restart task is ensured before the warning
		/// appears. Shutdown follows as soon as the user dismisses the message box.
		/// </summary>
		public void ShowConfigCorruptedDialogue()
		{
			BringAppToFront();
			PrepareRestartTask();
			MessageBox.Show(Seltevel.Properties.Resources.SettingsCorrupted_Message, Seltevel.Properties.Resources.SettingsCorrupted_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Reading any setting forces the user settings to load, and a corrupt file throws
		/// ConfigurationException at that point. The read value is not needed. It returns true only
		/// when a file was found broken and handed to DeleteSettingsFile.
		/// </summary>
		private bool DeleteSettingsIfCorrupted()
		{
			try
			{
				// Reading this property is what triggers the load and any resulting exception.
				bool upgradeRequired = Seltevel.Properties.Settings.Default.UpgradeRequired;
			}
			catch (ConfigurationException ex)
			{
				DeleteSettingsFile(GetConfigFilePath(ex));
				return true;
			}

			return false;
		}

		/// <summary>
		/// A null or empty path leaves the disk untouched. A missing file is passed straight to
		/// File.Delete.
		/// </summary>
		private void DeleteSettingsFile(string corruptedFilePath)
		{
			if (!string.IsNullOrEmpty(corruptedFilePath))
			{
				File.Delete(corruptedFilePath);
				Trace.TraceInformation($"Deleted user config file {corruptedFilePath}");
			}
		}

		/// <summary>
		/// The downloader is resolved only once and reused on later triggers, and the completion
		/// callback is reattached each time. The project download settings are loaded and the user
		/// config handler initialised before the downloader is initialised.
		/// </summary>
		private void ConfigureAutoDownload()
		{
			if (autoDownloader is null)
				autoDownloader = Container.Resolve<IAutoDownloader>() as AutoDownloader;
			autoDownloader.AutoDownloadCompleteNotify = Notify_Download;
			var userConfigHandler = Container.Resolve<IUserConfigHandler>() as UserConfigHandler;
			userConfigHandler.LoadProjectDownloadSettings();
			userConfigHandler.Initialize();
			autoDownloader.Initialize();
		}

		/// <summary>
		/// Shows each auto-download message as a tray balloon.
		/// </summary>
		private void Notify_Download(string downloadInfo)
		{
			App_SafeNotify(Seltevel.Properties.Resources.Main, downloadInfo, ToolTipIcon.Info);
		}

		/// <summary>
		/// An iterator, so lifetime scopes are created only as the caller enumerates. Each
		/// ISeltevelFeature from the base list gets its own child scope of Container.
		/// ProjectsFeature is resolved from the container and always yielded last with its own
		/// scope. The container must already be built.
		/// </summary>
		protected override IEnumerable<Feature> LoadFeatures()
		{
			foreach (Feature feature in base.LoadFeatures())
			{
				if (feature is ISeltevelFeature seltevelFeature)
				{
					seltevelFeature.LifetimeScope = Container.BeginLifetimeScope();
				}
				yield return feature;
			}

			ProjectsFeature.ProjectsFeature library = Container.Resolve<ProjectsFeature.ProjectsFeature>();
			library.LifetimeScope = Container.BeginLifetimeScope();
			yield return library;
		}

		/// <summary>
		/// The first call does all one-time setup: update check, restart task, daily timer, IPC
		/// host and tray icon. Every later call only logs and brings the main window forward.
		/// </summary>
		protected override void Running(string[] arguments)
		{
			base.Running(arguments);
			log.Info(
				$"Running; appVersion={typeof(AppMain).Assembly.GetName().Version} currentUser={WindowsIdentity.GetCurrent().Name};" +
				$@" isAdministrator={IsAdministrator}; beenRunning={beenRunning}; arguments={string.Join(",", arguments)}");

			// beenRunning is set only at the end of this block.
			if (!beenRunning)
			{
				UpdateService.UpdateInfo += AutoUpdater_CheckForUpdateEvent;
				AutoUpdater.ApplicationExitEvent += () =>
				{
					Application.Current.Shutdown();
				};

				UpdateService.CheckForUpdates();
				PrepareRestartTask();
				ScheduleAutoUpgradeCheckTimer();

				log.Debug("Calling TBC connection.");

				// IPC setup runs on a background task so it does not hold up the UI. The three
				// event handlers are attached before StartService so no early connection or
				// request is missed. After StartService the host announces itself.
				Task.Run(() =>
				{
					log.Info("Establishing communication channel with TBC...");
					IPCService = Container.Resolve<ISeltevelService>() as IPCService;
					IPCService.OnClientConnect += IPCService_OnClientConnect;
					IPCService.OnMetadataReceived += IPCService_OnMetadataReceived;
					IPCService.OnRequestIncomingData += IPCService_OnRequestIncomingData;

					serviceHost = Container.Resolve<IIPCServiceHost>();
					serviceHost.StartService(IPCService, SeltevelConstants.ServiceEndpointUri);
					serviceHost.Announce(true);
				});

				// The tray icon's menu items reach the main window's view model by casting
				// MainWindow.DataContext.
				notifyIcon = new NotifyIcon
				{
					Icon = Seltevel.Properties.Resources.Main,
					Visible = true
				};
				notifyIcon.BalloonTipTitle = Seltevel.Properties.Resources.ApplicationName;
				notifyIcon.Text = Seltevel.Properties.Resources.ApplicationName;
				// Exit sets CanExit before Shutdown so that Stopping lets the app close. The
				// HandleDoRemember handler is awaited before shutdown begins.
				notifyIcon.ContextMenu = new ContextMenu(new[] {
								new MenuItem(Seltevel.Properties.Resources.Menu_Settings, (s, e) => { ((MainWindowViewModel)Application.Current.MainWindow.DataContext).ShowSettings(null);  }),
								new MenuItem(Seltevel.Properties.Resources.Menu_Help, (s, e) => { ((MainWindowViewModel)Application.Current.MainWindow.DataContext).ShowHelp(null);  }),
								new MenuItem(Seltevel.Properties.Resources.Menu_About, (s, e) => { Host.UI.ShowDialog("Seltevel.AppAboutView"); }),
								new MenuItem("-"),
								new MenuItem(Seltevel.Properties.Resources.Menu_Exit, async (s, e) => { CanExit = true; await Host.Invoke<HandleDoRemember>(m => m()); Application.Current.Shutdown(); })
							});

				// A click with any mouse button shows the main window again after Stopping has
				// hidden it.
				notifyIcon.MouseClick += (s, e) =>
				{
					Application.Current.MainWindow.Show();
				};

				beenRunning = true;
				return;
			}

			// Reached on every call after the first.
			BringAppToFront();
		}

		/// <summary>
		/// Adapts the UpdateInfo event signature to the static handler, which does the work.
		/// </summary>
		private void AutoUpdater_CheckForUpdateEvent(object sender, UpdateInfoEventArgs e)
		{
			AutoUpdater_CheckForUpdateEvent(e);
		}

		/// <summary>
		/// Queued at ApplicationIdle priority on the UI thread, so it can be called from any
		/// thread. Setting Topmost to true and then false raises the window above others without
		/// leaving it pinned on top.
		/// </summary>
		private void BringAppToFront()
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				if (!MainWindow.IsVisible)
				{
					MainWindow.Show();
				}

				if (MainWindow.WindowState == WindowState.Minimized)
				{
					MainWindow.WindowState = WindowState.Normal;
				}

				MainWindow.Activate();
				MainWindow.Topmost = true;
				MainWindow.Topmost = false;
				MainWindow.Focus();
			}, DispatcherPriority.ApplicationIdle);
		}

		/// <summary>
		/// Used only in the Running log line. A null identity counts as not administrator.
		/// </summary>
		static bool IsAdministrator
		{
			get
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();

				return identity != null && new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}

		/// <summary>
		/// Closing the app normally only hides it to the tray, because the stop is cancelled.
		/// </summary>
		protected override void Stopping(CancelEventArgs stopping)
		{
			if (!CanExit)
			{
				stopping.Cancel = true;
				Application.Current.MainWindow.Hide();
			}
			else
			{
				// On a real exit the tray icon is hidden and the upgrade timer closed before the
				// base shutdown runs.
				notifyIcon.Visible = false;
				autoUpgradeCheckTimer.Close();
				base.Stopping(stopping);
			}
		}

		/// <summary>
		/// Announces the service as gone and stops it. The calls are null-safe because the host is
		/// created asynchronously in Running.
		/// </summary>
		protected override void OnExit(ExitEventArgs e)
		{
			serviceHost?.Announce(false);
			serviceHost?.StopService();

			base.OnExit(e);
		}

		/// <summary>
		/// Stores the current view name in the recovery data. It is null if no main window was
		/// created.
		/// </summary>
		protected override void Crashed()
		{
			Recovery["CurrentView"] = mainWindow?.ViewName;
		}

		/// <summary>
		/// When the same type is registered more than once, Autofac uses the last registration.
		/// SynchronizerProgressViewModel, which the per-dependency ViewModel scan also picks up,
		/// therefore ends up as SingleInstance.
		/// </summary>
		private void ConfigureAutoFac(ContainerBuilder builder)
		{
			builder.RegisterType<Common.TraceLogger>().As<ILogger>().SingleInstance();
			builder.RegisterType<APIPerformanceMetricsHandler>();
			builder.RegisterType<ApplicationState>().As<IApplicationState>().SingleInstance();
			builder.RegisterType<UserConfigHandler>().As<IUserConfigHandler>().SingleInstance();

			var asm = typeof(AppMain).Assembly;
			// This scan and the next split the assembly's ViewModel types: names in
			// singleInstanceViewModels become singletons, and the rest get a new instance per
			// resolve. Types are registered as themselves because no As clause is given.
			builder.RegisterAssemblyTypes(asm)
				.Where(t => t.Name.EndsWith("ViewModel", StringComparison.InvariantCultureIgnoreCase) && singleInstanceViewModels.Any(vm => t.Name.Equals(vm, StringComparison.InvariantCultureIgnoreCase)))
				.SingleInstance();
			builder.RegisterAssemblyTypes(asm)
				.Where(t => t.Name.EndsWith("ViewModel", StringComparison.InvariantCultureIgnoreCase) && !singleInstanceViewModels.Any(vm => t.Name.Equals(vm, StringComparison.InvariantCultureIgnoreCase)));
			// Each class in these three namespaces is exposed as a singleton under every interface
			// it implements.
			builder.RegisterAssemblyTypes(asm)
				.Where(t => t.Namespace == "Seltevel.OtherAPIs")
				.AsImplementedInterfaces()
				.SingleInstance();
			builder.RegisterAssemblyTypes(asm)
				.Where(t => t.Namespace == "Seltevel.ConnectAPI")
				.AsImplementedInterfaces()
				.SingleInstance();
			builder.RegisterAssemblyTypes(asm)
				.Where(t => t.Namespace == "Seltevel.JobService")
				.AsImplementedInterfaces()
				.SingleInstance();

			// The instance built in the constructor is registered directly, so resolving
			// AuthenticationContext returns that same object.
			builder.RegisterInstance(authenticationContext);
			builder.RegisterType<ConnectClientRetryHandler>();
			builder.RegisterType<BrimetoMapsTileLayer>();
			builder.RegisterType<IPCServiceHost>().As<IIPCServiceHost>().SingleInstance();
			builder.RegisterType<IPCService>().As<ISeltevelService>().SingleInstance();
			builder.RegisterType<JsonSerializerUtility>().As<IJsonSerializerUtility>().SingleInstance();
			builder.RegisterType<CombinedDataGridSerializer>().As<ICombinedDataGridSerializer>().SingleInstance();
			builder.RegisterType<FileConflictResolver>().As<IFileConflictResolver>().SingleInstance();

			// Project Setup
			builder.RegisterType<ProjectsFeature.ProjectsFeature>();
			builder.RegisterType<ProjectLibraryViewModel>();
			builder.RegisterType<CreateProjectViewModel>();
			builder.RegisterType<LicenseSelectionViewModel>();
			builder.RegisterType<DeleteProjectViewModel>();

			// SingleInstance means the synchronizer and its progress view model are each shared
			// application-wide.
			builder.RegisterType<SynchronizerProgressViewModel>().SingleInstance();
			builder.RegisterType<ProjectSynchronizer>().As<IProjectSynchronizer>().SingleInstance();

			builder.RegisterType<JobFoldersClient>().As<IJobFoldersClient>().SingleInstance();
			builder.RegisterType<ProjectFoldersClient>().As<IProjectFoldersClient>().SingleInstance();

			// Project AutoDownload
			builder.RegisterType<AutoDownloader>().As<IAutoDownloader>().SingleInstance();
			builder.RegisterType<ScheduleFileSynchronizer>().As<IScheduleFileSynchronizer>();
			builder.RegisterType<ScheduleTodoSync>().As<IScheduleTodoSync>();
			builder.RegisterType<ScheduleAttributesClient>().As<IScheduleAttributesClient>();
			builder.RegisterType<ScheduleRemoteJobConverterClient>().As<IScheduleRemoteJobConverterClient>();
			builder.RegisterType<SchedulerJsonSerializerUtility>().As<ISchedulerJsonSerializerUtility>();
			builder.RegisterType<ScheduleApplicationState>().As<IScheduleApplicationState>().SingleInstance();
			builder.RegisterType<JobDownloader>();

			// Connect API SDK Service
			builder.Register(ctx =>
			{
				var authCodeCredProvider = new AuthCodeCredentialsProvider(authenticationContext) { AuthenticationRequest = new InteractiveAuthenticationRequest() };
				var config = new BrimetoConnectClientConfig { ServiceURI = new Uri(Config.ConnectAPI),
																	RetryConfig = new RetryConfig { MaxErrorRetry = 5 } };

				// If the Connect URL contains "stage", the static regions URI is switched to the
				// configured regions endpoint, which affects all Connect clients in the process.
				if (Config.ConnectAPI.Contains("stage"))
				{
					RegionsConfig.RegionsUri = new Uri(Config.ConnectRegions);
				}

				return new BrimetoConnectClient(config, authCodeCredProvider);
			}).As<IBrimetoConnectClient>().SingleInstance();

			// D&CAF Analytics
			builder.Register<AnalyticsContext>(context =>
			{
				var options = new AutoTrackingOptions();
				options.ShouldTrackIp = false;
				options.ShouldTrackSession = true;
				var tcEventTracker = new DeviceEventTracker(new SystemInfo(), options, Application.Current);
				var client = new AnalyticsSyncClient(
					new Uri(Config.AnalyticsServiceURL),
					Config.AnalyticsAPIKey,
					Config.AnalyticsAppName,
					new TDCAFHttpClient(Config.AnalyticsAppName));
				return new AnalyticsContext(
					new FileCache(false),
					client,
					tcEventTracker,
					240);
			}).As<AnalyticsContext>().SingleInstance();
		}

		/// <summary>
		/// Blocks the calling thread until the RefreshLogin handler returns a result through
		/// Host.Invoke.
		/// </summary>
		private void OnConnectApiTokenRefresh(object sender, ConnectLoginHandlerArgs e)
		{
			var tidAuthResult = Host.Invoke<RefreshLogin, AuthenticationResult>(m => m()).GetAwaiter().GetResult();
			// With no access token, e.AuthenticationToken stays unset. The session-expired dialog
			// appears only on the first such failure and is shown on the UI thread.
			if (string.IsNullOrEmpty(tidAuthResult?.AccessToken))
			{
				if (!haveShownRefreshErrorMessage)
				{
					haveShownRefreshErrorMessage = true;
					Application.Current.Dispatcher.Invoke(() =>
					{
						Host.UI.ShowMessageDialog(
							"There was a problem refreshing your login session. Please try signing out, and logging in again. Also check your internet connectivity.",
							"Session Expired", "Geometry.Alert");
					});
				}
				return;
			}

			// A successful refresh updates both the caller's event arguments and the application
			// state's stored token.
			e.AuthenticationToken = tidAuthResult.AccessToken;
			applicationState.TIDAuthToken = tidAuthResult.AccessToken;
		}

		[PublishedMethod(InvokeIn.WPFThread)]
		public Task Login_UserAuthenticated(AuthenticationResult tidAuthResult, BrimetoConnectUser user, IEnumerable<Brimeto.Connect.Client.Models.License> connectLicenses, bool offline, bool isProxyError)
		{
			// The email is added to a set metric, so each user is counted once however often they
			// log in. The method returns an already completed task.
			haveShownRefreshErrorMessage = false; //Login toke refreshed, so reset error.
			if (!string.IsNullOrEmpty(tidAuthResult?.UserInfo?.Email))
			{
				dogstatsd.AddToSet("elsatia.users", tidAuthResult?.UserInfo?.Email);
			}
			return Task.FromResult(0);
		}

		/// <summary>
		/// The result is kept in mainWindow, which many other factories and IPC handlers read.
		/// </summary>
		[PublishedView("App.MainWindow", Documentation = "The main window")]
		public ViewModel CreateMainWindow(object parameter)
		{
			mainWindow = Container.Resolve<MainWindowViewModel>();
			return mainWindow;
		}

		/// <summary>
		/// AutoUpdater_CheckForUpdateEvent passes the update details as the parameter. Any other
		/// parameter leaves them unset.
		/// </summary>
		[PublishedView("Seltevel.AutoUpgradeWindow", Documentation = "AutoUpgrade Window")]
		public ViewModel ShowAutoUpgradeWindow(object parameter)
		{
			var vm = Container.Resolve<AutoUpgradeWindowViewModel>();

			if (parameter is UpdateInfoEventArgs args)
			{
				vm.UpdateInfoEventArgs = args;
			}

			return vm;
		}

		[PublishedView("Seltevel.Eula", Documentation = "EULA viewer")]
		public ViewModel Eula(object parameter) => Container.Resolve<EulaViewModel>();

		[PublishedView("Seltevel.Feedback", Documentation = "Feedback window")]
		public ViewModel Issue(object parameter) => Container.Resolve<FeedbackWindowViewModel>();

		[PublishedView("Seltevel.Login", Documentation = "The TID login page")]
		public ViewModel Login(object parameter) => Container.Resolve<LoginViewModel>();

		/// <summary>
		/// A string sequence parameter supplies the selectable configuration regions.
		/// </summary>
		[PublishedView("Seltevel.AppSettingsView", Documentation = "Application settings")]
		public ViewModel AppSettings(object parameter)
		{
			var vm = Container.Resolve<AppSettingsViewModel>();
			if (parameter is IEnumerable<string>)
				vm.SetConfigurationRegions(parameter as IEnumerable<string>);
				
			return vm;
		}

		/// <summary>
		/// The about view model gets this app's Host assigned after it is resolved.
		/// </summary>
		[PublishedView("Seltevel.AppAboutView", Documentation = "Application about page")]
		public ViewModel AppAbout(object parameter)
		{
			var vm = (ViewModel)Container.Resolve<AppAboutViewModel>();
			vm.Host = Host;
			return vm;
		}

		[PublishedView("Seltevel.ProjectSetupView", Documentation = "The project setup view")]
		public ViewModel ProjectSetup(object parameter) => Container.Resolve<ProjectSetupViewModel>();

		[PublishedView("Seltevel.ProjectSetupDetailsView", Documentation = "The project setup details page")]
		public ViewModel ProjectSetupDetails(object parameter) => Container.Resolve<ProjectSetupDetailsViewModel>();

		[PublishedView("Seltevel.ProjectSetupTemplatesView", Documentation = "The project setup templates page")]
		public ViewModel ProjectSetupTemplates(object parameter) => Container.Resolve<ProjectSetupTemplatesViewModel>();

		[PublishedView("Seltevel.ProjectSetupReferenceView", Documentation = "The project setup reference page")]
		public ViewModel ProjectSetupReference(object parameter) => Container.Resolve<ProjectSetupReferenceViewModel>();

		[PublishedView("Seltevel.ProjectSetupReportingView", Documentation = "The project setup reporting page")]
		public ViewModel ProjectSetupReporting(object parameter) => Container.Resolve<ProjectSetupReportingViewModel>();

		[PublishedView("Seltevel.ProjectSetupTeamView", Documentation = "The project setup team page")]
		public ViewModel ProjectSetupTeam(object parameter) => Container.Resolve<ProjectSetupTeamViewModel>();

		/// <summary>
		/// When opened from project setup, the new download view model is handed back to the
		/// ProjectSetupViewModel that asked for it.
		/// </summary>
		[PublishedView("Seltevel.ProjectSetupDownloadView", Documentation = "The project setup download page")]
		public ViewModel ProjectSetupDownload(object parameter)
		{
			var downloadVM = Container.Resolve<ProjectSetupDownloadViewModel>();
			if (parameter is ProjectSetupViewModel projectSetupViewModel)
			{
				projectSetupViewModel.SetDownloadSetup(downloadVM);
			}
			return downloadVM;
		}

		[PublishedView("Seltevel.ProjectSetupPipelinesView", Documentation = "Page for configuring a pipeline")]
		public ViewModel ProjectSetupPipelines(object parameter) => Container.Resolve<ProjectSetupPipelinesViewModel>();

		[PublishedView("Seltevel.TallyingOptionsView", Documentation = "Control for viewing and editing TallyingOptions")]
		public ViewModel TallyingOptionsView(object parameter)
		{
			var tallyingOptionsViewModel = Container.Resolve<TallyingOptionsViewModel>();
			if (parameter is TallyingOptionsViewParam viewParam)
			{
				tallyingOptionsViewModel.ViewParam = viewParam;
			}
			return tallyingOptionsViewModel;
		}

		[PublishedView("Seltevel.JointMappingOptionsView", Documentation = "Control for viewing and editing JointMappingOptions")]
		public ViewModel JointMappingOptionsView(object parameter)
		{
			var viewModel = Container.Resolve<JointMappingOptionsViewModel>();
			if (parameter is JointMappingOptionsViewParam viewParam)
			{
				viewModel.ViewParam = viewParam;
			}
			return viewModel;
		}

		[PublishedView("Pipelines.PipelineOptionsView", Documentation = "Pipeline options view")]
		public ViewModel PipelineOptions(object parameter)
		{
			var pipelineOptionsViewModel = Container.Resolve<ProjectSetup.Pipelines.PipelineOptionsViewModel>();
			if (parameter is PipelineOptionsViewParameter viewParam)
			{
				pipelineOptionsViewModel.ViewParam = viewParam;
			}
			return pipelineOptionsViewModel;
		}

		[PublishedView("Seltevel.TallyReportsSetup", Documentation = "The pipeline tally reports setup page")]
		public ViewModel TallyReportsSetup(object parameter) => Container.Resolve<TallyReportsSetupViewModel>();

		/// <summary>
		/// Serves two view names. A string list means a new pipeline is being created and those
		/// names already exist. Any other parameter switches to add-tally mode for the
		/// PipelineOverview passed in, which is null if the parameter is not one.
		/// </summary>
		[PublishedView("Pipelines.CreatePipeline", Documentation = "Pipeline creation page")]
		[PublishedView("Pipelines.AddNewTally", Documentation = "Add new tally to pipeline")]
		public ViewModel CreatePipeline(object parameter)
		{
			var createPipelinesViewModel = Container.Resolve<CreatePipelineViewModel>();
			if (parameter is IEnumerable<string> existingPipelineNames)
				createPipelinesViewModel.ExistingPipelineNames = existingPipelineNames;
			else
			{
				createPipelinesViewModel.PipelineOverview = parameter as PipelineOverview;
				createPipelinesViewModel.IsAddNewTally = true;
			}
			return createPipelinesViewModel;
		}

		/// <summary>
		/// Expects a positional list of exactly four items: missing joint IDs, tally headers, the
		/// unique-ID column index and the pipeline ID. Any other count returns null.
		/// </summary>
		[PublishedView("Pipelines.AddJointView", Documentation = "Add unknown joint ID to pipeline tally")]
		public ViewModel PipelineAddJoint(object parameter)
		{
			List<object> jtValuesList = parameter as List<object>;
			if (jtValuesList.Count == 4)
			{
				var addJointViewModel = Container.Resolve<AddJointViewModel>();
				addJointViewModel.MissingJointsID = jtValuesList[0] as List<string>;
				addJointViewModel.tallyHeaders = jtValuesList[1] as string[];
				// A boxed int 3 gives 3, while a boxed long 3L or any other type gives 0. Likewise
				// the pipeline ID must be a boxed long, or it becomes 0L.
				addJointViewModel.UniqueIDIndex = jtValuesList[2] is int ? jtValuesList[2] as int? : 0;
				addJointViewModel.pipelineID = jtValuesList[3] is long ? jtValuesList[3] as long? : 0L;
				return addJointViewModel;
			}
			return null;

		}

		/// <summary>
		/// Takes its input from mainWindow.ViewParameter and ignores the parameter. The same goes
		/// for PipelineDashboard below.
		/// </summary>
		[PublishedView("Seltevel.MergeTallyView", Documentation = "Merge tally view")]
		public ViewModel MergeTally(object parameter_binding_is_broken)
		{
			var mergeTallyViewModel = Container.Resolve<MergeTallyViewModel>();
			mergeTallyViewModel.PipelineOverview = mainWindow.ViewParameter as PipelineOverview;
			return mergeTallyViewModel;
		}

		[PublishedView("Seltevel.PipelineDashboardView", Documentation = "Pipeline Dashboardview")]
		public ViewModel PipelineDashboard(object parameter_is_null)
		{
			var pipelineDashboardViewModel = Container.Resolve<PipelineDashboardViewModel>();
			pipelineDashboardViewModel.Pipeline = mainWindow.ViewParameter as FenraLor.Pipelines.API.Pipeline;
			return pipelineDashboardViewModel;
		}

		/// <summary>
		/// Only an XDocument parameter becomes the initial coordinate system XML.
		/// </summary>
		[PublishedView("Seltevel.CoordinateSystemView")]
		public ViewModel CoordinateSystemView(object parameter)
		{
			var vm = Container.Resolve<CoordinateSystemUI.CoordinateSystemViewModel>();
			if (parameter != null && parameter is XDocument)
			{
				vm.InitialJXL = parameter as XDocument;
			}

			return vm;
		}

		[PublishedView("Seltevel.FileDropView")]
		public ViewModel FileDropView(object parameter)
		{
			var vm = Container.Resolve<UserControls.FileDropViewModel>();
			vm.ViewParam = parameter as UserControls.FileDropViewParameter;
			return vm;
		}

		[PublishedView("Seltevel.CreateJobView", Documentation = "The create job view")]
		public ViewModel CreateJob(object notUsed)
		{
			createJobVm = Container.Resolve<CreateJobViewModel>();

			Task.Run(() =>
			{
				if (mainWindow.ViewParameter is Brimeto.Connect.Data.Models.Todo)
				{
					createJobVm.SetJobToDo(mainWindow.ViewParameter as Brimeto.Connect.Data.Models.Todo);
				}
				else if (mainWindow.ViewParameter is Manifest)
				{
					createJobVm.SetManifest(mainWindow.ViewParameter as Manifest);
				}
				else if (mainWindow.ViewParameter is XDocument)
				{
					createJobVm.SetJobXML(mainWindow.ViewParameter as XDocument, true);
				}
				else
				{
					createJobVm.SetJobXML(null, true);
				}
			});
			return createJobVm;
		}

		/// <summary>
		/// Two view names share this factory. JobUnitsViewModel is a singleton, so both views share
		/// its state.
		/// </summary>
		[PublishedView("Seltevel.JobUnitsReadOnlyView", ViewType = typeof(JobUnitsReadOnlyView))]
		[PublishedView("Seltevel.JobUnitsView", ViewType = typeof(JobUnitsView))]
		public ViewModel JobUnitsView(object parameter)
		{
			var vm = Container.Resolve<JobUnitsViewModel>();
			vm.DisplaySettingsElement = parameter as XElement;
			return vm;
		}

		/// <summary>
		/// A JobEnvironmentData parameter supplies the environment element and the read-only flag.
		/// Otherwise both keep their current values.
		/// </summary>
		[PublishedView("Seltevel.JobCoordinateSystemView", ViewType = typeof(JobCoordinateSystemView))]
		public ViewModel JobCoordinateSystemView(object parameter)
		{
			var vm = Container.Resolve<JobCoordinateSystemViewModel>();
			if (parameter is JobEnvironmentData)
			{
				vm.EnvironmentElement = (parameter as JobEnvironmentData).EnvironmentElement;
				vm.IsReadOnly = (parameter as JobEnvironmentData).IsReadOnly;
			}
			return vm;
		}

		[PublishedView("Seltevel.FxlFilesView", ViewType = typeof(FxlFilesView))]
		public ViewModel FxlFilesView(object parameter)
		{
			var vm = Container.Resolve<FxlFilesViewModel>();
			if (parameter is FxlParam fxlSelection)
			{
				vm.FxlSelection = fxlSelection;
			}
			return vm;
		}

		[PublishedView("Seltevel.JobCogoReadOnlyView", ViewType = typeof(JobCogoReadOnlyView))]
		[PublishedView("Seltevel.JobCogoView", ViewType = typeof(JobCogoView))]
		public ViewModel JobCogoView(object parameter)
		{
			var vm = Container.Resolve<JobCogoViewModel>();
			if (parameter is JobEnvironmentData)
			{
				vm.EnvironmentElement = (parameter as JobEnvironmentData).EnvironmentElement;
				vm.IsReadOnly = (parameter as JobEnvironmentData).IsReadOnly;
			}
			return vm;
		}

		[PublishedView("Seltevel.JobOtherReadOnlyView", ViewType = typeof(JobOtherReadOnlyView))]
		[PublishedView("Seltevel.JobOtherView", ViewType = typeof(JobOtherView))]
		public ViewModel JobOtherView(object parameter)
		{
			var vm = Container.Resolve<JobOtherViewModel>();
			if (parameter is JobEnvironmentData)
			{
				vm.EnvironmentElement = (parameter as JobEnvironmentData).EnvironmentElement;
				vm.IsReadOnly = (parameter as JobEnvironmentData).IsReadOnly;
			}
			return vm;
		}

		/// <summary>
		/// The view is read-only if the parameter says so or if there is no reductions element. For
		/// example, IsReadOnly false with a null ReductionsElement still gives a read-only view.
		/// </summary>
		[PublishedView("Seltevel.JobPointsView", ViewType = typeof(JobPointsView))]
		public ViewModel JobPointsView(object parameter)
		{
			var vm = Container.Resolve<JobPointsViewModel>();
			if (parameter is JobPointsViewParameter)
			{
				var viewParam = parameter as JobPointsViewParameter;
				vm.DisplaySettingsElement = viewParam?.DisplaySettingsElement;
				vm.IsReadOnly = (viewParam?.IsReadOnly ?? true) || viewParam?.ReductionsElement == null;
				vm.ReductionsElement = viewParam?.ReductionsElement;

				if (!string.IsNullOrEmpty(viewParam?.Label))
				{
					vm.Label = viewParam.Label;
				}
			}
			return vm;
		}

		/// <summary>
		/// A missing or wrong-typed parameter leaves every property null.
		/// </summary>
		[PublishedView("Seltevel.JobFilesView", ViewType = typeof(JobFilesView))]
		public ViewModel JobFilesView(object parameter)
		{
			var vm = Container.Resolve<JobFilesViewModel>();

			var jobFilesParameter = parameter as JobFilesViewParameter;

			vm.JobName = jobFilesParameter?.JobName;
			vm.ProjectFilesSelector = jobFilesParameter?.ProjectFilesSelector;
			vm.JobFilesSelector = jobFilesParameter?.JobFilesSelector;
			vm.JobFileAdditions = jobFilesParameter?.JobFileAdditions;
			vm.JobFileUpdates = jobFilesParameter?.JobFileUpdates;
			vm.JobFileDeletions = jobFilesParameter?.JobFileDeletions;
			vm.Shares = jobFilesParameter?.Shares;
			vm.ProjectConnectAttachmentConfig = jobFilesParameter?.ProjectConnectAttachmentConfig;
			vm.CurrentLinkedItemAction = jobFilesParameter?.CurrentLinkedItemAction;
			vm.AddCurrentFileAction = jobFilesParameter?.NewlyAddedFileList;

			return vm;
		}

		/// <summary>
		/// Title and tooltip are given as localisation keys and resolved through Host.UI. A missing
		/// key gives an empty string.
		/// </summary>
		[PublishedView("Attachments.TBCFileListView", ViewType = typeof(TBCFileListView))]
		public ViewModel FilesListingView(object parameter)
		{
			var vm = Container.Resolve<TBCFileListViewModel>();

			var FilesListingParameter = parameter as JobFilesViewParameter;

			vm.Title = FilesListingParameter?.Title != null ? Host.UI.GetLocalizedText(FilesListingParameter?.Title) : "";
			vm.tooltiptext = FilesListingParameter?.ToolTip != null ? Host.UI.GetLocalizedText(FilesListingParameter?.ToolTip) : "";
			vm.ProjectFilesSelector = FilesListingParameter?.ProjectFilesSelector;

			return vm;
		}

		[PublishedView("Seltevel.ProjectContent", ViewType = typeof(ProjectContentView))]
		public ViewModel ProjectContent(object parameter) => Container.Resolve<ProjectContentViewModel>();

		[PublishedView("Seltevel.PipelinesOverview", ViewType = typeof(PipelinesOverviewView))]
		public ViewModel PipelinesOverview(object parameter) => Container.Resolve<PipelinesOverviewViewModel>();

		[PublishedView("Seltevel.JobsList", ViewType = typeof(JobsListView))]
		public ViewModel JobsList(object parameter) => Container.Resolve<JobsListViewModel>();

		[PublishedView("Seltevel.ChangeJobStatus", ViewType = typeof(ChangeJobStatusView))]
		public ViewModel ChangeJobStatus(object parameter)
		{
			var vm = Container.Resolve<ChangeJobStatusViewModel>();
			vm.JobDetails = parameter as JobItemResponse;
			return vm;
		}

		[PublishedView("Seltevel.Name", ViewType = typeof(NameView))]
		public ViewModel NameView(object parameter)
		{
			var vm = Container.Resolve<NameViewModel>();
			vm.TitleText = parameter.ToString();
			return vm;
		}

		/// <summary>
		/// A status is preselected only when the string parameter matches an existing status key.
		/// </summary>
		[PublishedView("Seltevel.CloneJob", ViewType = typeof(CloneJobView))]
		public ViewModel CloneJobView(object parameter)
		{
			var vm = Container.Resolve<CloneJobViewModel>();
			if (parameter is string initialStatus && !string.IsNullOrEmpty(initialStatus) && vm.Statuses.Any(ss => ss.Key == initialStatus))
			{
				vm.SelectedStatus = vm.Statuses.First(ss => ss.Key == initialStatus);
			}
			return vm;
		}

		[PublishedView("Seltevel.JobReview", Documentation = "The review page for a single job")]
		public ViewModel JobReview(object notUsed)
		{
			var reviewViewModel = Container.Resolve<JobReviewViewModel>();

			if (mainWindow.ViewParameter is JobListItem)
			{
				reviewViewModel.JobItem = mainWindow.ViewParameter as JobListItem;
			}

			// The live IPCClients list is shared, not copied, so the review view sees clients that
			// connect later.
			reviewViewModel.IPCClients = IPCClients;
			return reviewViewModel;
		}

		/// <summary>
		/// Expects exactly six positional items: the files, window title, column header, note, OK
		/// text and Cancel text. Any other count returns null.
		/// </summary>
		[PublishedView("Seltevel.SelectItemsView", ViewType = typeof(SelectItemsView), Documentation = "The list of TODO files will be particularly selected for sending to TBC")]
		public ViewModel SelectItemsView(object parameter)
		{
			List<object> jtValuesList = parameter as List<object>;
			if (jtValuesList.Count == 6)
			{
				var selectItemsViewModel = Container.Resolve<SelectItemsViewModel>();
				{
					selectItemsViewModel.allFiles = jtValuesList[0] as List<ImportFiles>;
					selectItemsViewModel.WindowTitle = jtValuesList[1] as string;
					selectItemsViewModel.ColumnHeaderName = jtValuesList[2] as string;
					selectItemsViewModel.NoteContent = jtValuesList[3] as string;
					selectItemsViewModel.OkButtonContent = jtValuesList[4] as string;
					selectItemsViewModel.CancelButtonContent = jtValuesList[5] as string;
				}
				return selectItemsViewModel;
			}
			return null;
		}

		/// <summary>
		/// Expects the job at index 0 and its job XML at index 1.
		/// </summary>
		[PublishedView("Seltevel.ReworkJob", Documentation = "The window for job rework")]
		public ViewModel ReworkJob(object parameter)
		{
			var reviewViewModel = Container.Resolve<ReworkJobViewModel>();
			var objs = parameter as List<object>;
			reviewViewModel.Job = objs[0] as JobUIItem;
			reviewViewModel.JobXML = objs[1] as XDocument;
			return reviewViewModel;
		}

		[PublishedView("Attachments.AttachmentListView", ViewType = typeof(AttachmentListView))]
		public ViewModel AddAttachmentButton(object parameter)
		{
			AttachmentListViewModel attachmentView = Container.Resolve<AttachmentListViewModel>();
			if (parameter != null)
			{
				if (parameter is AttachmentListViewParam viewParam)
				{
					attachmentView.FileAttachmentSelector = viewParam.Selector;
					attachmentView.FileAdditionHandler = viewParam.FileAdditionHandler;
				}
			}
			return attachmentView;
		}
		/// <summary>
		/// Only an IFileAttachmentSelector parameter is applied.
		/// </summary>
		[PublishedView("Attachments.FileAttachmentListView")]
		public ViewModel FileAttachmentList(object parameter)
		{
			FileAttachmentListViewModel fileListView = Container.Resolve<FileAttachmentListViewModel>();
			if (parameter != null && parameter is IFileAttachmentSelector)
			{
				fileListView.FileAttachmentSelector = parameter as IFileAttachmentSelector;
			}
			return fileListView;
		}

		[PublishedView("Attachments.ConnectFilesAttachmentView", ViewType = typeof(ConnectFilesAttachmentView))]
		public ViewModel ConnectFilesAttachment(object parameter)
		{
			ConnectFilesAttachmentViewModel attachmentView = Container.Resolve<ConnectFilesAttachmentViewModel>();
			if (parameter != null)
			{
				if (parameter is AttachmentListViewParam viewParam)
				{
					attachmentView.FileAttachmentSelector = viewParam.Selector;
					attachmentView.FileAdditionHandler = viewParam.FileAdditionHandler;
					attachmentView.systemTooltip = Host.UI.GetLocalizedText("TC.Reference.SystemDescToolTip");
				}
			}
			return attachmentView;
		}

		[PublishedView("Team.PrincipalView")]
		public ViewModel CreatePrincipalView(object parameter)
		{
			PrincipalViewModel viewModel = Container.Resolve<PrincipalViewModel>();
			if (parameter != null && parameter is IPrincipalCollection)
			{
				viewModel.PrincipalCollection = parameter as IPrincipalCollection;
			}
			return viewModel;
		}


		[PublishedView("Team.UserInviteDialog")]
		public ViewModel CreateUserInviteDialog(object parameter)
		{
			var userInviteViewModel = Container.Resolve<UserInviteDialogViewModel>();
			if (parameter is string)
			{
				userInviteViewModel.SetPrincipalName(parameter.ToString());
			}

			return userInviteViewModel;
		}

		[PublishedView("Team.UserInviteCsvDialog")]
		public ViewModel CreateUserInviteCsvDialog(object parameter) => Container.Resolve<UserInviteCsvDialogViewModel>();

		[PublishedView("Jobs.NewFolderDialogue", ViewType = typeof(CreateFolderView), Documentation = "The window for create a folder in job location")]
		public ViewModel CreateNewFolderDialogue(object parameter)
		{
			var vm = Container.Resolve<CreateFolderViewModel>();

			if (parameter is ConnectFilesUI selectedFolder)
			{
				vm.SelectedFolder = selectedFolder;
			}

			return vm;
		}

		[PublishedView("Jobs.ConnectFolderView", ViewType = typeof(ConnectFolderView), Documentation = "The view for list a folder structure from connect ")]
		public ViewModel ConnectFolderView(object parameter)
		{
			var vm = Container.Resolve<ConnectFolderViewModel>();

			// The list length selects the layout. Two items are config and select action. Three
			// add a link action in the middle. Four add a delete action at the end. Any other
			// length leaves all of them unset.
			if (parameter is List<object> parList)
			{
				if (parList.Count == 2)
				{
					vm.ProjectConnectAttachmentConfig = parList[0] as ConnectAttachmentConfig;
					vm.CurrentSelectedItemAction = parList[1] as Action<object>;
				}
				else if (parList.Count == 3)
				{
					vm.ProjectConnectAttachmentConfig = parList[0] as ConnectAttachmentConfig;
					vm.CurrentLinkedItemAction = parList[1] as Func<object, Task>;
					vm.CurrentSelectedItemAction = parList[2] as Action<object>;
				}
				else if (parList.Count == 4)
				{
					vm.ProjectConnectAttachmentConfig = parList[0] as ConnectAttachmentConfig;
					vm.CurrentLinkedItemAction = parList[1] as Func<object, Task>;
					vm.CurrentSelectedItemAction = parList[2] as Action<object>;
					vm.CurrentDeletedItemAction = parList[3] as Func<object, Task>;
				}
			}
			return vm;
		}

		[PublishedView("ProjectSetup.ConnectFolderWindow", ViewType = typeof(ConnectFolderWindow), Documentation = "The window for select a folder from connect")]
		public ViewModel ConnectFolderWindow(object parameter) => Container.Resolve<ConnectFolderWindowViewModel>();

		/// <summary>
		/// Requires a Manifest parameter.
		/// </summary>
		[PublishedView("ProjectSetup.AddFilesToProjectView", ViewType = typeof(AddFilesToProjectView), Documentation = "The window for select a project to add TBC files")]
		public ViewModel AddFilesToProjectViewDialogue(object parameter)
		{
			var vm = Container.Resolve<AddFilesToProjectViewModel>();
			vm.Manifest = parameter != null ? parameter as Manifest : null;
			// CanFlowToCreateJob is set only when there is embedded data and is never reset here.
			// The "no file" text shows only when there is neither linked data nor a feature code
			// library; for example, a manifest with only embedded data shows it.
			if (vm.Manifest.EmbeddedData.Any()) { vm.CanFlowToCreateJob = true; }
			if (vm.Manifest.LinkedData.Any() || !string.IsNullOrEmpty(vm.Manifest.FeatureCodeLibrary))
			{
				vm.ShowNoFileText = false;
			}
			else
			{
				vm.ShowNoFileText = true;
			}
			vm.locdesc = Host.UI.GetLocalizedText("TBC.FileInclude.Locationdisplay");

			return vm;
		}

		/// <summary>
		/// An IEnumerable&lt;FileAttachment&gt; parameter is copied into a list. Anything else
		/// leaves projectFiles untouched.
		/// </summary>
		[PublishedView("ProjectSetup.AddConnectFilesToProject", ViewType = typeof(AddConnectFilesToProject), Documentation = "The window used to add the files from brimeto connect to the project")]
		public ViewModel AddConnectFilesToProjectDialogue(object parameter)
		{
			var vm = Container.Resolve<AddConnectFilesToProjectViewModel>();
			if (parameter != null && parameter is IEnumerable<FileAttachment>)
			{
				vm.projectFiles = (parameter as IEnumerable<FileAttachment>).ToList();
			}
			return vm;
		}

		public static string ApplicationTitle => "ElsaTia";

		/// <summary>
		/// A client reconnecting with the same ClientId replaces its old entry. The old channel's
		/// handlers are detached first so events from the stale channel are not acted on.
		/// </summary>
		private void IPCService_OnClientConnect(IPCService.SeltevelClientConnectionArgs e)
		{
			var client = IPCClients.SingleOrDefault(cc => cc.ClientId == e.ClientInfo.ClientId);
			if (client != null)
			{
				client.ClientContext.Channel.Faulted -= Channel_Faulted;
				client.ClientContext.Channel.Closed -= Channel_Faulted;
				IPCClients.Remove(client);
			}

			IPCClients.Add(e.ClientInfo);
			// Both Faulted and Closed go to one handler, which removes the client and restarts the
			// host.
			e.ClientInfo.ClientContext.Channel.Faulted += Channel_Faulted;
			e.ClientInfo.ClientContext.Channel.Closed += Channel_Faulted;

			log.Info($"Connection received from '{e.ClientInfo?.ClientName}'");
			// Assumes the main window already exists.
			mainWindow.RunningWithTBC = true;
		}

		private void Channel_Faulted(object sender, EventArgs e)
		{
			// The client is found by the channel's session ID, not by ClientId.
			var faultedSessionId = (sender as IContextChannel).SessionId;
			var faultedClient = IPCClients.SingleOrDefault(cc => cc.ClientContext.SessionId == faultedSessionId);
			if (faultedClient != null)
			{
				log.Info($"Removing disconnected client, '{faultedClient.ClientName}'.");
				IPCClients.Remove(faultedClient);
				IPCService.DisconnectClient(faultedClient.ClientId);
			}

			log.Info("Attempting to re-establish communication channel...");

			// The host is stopped and restarted even when no client matched, so any channel
			// failure rebuilds the service endpoint.
			serviceHost.StopService();
			serviceHost.StartService(IPCService, SeltevelConstants.ServiceEndpointUri);
			serviceHost.Announce(true);
		}

		/// <summary>
		/// Copies the TBC metadata into a Manifest. The Select projections are deferred LINQ
		/// queries that run when the manifest's data is enumerated.
		/// </summary>
		private void IPCService_OnMetadataReceived(Guid? clientId, SelteVelMetaData metadataFromTBC)
		{
			lastTbcManifest = new Manifest
			{
				FeatureCodeLibrary = metadataFromTBC?.FeatureCodeLibrary,
				CoordinateSystemAndUnits = metadataFromTBC?.CoordinateSystemAndUnits,
				TBCProjectId = metadataFromTBC?.ProjectDetails?.ProjectId,
				EmbeddedData = metadataFromTBC?.EmbeddedData?.Select(ff => new Selection { DataPath = ff.DataPath, CanDelete = ff.CanDelete, SelectionName = ff.SelectionName }),
				LinkedData = metadataFromTBC?.LinkedData?.Select(ff => new Selection { DataPath = ff.DataPath, CanDelete = ff.CanDelete, SelectionName = ff.SelectionName })
			};
			tbcClientId = clientId;
			ShowTbcMetaDataDialogue();
		}

		/// <summary>
		/// Uses Task.Run and then Dispatcher.Invoke, so the dialog always runs on the UI thread
		/// whichever thread raised the metadata event.
		/// </summary>
		private void ShowTbcMetaDataDialogue()
		{
			if (lastTbcManifest is null)
				return;

			Task.Run(() =>
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					try
					{
						BringAppToFront();

						var Option = string.Empty;
						// Without a current view the manifest is kept for a later ShowTbcMetaData
						// call. Otherwise it is cleared after the dialog, whichever option was
						// chosen, Discard included.
						if (!string.IsNullOrEmpty(mainWindow?.ViewName))
						{
							Option = ShowTbcMetaDataWindow(tbcClientId, lastTbcManifest);

							Common.Analytics.AnalyticsFacade.SendSentFromTBCEvent();

							switch (Option)
							{
								case "TC.Common.AddToProject":
									AddTbcFilesToProject(lastTbcManifest);
									break;
								case "TC.Common.AddToJob":
									AddtbcFilesToJob(lastTbcManifest);
									break;
							}
							lastTbcManifest = null;
						}
					}
					catch (Exception ex)
					{
						log.Error("Application of TBC manifest failed", ex);
					}
				});
			});
		}

		/// <summary>
		/// Replays a pending TBC manifest, and does nothing if there is none.
		/// </summary>
		[PublishedMethod(InvokeIn.BackgroundThread)]
		public Task ShowTbcMetaData()
		{
			ShowTbcMetaDataDialogue();
			return Task.FromResult(0);
		}

		/// <summary>
		/// The client's name falls back to "TBC" when the ID is missing or no longer connected.
		/// </summary>
		private string ShowTbcMetaDataWindow(Guid? clientId, Manifest manifest)
		{
			var tbcClient = IPCClients.SingleOrDefault(cc => clientId.HasValue && cc.ClientId.Equals(clientId));
			var clientName = tbcClient == null ? "TBC" : tbcClient.ClientName;

			var msg = new StringBuilder();
			msg.AppendLine($"New data selection received from {clientName}.");
			msg.Append(manifest.Description);

			// The job option appears only when there is embedded data, no feature code library and
			// no linked data. Embedded data plus one linked file therefore offers "Add to
			// project". Discard is always the second choice, and the method returns the chosen
			// option's key.
			string[] okCancelOptions = (manifest.EmbeddedData?.Any() == true && string.IsNullOrEmpty(manifest.FeatureCodeLibrary) && !manifest.LinkedData.Any())
				? new string[] { "TC.Common.AddToJob", "TC.Common.Discard" }
				: new string[] { "TC.Common.AddToProject", "TC.Common.Discard" };

			// "Discard" is passed as the dialog's default option.
			return Host.UI.ShowMessageDialog(msg.ToString(), $"Apply {clientName} data", null, okCancelOptions,
				null, "Discard");
		}

		/// <summary>
		/// The dialog returns the IDs of the project files that were added, or null on cancel. Both
		/// paths clear the interim project path.
		/// </summary>
		private void AddTbcFilesToProject(Manifest manifest)
		{
			try
			{
				// if cancel is selected, a null will be returned
				var dialogResult = Host.UI.ShowDialog("ProjectSetup.AddFilesToProjectView", manifest);
				if (dialogResult == null)
				{
					applicationState.IntermCurrentProjectPath = null;
					return;
				}
				var response = dialogResult as List<long>;

				// reset packget if already exists
				applicationState.IntermCurrentProjectPath = null;

				// myJobManifest is the same object as manifest, so clearing the feature code
				// library and linked data changes the caller's manifest too. The coordinate
				// systems are kept, and SetCoordinateSystems uses them later.
				if (manifest.EmbeddedData.Any() || Seltevel.Properties.Settings.Default.MoveToCreateJob)
				{
					//no project, only job
					var myJobManifest = manifest;
					myJobManifest.FeatureCodeLibrary = string.Empty;
					myJobManifest.LinkedData = new List<Selection>();
					AddtbcFilesToJob(myJobManifest);
				}

				// Update Create Job window with new selections, if it's open
				if (createJobVm != null && response.Any())
				{
					// filter new files that do not already exist in the job files selector
					var newFiles = new List<long>();
					// Only IDs not already in the create-job file selector are published. For
					// example, a response of 10 and 11 with 10 already present publishes just 11,
					// with an empty deletion list and null updates.
					response.ForEach(pushedID =>
					{
						if (!createJobVm.JobFilesViewParameter.ProjectFilesSelector.Files.Any(file => file.Id == pushedID))
						{
							newFiles.Add(pushedID);
						}
					});

					Host.Invoke<ProjectSetup_ProjectReferenceFilesChanged>(m => m(newFiles, new List<long>(), null));

					// Coordinate systems are pushed only when the create-job view is showing.
					if (createJobVm.IsVisible)
					{
						createJobVm.SetCoordinateSystems(manifest.CoordinateSystemAndUnits);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("Failed to show window for add files to project view", ex);
			}
		}

		/// <summary>
		/// A visible create-job view gets the manifest directly. In every case the main window then
		/// switches to CreateJob with the manifest as its view parameter, which the CreateJob
		/// factory reads.
		/// </summary>
		private void AddtbcFilesToJob(Manifest manifest)
		{
			if (createJobVm != null && createJobVm.IsVisible)
			{
				createJobVm.SetManifest(manifest);
			}
			Host.Invoke<SeltevelDesktop_ChangeView>(vm => vm(MainWindowViewModel.CreateJob, manifest));
		}

		/// <summary>
		/// Appends one entry per path, tagged with the TBC project ID. A null path list adds
		/// nothing.
		/// </summary>
		[PublishedMethod(InvokeIn.BackgroundThread)]
		public void TBCIPC_AddImport(Guid TBCProjectId, List<string> importPath)
		{
			try
			{
				lock (importFilesLock)
				{
					importPath?.ForEach(file =>
					{
						importFiles.Add(new SelteVelFile(file, null, TBCProjectId, false));
					});
				}
			}
			catch (Exception ex)
			{
				log.Error("Problem appending to importedFiles", ex);
			}
		}

		/// <summary>
		/// Only tells the client that data is waiting. The client then fetches the files, which
		/// reaches IPCService_OnRequestIncomingData. It returns false when the client or its
		/// callback is missing or the notification throws.
		/// </summary>
		[PublishedMethod(InvokeIn.BackgroundThread)]
		public bool TBCIPC_SendImports(Guid clientId)
		{
			bool sendSucceeded = false;

			var client = IPCClients.SingleOrDefault(cc => cc.ClientId == clientId);
			if (client == null)
			{
				log.Warn("IPC client not found using clientId=" + clientId);
				return sendSucceeded;
			}

			try
			{
				var callback = IPCService.GetCallback(client.ClientId);
				if (callback == null)
				{
					log.Warn($"Client callback not found for client {client.ClientName}");
					return sendSucceeded;
				}

				log.Info($"Notifying {client.ClientName} of data availability");
				callback.NewDataAvailable();
				sendSucceeded = true;
			}
			catch (Exception ex)
			{
				log.Error("Problem in send importFiles", ex);
			}

			return sendSucceeded;
		}

		/// <summary>
		/// Clears the pending imports under the shared lock.
		/// </summary>
		[PublishedMethod(InvokeIn.BackgroundThread)]
		public void TBCIPC_ClearImports()
		{
			try
			{
				lock (importFilesLock)
				{
					importFiles.Clear();
				}
			}
			catch (Exception ex)
			{
				log.Error("Problem clearing importFiles", ex);
			}
		}

		/// <summary>
		/// Dropping the reference keeps later TBC flows from feeding a view model left over from
		/// the signed-out session.
		/// </summary>
		[PublishedMethod(InvokeIn.BackgroundThread)]
		public void Seltevel_UserSignedOut()
		{
			createJobVm = null;
		}

		/// <summary>
		/// The list is copied to an array under the lock, so the caller gets a snapshot that later
		/// adds or clears don't change. When the list is empty, e.Files is left as it was.
		/// </summary>
		private void IPCService_OnRequestIncomingData(IPCService.IncomingEventArgs e)
		{
			lock (importFilesLock)
			{
				if (importFiles.Count > 0)
				{
					SelteVelFile[] arrFiles = new SelteVelFile[importFiles.Count];
					importFiles.CopyTo(arrFiles, 0);
					e.Files = arrFiles;
				}
			}
		}

		/// <summary>
		/// F1 with no modifier keys opens help and is marked handled only when a main window
		/// exists.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Match(Key.F1, ModifierKeys.None))
			{
				if (!(mainWindow is null))
				{
					mainWindow.ShowHelp(null);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Static, so it reaches the logger and Host through appMain. An error is logged with its
		/// type. An available update opens the upgrade window with the details, and no update is
		/// only logged.
		/// </summary>
		private static void AutoUpdater_CheckForUpdateEvent(UpdateInfoEventArgs args)
		{
			try
			{
				if (args.Error is null)
				{
					if (args.IsUpdateAvailable)
					{
						appMain.log.Info("AutoUpdater : New update is available");
						appMain.Host.UI.ShowDialog("Seltevel.AutoUpgradeWindow", args);
					}
					else
					{
						appMain.log.Info("AutoUpdater : No update available");
					}
				}
				else
				{
					appMain.log.Error($"AutoUpdater : {args.Error.Message} , Exception type : {args.Error.GetType()}");
				}
			}
			catch (Exception ex)
			{
				appMain.log.Error("AutoUpdater exception : " + ex);
			}
		}

		/// <summary>
		/// Registers, once, a scheduled task under a fixed name that starts the executable. Its
		/// Registration trigger fires when the task is registered or updated. Any failure is only
		/// traced.
		/// </summary>
		private void PrepareRestartTask()
		{
			try
			{
				using (TaskService ts = new TaskService())
				{
					// An existing task with this name is left untouched, so its executable path is
					// fixed at first creation.
					var task = ts.GetTask("AutoRestartOfElsaTia");
					// create this task only if it's never created previously.
					if (task is null)
					{
						// get application executable name
						var exeName = typeof(AppMain).Assembly.Location;

						// Outside Program Files, the action points at a fixed install folder plus
						// the current domain's friendly name, not at the running assembly.
						if (!exeName.Contains("Program Files"))
						{
							exeName = Path.Combine(@"C:\Program Files\Brimeto\ElsaTia", AppDomain.CurrentDomain.FriendlyName);
						}

						// Create a new task definition and assign properties
						var td = ts.NewTask();
						td.RegistrationInfo.Description = "Launches ElsaTia after installation completes.";

						// The task fires when it is registered or updated
						var trigger = td.Triggers.AddNew(TaskTriggerType.Registration);

						// Create an action that launches the application whenever the trigger fires
						td.Actions.Add(new ExecAction(exeName, null, null));

						// Register the task in the root folder
						ts.RootFolder.RegisterTaskDefinition("AutoRestartOfElsaTia", td);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("Problem in Restart Task ", ex);
			}
		}

		/// <summary>
		/// The tile layer is registered without SingleInstance, so each read of this property
		/// resolves a new layer.
		/// </summary>
		public static MapTileLayer BrimetoMapTileLayer => AppMain.Container.Resolve<BrimetoMapsTileLayer>();

		/// <summary>
		/// Set by the CreateJob factory and cleared on sign-out. It is null until the create-job
		/// view is first requested.
		/// </summary>
		private CreateJobViewModel createJobVm;

		/// <summary>
		/// Changes the tray icon image and tooltip text, then shows the message as a balloon for
		/// 4000 ms.
		/// </summary>
		private void Notify(Icon icon, string message, ToolTipIcon toolTipIcon)
		{
			notifyIcon.Icon = icon;
			notifyIcon.Text = message;
			notifyIcon.BalloonTipText = message;
			notifyIcon.BalloonTipIcon = toolTipIcon;
			notifyIcon.ShowBalloonTip(4000);
		}

		/// <summary>
		/// Notifies only when the executing assembly's location yields a directory.
		/// </summary>
		[PublishedMethod(InvokeIn.WPFThread)]
		public void App_SafeNotify(Icon icon, string message, ToolTipIcon toolTipIcon)
		{
			if (System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) != null)
			{
				Notify(icon, message, toolTipIcon);
			}
		}

		/// <summary>
		/// Runs on a background thread. Any failure while setting up auto-download is logged and
		/// not rethrown.
		/// </summary>
		[PublishedMethod(InvokeIn.BackgroundThread)]
		public void ProjectAutoDownloadTrigger()
		{
			try
			{
				ConfigureAutoDownload();
			}
			catch (Exception ex)
			{
				log.Error("Project AutoDownload Trigger ", ex);
			}
		}

		/// <summary>
		/// Only the managed tray icon is released, and only when called through Dispose. The
		/// finalizer path releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				notifyIcon?.Dispose();
			}
		}

		void IDisposable.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs only if Dispose was never called, since Dispose suppresses finalisation.
		/// </summary>
		~AppMain()
		{
			Dispose(false);
		}
	}
}
