/*
 * Backs the project-library sync button. Its command asks the synchronizer to sync all projects
 * and logs any failure. It also exposes a connection flag, localized tooltips and button
 * visibility. Visibility combines the showSyncButton field with IsSynchronizing, so the button
 * hides whenever a sync is in progress.
 */
using Seltevel.Common;
using Seltevel.ProjectsFeature.ConnectAPI;
using Fusion;
using System;
using System.Threading.Tasks;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectsFeature
{
	public class SynchronizerProgressViewModel : ViewModel
	{
		private bool connectionAvailable;
		private bool isSynchronizing;
		private string syncTooltip;
		private bool showSyncButton;
		private string buttonTooltip;
		private readonly IApplicationState applicationState;
		private readonly IProjectSynchronizer projectSynchronizer;
		private readonly ILogger log;

		public SynchronizerProgressViewModel(ILogger logger, IApplicationState applicationState, IProjectSynchronizer projectSynchronizer)
		{
			log = logger;
			this.applicationState = applicationState;
			this.projectSynchronizer = projectSynchronizer;

			// The button starts visible. While IsSynchronizing is true, it is still reported as
			// hidden.
			ShowSyncButton = true;
		}

		public bool ConnectionAvailable
		{
			get { return connectionAvailable; }
			set
			{
				if (SetValue(ref connectionAvailable, value, nameof(ConnectionAvailable)))
				{
					RaisePropertyChanged(nameof(ConnectionAvailable));
				}
			}
		}

		public bool IsSynchronizing
		{
			get { return isSynchronizing; }
			set
			{
				if (SetValue(ref isSynchronizing, value, nameof(IsSynchronizing)))
				{
					// ShowSyncButton is computed from IsSynchronizing, so its change notice is
					// raised here as well. Without it, bindings would keep showing the old
					// visibility.
					RaisePropertyChanged(nameof(ShowSyncButton));
				}
			}
		}

		public string SyncTooltip
		{
			get { return syncTooltip; }
			set
			{
				SetValue(ref syncTooltip, value, nameof(SyncTooltip));
			}
		}

		public string ButtonTooltip
		{
			get { return buttonTooltip; }
			set
			{
				SetValue(ref buttonTooltip, value, nameof(ButtonTooltip));
			}
		}

		public bool ShowSyncButton
		{
			// Example: showSyncButton true with IsSynchronizing true gives false; once
			// IsSynchronizing turns false, this gives true again.
			get { return IsSynchronizing == false && showSyncButton; }
			set
			{
				SetValue(ref showSyncButton, value, nameof(ShowSyncButton));
			}
		}

		[CommandHandler]
		public async Task SynchronizeProjectLibrary()
		{
			try
			{
				// Exceptions are logged rather than rethrown, so a failed user sync does not
				// escape the command handler.
				await projectSynchronizer.SyncProjectsAsync(Host, false, System.Threading.CancellationToken.None);
			}
			catch (Exception ex)
			{
				log.Error("Problem completing user-sync of projects", ex);

			}
		}

		protected override void Initialize()
		{
			// Both tooltips are looked up in the localized resources under these keys when the
			// view model initializes.
			SyncTooltip = Host.UI.GetLocalizedText("Synchronizer.Projects.Synchronizing.Tooltip");
			ButtonTooltip = Host.UI.GetLocalizedText("Synchronizer.Projects.Synchronize.Tooltip");
		}
	}
}
