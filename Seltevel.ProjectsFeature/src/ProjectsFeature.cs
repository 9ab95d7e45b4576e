/*
 * Exposes the projects feature to the host application. Published views resolve their view models
 * from the Autofac LifetimeScope. Host-invoked methods delegate to IProjectSynchronizer and
 * forward project events back to the host through the private delegate types. UI-invoked sync
 * callbacks are passed to the library view model that CreateProjectLibrary stores. LifetimeScope
 * must be assigned before any view or method is used. Most methods catch and log exceptions and
 * then return a fallback: null, false or ProjectState.Uninitialized.
 */
using Autofac;
using Seltevel.Common;
using Seltevel.ProjectsFeature.ConnectAPI;
using Fusion;
using static Fusion.App;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Client.Models;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using Project = Brimeto.Connect.Data.Models.Project;

namespace Seltevel.ProjectsFeature
{
	[LocalizedResources("Locales/en-US.xaml")]
	[LocalizedResources("Locales/ConnectDesktop/en-US.xaml")]
	[LocalizedResources("Locales/ConnectDesktop/da-DK.xaml", Culture = "da-DK")]
	[LocalizedResources("Locales/ConnectDesktop/de-DE.xaml", Culture = "de-DE")]
	[LocalizedResources("Locales/ConnectDesktop/es-ES.xaml", Culture = "es-ES")]
	[LocalizedResources("Locales/ConnectDesktop/fr-FR.xaml", Culture = "fr-FR")]
	[LocalizedResources("Locales/ConnectDesktop/it-IT.xaml", Culture = "it-IT")]
	[LocalizedResources("Locales/ConnectDesktop/nl-NL.xaml", Culture = "nl-NL")]
	[LocalizedResources("Locales/ConnectDesktop/nb-NO.xaml", Culture = "nb-NO")]
	[LocalizedResources("Locales/ConnectDesktop/pt-BR.xaml", Culture = "pt-BR")]
	[LocalizedResources("Locales/ConnectDesktop/ru-RU.xaml", Culture = "ru-RU")]
	[LocalizedResources("Locales/ConnectDesktop/fi-FI.xaml", Culture = "fi-FI")]
	[LocalizedResources("Locales/ConnectDesktop/sv-SE.xaml", Culture = "sv-SE")]
	[LocalizedResources("Locales/ConnectDesktop/ja-JP.xaml", Culture = "ja-JP")]
	[LocalizedResources("Locales/ConnectDesktop/ko-KR.xaml", Culture = "ko-KR")]
	[LocalizedResources("Locales/ConnectDesktop/zh-Hans.xaml", Culture = "zh-Hans")]
	[LocalizedResources("Locales/ConnectDesktop/zh-Hant.xaml", Culture = "zh-Hant")]
	[ThemeResources("Themes/ProjectsFeature.xaml")]

	public class ProjectsFeature : Feature, ISeltevelFeature
	{
		/// <summary>
		/// Must be assigned by the hosting app before any published view or method runs. Dispose
		/// also disposes it.
		/// </summary>
		public ILifetimeScope LifetimeScope { get; set; }
		private readonly ILogger log;
		/// <summary>
		/// Holds the library view model created last. The ProjectSync_ callbacks forward to it and
		/// do nothing while it is null.
		/// </summary>
		private ProjectLibraryViewModel projectLibraryViewModel;

		public ProjectsFeature(ILogger logger) : base()
		{
			log = logger;
		}

		[PublishedView("Projects.ProjectLibrary", ViewType = typeof(ProjectLibraryView))]
		public ViewModel CreateProjectLibrary(object parameter)
		{
			if (LifetimeScope == null)
			{
				throw new Exception(
					"Developer needs to set the (autofac DI) LifetimeScope property from the app's LoadFeatures() override");
			}

			// The reference is stored so that the sync callbacks can reach the library view and so
			// that Dispose can release it.
			projectLibraryViewModel = LifetimeScope.Resolve<ProjectLibraryViewModel>();
			return projectLibraryViewModel;
		}

		[PublishedView("Projects.CreateProject", Documentation = "Expects the region list as the parameter.")]
		public ViewModel CreateProject(object parameter)
		{
			var createProjectViewModel = LifetimeScope.Resolve<CreateProjectViewModel>();

			// Regions are applied only when the parameter is a string sequence. Any other
			// parameter, including null, leaves the view model's own defaults.
			if (parameter is IEnumerable<string>)
			{
				createProjectViewModel.SetConfigurationRegions(parameter as IEnumerable<string>);
			}

			return createProjectViewModel;
		}

		[PublishedView("Synchronizer.ProjectLibrarySyncButton")]
		public ViewModel ProjectLibrarySyncProgress(object parameter)
		{
			return LifetimeScope.Resolve<SynchronizerProgressViewModel>();
		}


		[PublishedView("Projects.DeleteProject")]
		public ViewModel DeleteProject(object parameter)
		{
			var vm = LifetimeScope.Resolve<DeleteProjectViewModel>();
			// The as-cast gives a null Project when the parameter is not a ProjectItem.
			vm.Project = parameter as ProjectItem;
			return vm;
		}

		[PublishedView("Projects.LicenseSelection")]
		public ViewModel LicenseSelection(object parameter)
		{
			// The parameter is bound at runtime, so it must expose members named Project and
			// Licenses. A missing member fails at runtime rather than at compile time.
			dynamic dynParams = parameter;
			var vm = LifetimeScope.Resolve<LicenseSelectionViewModel>();
			vm.Project = dynParams.Project;
			vm.Licenses = dynParams.Licenses;
			return vm;
		}

		public override void Dispose()
		{
			((IDisposable)LifetimeScope)?.Dispose();
			projectLibraryViewModel?.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Reports whether the project should be treated as deleted. It does so when the pulled
		/// state is RemovedRemotely or LocalOnly, and in that case it first tells the host, with
		/// onException set to true. Because a failed pull returns Uninitialized, a failure counts
		/// as not removed.
		/// </summary>
		private async Task<bool> IsRemovedRemotely(string projectPath)
		{
			var projectState = await ProjectsFeature_GetProjectState(projectPath);
			if (projectState == ProjectState.RemovedRemotely || projectState == ProjectState.LocalOnly)
			{
				//notify project api that project is removed
				await Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(projectPath, true));
				return true;
			}

			return false;
		}

		[PublishedMethod(InvokeIn.Host)]
		public Task ProjectsFeature_ProjectSelected(Project project, string projectPath)
		{

			// The host's task is returned so that callers can await the host's handling of the
			// selection.
			return Host.Invoke<SeltevelDesktop_ProjectSelected>(m => m.Invoke(project, projectPath));
		}

		[PublishedMethod(InvokeIn.Host)]
		public void ProjectsFeature_ProjectUpdated(Project project, string projectPath)
		{
			// The delegate returns void, so there is nothing to await here.
			Host.Invoke<SeltevelDesktop_ProjectUpdated>(m => m.Invoke(project, projectPath));
		}

		[PublishedMethod(InvokeIn.Host)]
		public async Task ProjectsFeature_ProjectDeleting(string projectIdentifier)
		{
			await Host.Invoke<SeltevelDesktop_ProjectDeleting>(m => m.Invoke(projectIdentifier));
		}

		[PublishedMethod(InvokeIn.Host)]
		public void ProjectsFeature_ProjectDeleted(string projectPath)
		{
			Host.Invoke<SeltevelDesktop_ProjectDeleted>(m => m.Invoke(projectPath));
		}

		[PublishedMethod(InvokeIn.Host)]
		public async Task<ProjectState> ProjectsFeature_GetProjectState(string projectPath)
		{
			try
			{
				return await LifetimeScope.Resolve<IProjectSynchronizer>()
					.PullProjectAsync(Host, projectPath, System.Threading.CancellationToken.None)
					.ConfigureAwait(false);

			}
			catch (Exception ex)
			{
				log.Error("ProjectsFeature_OpenProject failed", ex);
			}

			return ProjectState.Uninitialized;
		}


		[PublishedMethod(InvokeIn.Host)]
		public async Task ProjectsFeature_OpenProject(string projectPath)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps == null) return;


				// The check runs before the content pull, so a project deleted remotely is not
				// downloaded. The host has already been told inside IsRemovedRemotely.
				if (await IsRemovedRemotely(projectPath))
				{
					log.Error("Failed to open project content, Project has been already deleted");
					return;
				}

				await ps.PullProjectContentAsync(Host, projectPath, CancellationToken.None).ConfigureAwait(false);

				// The visit time, in UTC, is recorded only after the content pull has completed
				// without throwing.
				using (var storage = new Storage(projectPath))
				{
					storage.Project.Visit(DateTimeOffset.UtcNow);
				}
			}
			catch (Exception ex)
			{
				log.Error("ProjectsFeature_OpenProject failed", ex);
			}
		}


		[PublishedMethod(InvokeIn.Host)]
		public async Task ProjectsFeature_PushProject(string projectPath)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					var projectInfo = await ps.PushProjectAsync(Host, projectPath, System.Threading.CancellationToken.None);
					// A null result counts as a failed push. The state is then checked only to log
					// whether the cause was a remote deletion. Either way the host gets no update.
					if (projectInfo == null)
					{
						if (await IsRemovedRemotely(projectPath))
						{
							log.Error("Failed to push project content, Project has been already deleted");
						}
						return;
					}

					// On success the host receives the project info returned by the push.
					ProjectsFeature_ProjectUpdated(projectInfo, projectPath);
					return;
				}
			}
			catch (Exception ex)
			{
				log.Error("Push project failed", ex);
			}
		}


		[PublishedMethod(InvokeIn.Host)]
		public async Task<ProjectSettings> ProjectsFeature_GetProjectSettings(string projectPath)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					// Like the settings and address methods below, this resolves the synchronizer,
					// delegates to it, logs any exception and then returns the fallback (null
					// here).
					return await ps.GetProjectSettingsAsync(projectPath);
				}
			}
			catch (Exception ex)
			{
				log.Error("GetProjectSettings failed", ex);
			}

			return null;
		}

		[PublishedMethod(InvokeIn.Host)]
		public async Task<NotificationSettings> ProjectsFeature_GetNotificationSettings(string projectPath, string objectName, string activityName)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					return await ps.GetProjectNotificationSettingsAsync(projectPath, objectName, activityName);
				}

			}
			catch (Exception ex)
			{
				log.Error("GetNotificationSettings failed", ex);
			}

			return null;
		}

		[PublishedMethod(InvokeIn.Host)]
		public async Task ProjectsFeature_SetNotificationSettings(string projectPath, string objectName, NotificationSettings notificationSettings)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					await ps.SetProjectNotificationSettingsAsync(projectPath, objectName, notificationSettings);

				}

			}
			catch (Exception ex)
			{
				log.Error("SetNotificationSettings failed", ex);
			}
		}

		[PublishedMethod(InvokeIn.Host)]
		public async Task ProjectsFeature_PullTeam(string projectPath)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					await ps.PullProjectTeamAsync(Host, projectPath, System.Threading.CancellationToken.None);

				}

			}
			catch (Exception ex)
			{
				log.Error("PullTeam failed", ex);
			}
		}



		[PublishedMethod(InvokeIn.Host)]
		public ProjectAddress ProjectsFeature_GetProjectAddress(string projectPath)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					return ps.GetProjectAddress(projectPath);
				}
			}
			catch (Exception ex)
			{
				log.Error("GetProjectAddress failed", ex);
			}

			return null;
		}



		[PublishedMethod(InvokeIn.Host)]
		public async Task<bool> ProjectsFeature_SetProjectAddress(string projectPath, ProjectAddress address)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				if (ps != null)
				{
					return await ps.UpdateAddressAsync(projectPath, address);
				}
			}
			catch (Exception ex)
			{
				log.Error("SetProjectAddress failed", ex);
			}

			// False covers both a missing synchronizer and a thrown exception.
			return false;
		}


		[PublishedMethod(InvokeIn.Host)]
		public async Task ProjectsFeature_UpdateProjectLicense(string projectPath, string licenseId)
		{
			try
			{
				var ps = LifetimeScope.Resolve<IProjectSynchronizer>();
				// The project is reloaded from local storage and sent to the host as updated only
				// when the synchronizer reports that the license update succeeded.
				if (await ps?.UpdateLicenseAsync(projectPath, licenseId))
				{
					using (var storage = new Storage(projectPath))
					{
						var project = storage.Project.Get();
						Host.Invoke<SeltevelDesktop_ProjectUpdated>(m => m.Invoke(project, projectPath));
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("UpdateProjectLicense failed", ex);
			}
		}

		[PublishedMethod(InvokeIn.UI)]
		public void ProjectSync_ProjectThumbnailsDownloaded(IEnumerable<string> projectFolders)
		{
			try
			{
				projectLibraryViewModel?.ProjectThumbnailsPulled(projectFolders);
			}
			catch (Exception ex)
			{
				log.Error("Problem handling thumbnails downloaded", ex);
			}
		}

		[PublishedMethod(InvokeIn.UI)]
		public void ProjectSync_ProjectSynchronizationStarted(string path)
		{
			try
			{
				projectLibraryViewModel?.ProjectSynchronizationStarted(path);
			}
			catch (Exception ex)
			{
				log.Error("Problem handling sync started", ex);
			}
		}

		[PublishedMethod(InvokeIn.UI)]
		public async Task ProjectSync_ProjectSynchronizationFinished(string path)
		{
			try
			{
				if (projectLibraryViewModel != null)
					await projectLibraryViewModel.ProjectSynchronizationFinished(path);
			}
			catch (Exception ex)
			{
				log.Error("Problem handling sync finished", ex);
			}
		}

		[PublishedMethod(InvokeIn.UI)]
		public void ProjectSync_ProjectRemoved(string removedRemotelyProjectFolder)
		{
			try
			{
				if (projectLibraryViewModel != null)
				{
					projectLibraryViewModel.ProjectRemoved(removedRemotelyProjectFolder);
				}
			}
			catch (Exception ex)
			{
				log.Error("Problem with ProjectSync_ProjectRemoved", ex);
			}
		}

		/// <summary>
		/// These types are passed to Host.Invoke, which hands back a delegate of that type. Calling
		/// it reaches the matching host handler with these arguments. Here onException defaults to
		/// false, while IsRemovedRemotely passes true.
		/// </summary>
		private delegate Task SeltevelDesktop_ProjectDeleted(string projectPath, bool onException = false);
		private delegate Task SeltevelDesktop_ProjectDeleting(string projectIdentifier);
		private delegate Task SeltevelDesktop_ProjectSelected(Project project, string projectPath);
		private delegate void SeltevelDesktop_ProjectUpdated(Project project, string projectPath);

	}






}
