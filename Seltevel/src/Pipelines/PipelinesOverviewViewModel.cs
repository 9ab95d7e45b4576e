/*
 * Shows the open project's pipelines, each with merge items built from tally files in two project
 * folders. A load pulls project files and fetches the pipeline list from the pipelines service.
 * Then, on the UI dispatcher, it groups inbox and processed files by base name and matches each
 * group to a pipeline by a "Name_" prefix. The IDs of those two folders are cached in fields by
 * SetPipelinesFolderIds, and every load reads the cached values. IsLoading stops a refresh from
 * overlapping a load and also blocks going back. Published handlers react to pipeline creation,
 * deletion and master-file updates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.ProjectsFeature;
using CsvHelper;
using Fusion;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;
using SeltevelInterfaces;
using FenraLor.Pipelines.API;

namespace Seltevel.Pipelines
{
	public class PipelinesOverviewViewModel : ProjectBaseViewModel
	{
		private readonly IPipelinesServiceClient pipelinesServiceClient;
		private readonly IDriveViewerClient driveViewerClient;

		/// <summary>
		/// Design-time constructor: fills sample items and leaves both service clients and all base
		/// dependencies unset.
		/// </summary>
		[Obsolete("For UI design tools only.")]
		public PipelinesOverviewViewModel()
		{
			OverviewItems = new ItemsSource<PipelineOverview>(new List<PipelineOverview>
			{
				new PipelineOverview(new Pipeline { Name = "Pipelines One " }),
				new PipelineOverview(new Pipeline { Name = "Pipelines Two " }),
				new PipelineOverview(new Pipeline { Name = "Third pipeline" })
			});
		}

		public PipelinesOverviewViewModel(IApplicationState applicationState, IAttributesClient attributesClient,
		                     ILocalJobConverterClient jobConverterClient, IRemoteJobConverterClient remoteJobConverterClient,
		                     IFileSynchronizer fileSync, ILogger logger, ITodoSync todoSync, ICoordinatesApiClient coordinatesApiClient, IPipelinesServiceClient pipelinesServiceClient, IDriveViewerClient driveViewerClient)
			: base(applicationState, attributesClient, logger, todoSync, fileSync, jobConverterClient, remoteJobConverterClient, coordinatesApiClient)
		{
			this.pipelinesServiceClient = pipelinesServiceClient;
			this.driveViewerClient = driveViewerClient;
		}

		/// <summary>
		/// Replaced only by the design-time constructor; otherwise LoadOverview swaps its Items
		/// list in place.
		/// </summary>
		public ItemsSource<PipelineOverview> OverviewItems { get; private set; } = new ItemsSource<PipelineOverview>(null);
		/// <summary>
		/// Written by GetPipelineList, which raises the change notification itself because this
		/// setter does not.
		/// </summary>
		public bool HasPipelines { get; set; }
		/// <summary>
		/// Starts true, so RefreshPipelineItems does nothing until a first LoadOverview reaches its
		/// finally block and clears it.
		/// </summary>
		private bool isLoading = true;
		public bool IsLoading { get { return isLoading; } private set { SetValue(ref isLoading, value); } }

		[CommandHandler]
		public async Task RefreshPipelineItems()
		{
			// Drops a refresh while any load or refresh is running, so two loads never rebuild the
			// list at once.
			if (IsLoading)
				return;

			IsLoading = true;

			try
			{
				// The legacy folder is renamed before loading, so the overview reflects the new
				// folder name.
				await RenameToPrimaryTallyFolder();

				await LoadOverview();
			}
			finally
			{
				// Clears the flag even if the rename throws; LoadOverview handles its own
				// exceptions.
				IsLoading = false;
			}
		}

		[CommandHandler]
		public void OnPipelineDashboard(object parameter)
		{
			var item = parameter as PipelineOverview;

			// Switches the main window to the dashboard view, passing only the Pipeline rather
			// than the overview.
			Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.PipelineDashboard, item.Pipeline));
		}

		[CommandHandler]
		public async void OnAddNewTally(object parameter)
		{
			try
			{
				// A non-null result is used as a PipelineOverview whose pipeline ID finds the
				// matching refreshed item; null means the dialog produced nothing.
				var mergeTally = Host.UI.ShowDialog("Pipelines.AddNewTally", parameter as PipelineOverview);
				if (mergeTally != null)
				{
					// If a load is already running, this returns at once and the lookup below
					// searches the current items.
					await RefreshPipelineItems();
					OpenPipelineItem(OverviewItems.Items.ToList()
					                              .FirstOrDefault(x => x.Pipeline.ID == (mergeTally as PipelineOverview).Pipeline.ID));
				}
			}
			catch (Exception ex)
			{
				// The method is async void, so this catch is the only place its exceptions
				// surface.
				aot.Error("Problem to show add new tally window", ex);
			}
		}

		[CommandHandler]
		public void OpenPipelineItem(object parameter)
		{
			var item = parameter as PipelineOverview;

			// A pipeline with inbox items opens the merge view with the whole overview; any other
			// pipeline opens its dashboard.
			if (item.HasInboxItems)
			{
				Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.MergeTally, item));
			}
			else
			{
				Host.Invoke<SeltevelDesktop_ChangeView>(m => m.Invoke(MainWindowViewModel.PipelineDashboard, item.Pipeline));
			}
		}

		[PublishedMethod(InvokeIn.TheadPool)]
		public Task Pipelines_PipelineCreated(long pipelineID)
		{
			// Folder provisioning may create the inbox and processed folders, so their IDs are
			// read again before loading. The chain is not awaited; the caller gets a completed
			// task at once.
			IsLoading = true;
			ProvisionPipelineMergeFolders().ContinueWith(_ =>
			{
				SetPipelinesFolderIds();
				LoadOverview();
			});
			return Task.CompletedTask;
		}

		[PublishedMethod(InvokeIn.TheadPool)]
		public Task Pipelines_PipelineDeleted(long pipelineID)
		{
			IsLoading = true;
			// Reloads with the cached folder IDs; a deletion needs no folder changes.
			LoadOverview();
			return Task.CompletedTask;
		}

		[PublishedMethod(InvokeIn.TheadPool)]
		public Task<bool> Pipelines_UpdateMaster(Pipeline pipeline)
		{
			// The returned flag is false when any download faulted or publishing threw.
			return PublishMasterTallyFiles(pipeline);
		}

		[PublishedMethod(InvokeIn.Primary)]
		public async Task<bool> GoBackBlocked()
		{
			// Both checks run in turn; leaving is also blocked while a load is in progress.
			var blockedAtMerge = await Host.Invoke<ExitMergeBlocked, bool>(m => m.Invoke());
			var blockedAtDashboard = await Host.Invoke<ExitDashboardBlocked, bool>(m => m.Invoke());
			return blockedAtMerge || blockedAtDashboard || IsLoading;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Runs the first load on the thread pool; a fault is only logged by the continuation.
			Task.Run(async () => { await DoInit().ContinueWith(t => t.LogErrors(aot, "PipelinesOverviewViewModel.Initialize fault")); });
		}

		protected override async Task DoProjectSelected()
		{
			await base.DoProjectSelected();

			// Folder IDs are read again for the newly selected project before its overview is
			// built.
			if (ProjectIsOpen)
			{
				SetPipelinesFolderIds();
				await LoadOverview();
			}
		}

		private async Task DoInit()
		{
			IsLoading = true;

			// Folder IDs must be set before LoadOverview, which filters files by them.
			SetPipelinesFolderIds();

			await LoadOverview();
		}

		private async Task RenameToPrimaryTallyFolder()
		{
			using (Storage store = new Storage(aos.CurrentProjectPath))
			{
				// Only the last segment is used, as the new name for the legacy folder.
				var folders = "Pipelines/Primary Tally Files".Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				LocalFile legacyMasterFolder = store.CreateOrFindFolder("Pipelines/Master Tally Files", false, out bool _);

				// Only a non-null result triggers the rename and a folder sync.
				if (legacyMasterFolder != null)
				{
					legacyMasterFolder.Rename(folders.Last());

					// refresh the UI for required project
					using (var p = new Progress()) { await fileSync.SyncFolders(Host, p); }
				}
			}
		}
		
		/// <summary>
		/// Walks each path segment from the root, using the previous segment's ID as the parent.
		/// For example, "Pipelines" with ID 10 and then "Tally File Inbox" under 10 with ID 42
		/// gives inboxFolderId 42. A missing segment leaves the parent null, so the next lookup
		/// searches the root. A missing last segment stores -1.
		/// </summary>
		private void SetPipelinesFolderIds()
		{
			long? parentFolderId = null;
			"Pipelines/Tally File Inbox".Split(new char[] { '/' }).ToList().ForEach(ff =>
			{
				inboxFolderId = (parentFolderId = GetFolderId(ff, parentFolderId)) ?? -1;
			});

			parentFolderId = null;
			"Pipelines/Processed Tally Files".Split(new char[] { '/' }).ToList().ForEach(ff =>
			{
				processedFolderId = (parentFolderId = GetFolderId(ff, parentFolderId)) ?? -1;
			});
		}

		private long? GetFolderId(string folderName, long? parentFolderId = null)
		{
			using (Storage storage = new Storage(aos.CurrentProjectPath))
			{
				// Null parent means the project root. SingleOrDefault throws if two folders of
				// that name share a parent; deleted folders are not excluded.
				var inboxFolder = storage.Files.SingleOrDefault(ff => ff.IsFolder && ff.Name == folderName && ff.ParentFolder.Id == (parentFolderId ?? storage.Files.RootFolder.Id));
				return inboxFolder?.Id;
			}
		}

		/// <summary>
		/// Zero until SetPipelinesFolderIds runs; -1 when the folder was not found.
		/// </summary>
		private long inboxFolderId;
		private long processedFolderId;

		private async Task LoadOverview()
		{
			if (ProjectIsOpen)
			{
				// Only the Open and ProjectDrive states load; in any other state IsLoading is left
				// unchanged.
				ProjectState projectState = await Host.Invoke<ProjectsFeature_GetProjectState, ProjectState>(m => m.Invoke(aos.CurrentProjectPath));
				if (projectState == ProjectState.Open || projectState == ProjectState.ProjectDrive)
				{
					try
					{
						// Pulls remote changes first so the local storage queries below see
						// current files.
						await fileSync.PullAsync(Host, CancellationToken.None);
						// The async lambda's task is awaited, so the list is rebuilt on the UI
						// thread and the finally block runs only after it ends.
						await App.Current.Dispatcher.Invoke(async () =>
						{
							// The view is first bound to an empty list. The same list is filled
							// below, so the second Refresh shows the full content.
							List<PipelineOverview> content = new List<PipelineOverview>();
							OverviewItems.Items = content;
							OverviewItems.Refresh();

							IEnumerable<Pipeline> pipelines = await GetPipelineList();
							// Set by GetPipelineList just above; with no pipelines the view stays
							// empty.
							if (HasPipelines)
							{
								using (Storage storage = new Storage(aos.CurrentProjectPath))
								{
									// Inbox sets keep only non-deleted, non-empty files with a
									// merge extension. Files sharing a base name, such as
									// North_Batch1 with two different extensions, form one set.
									Dictionary<string, List<LocalFile>> inboxTallyFiles =
										storage.Files
											.Where(p => p.Type == "File" && !p.IsDeleted && p.ParentFolder.Id == inboxFolderId)
											.Where(p => p.Size > 0)
											.Where(p => Config.MergeFileExtensions.Contains(Path.GetExtension(p.Name).ToLowerInvariant()))
											.GroupBy(p => Path.GetFileNameWithoutExtension(p.Name))
											.ToDictionary(g => g.Key, g => g.ToList());
									// Unlike the inbox query, processed files are not filtered by
									// size.
									Dictionary<string, List<LocalFile>> processedTallyFiles =
										storage.Files
											.Where(p => p.Type == "File" && !p.IsDeleted && p.ParentFolder.Id == processedFolderId)
											.Where(p => Config.MergeFileExtensions.Contains(Path.GetExtension(p.Name).ToLowerInvariant()))
											.GroupBy(p => Path.GetFileNameWithoutExtension(p.Name))
											.ToDictionary(g => g.Key, g => g.ToList());

									if (pipelines != null)
									{
										pipelines.ForEach(pipeline =>
										{
											var overview = new PipelineOverview(pipeline);
											content.Add(overview);

											IEnumerable<KeyValuePair<string, List<LocalFile>>> pipelineProcessedFiles =
												processedTallyFiles.Where(m => m.Key.StartsWith(pipeline.Name + "_", StringComparison.InvariantCultureIgnoreCase));
											// Processed sets are added first so an inbox set with
											// the same title can replace its "Merged" item below.
											LoadProcessedMergesets(pipelineProcessedFiles, overview, pipeline);

											IEnumerable<KeyValuePair<string, List<LocalFile>>> pipelineInboxFiles =
												inboxTallyFiles.Where(m => m.Key.StartsWith(pipeline.Name + "_", StringComparison.InvariantCultureIgnoreCase));
											LoadInboxMergesets(pipelineInboxFiles, overview, pipeline);
										});
									}
								}

								OverviewItems.Refresh();
								IsLoading = false;
							}
						});
					}
					catch (Exception ex)
					{
						// Logs the innermost exception, which is the useful one when the
						// dispatcher call wraps the failure.
						aot.Error("Problem loading pipeline overview", ex.GetBaseException());
					}
					finally
					{
						IsLoading = false;
					}
				}
			}
		}

		/// <summary>
		/// Adds one "New" item for each inbox set and replaces any earlier item with the same
		/// title, ignoring case.
		/// </summary>
		private void LoadInboxMergesets(IEnumerable<KeyValuePair<string, List<LocalFile>>> inboxMergesets, PipelineOverview overview,
		                                Pipeline pipeline)
		{
			foreach (var m in inboxMergesets)
			{
				if (overview.MergeItems == null)
				{
					overview.MergeItems = new List<MergeItem>();
				}

				// Replace removes every occurrence of "Name_" in the key, so "North_Batch1"
				// becomes "Batch1".
				var mergeItemTitle = m.Key.Replace(pipeline.Name + "_", string.Empty);
				// SingleOrDefault throws if two existing items share this title ignoring case.
				MergeItem obsolete = overview.MergeItems.SingleOrDefault(mm => mergeItemTitle.Equals(mm.Title, StringComparison.InvariantCultureIgnoreCase));

				RemoveMergeItems(overview, obsolete);

				// LastModified is the newest file time in the set, in local time, formatted with
				// the short "g" pattern of the current culture.
				overview.MergeItems.Add(new MergeItem
				{
					Title = mergeItemTitle,
					LastModified = m.Value.Max(ff => ff.Modified.LocalDateTime).ToString("g", CultureInfo.CurrentCulture),
					Files = m.Value.ToArray(),
					Status = "New"
				});
			}
		}

		/// <summary>
		/// Does nothing when no item matched.
		/// </summary>
		private void RemoveMergeItems(PipelineOverview overview, MergeItem obsolete)
		{
			if (obsolete != null)
			{
				overview.MergeItems.Remove(obsolete);
			}
		}

		/// <summary>
		/// Adds a "Merged" item for each processed set without checking titles, because these run
		/// before the inbox sets.
		/// </summary>
		private void LoadProcessedMergesets(IEnumerable<KeyValuePair<string, List<LocalFile>>> processedMergesets, PipelineOverview overview,
		                                    Pipeline pipeline)
		{
			foreach (var m in processedMergesets)
			{
				if (overview.MergeItems == null)
				{
					overview.MergeItems = new List<MergeItem>();
				}

				var mergeItemTitle = m.Key.Replace(pipeline.Name + "_", string.Empty);

				overview.MergeItems.Add(new MergeItem
				{
					Title = mergeItemTitle,
					LastModified = m.Value.Max(ff => ff.Modified.LocalDateTime).ToString("g", CultureInfo.CurrentCulture),
					Files = m.Value.ToArray(),
					Status = "Merged"
				});
			}
		}

		/// <summary>
		/// Returns null without touching HasPipelines when no project is open.
		/// </summary>
		private async Task<IEnumerable<Pipeline>> GetPipelineList()
		{
			IEnumerable<Pipeline> pipelines = null;

			if (ProjectIsOpen)
			{
				pipelines = await pipelinesServiceClient.List();
				HasPipelines = pipelines?.Any() ?? false;
				RaisePropertyChanged(nameof(HasPipelines));
			}

			return pipelines;
		}

		/// <summary>
		/// Downloads a pipeline's four master files in parallel into the app data folder, named
		/// after the pipeline. It uploads and tags whichever ones exist, then deletes the local
		/// copies and clears the overview's publish-pending items.
		/// </summary>
		private async Task<bool> PublishMasterTallyFiles(Pipeline pipeline)
		{
			var success = true;

			try
			{
				var files = new List<TaggedFile>();
				var dfnPath = Path.Combine(aos.AppDataFolder, $"{pipeline.Name}.dfn");
				var idxPath = Path.Combine(aos.AppDataFolder, $"{pipeline.Name}.idx");
				var csvPath = Path.Combine(aos.AppDataFolder, $"{pipeline.Name}.csv");
				var mapPath = Path.Combine(aos.AppDataFolder, $"{pipeline.Name}.map");

				var tasks = new List<Task>();

				tasks.Add(Task.Run(async () => { await pipelinesServiceClient.DownloadDfnFile(pipeline.ID, dfnPath); }));
				tasks.Add(Task.Run(async () => { await pipelinesServiceClient.DownloadIdxFile(pipeline.ID, idxPath); }));
				tasks.Add(Task.Run(async () => { await pipelinesServiceClient.DownloadTallyCsvFile(pipeline.ID, csvPath); }));
				tasks.Add(Task.Run(async () => { await pipelinesServiceClient.DownloadMappingCsvFile(pipeline.ID, mapPath); }));

				// The continuation logs the fault and sets the flag to false, but execution goes
				// on so any files that did download are still published.
				await Task.WhenAll(tasks).ContinueWith(t =>
				{
					t.LogErrors(aot, $"Fault storing master tally files, pipeline={pipeline.ID}");
					success = !t.IsFaulted;
				});

				// One empty settings array is shared by every tagged file.
				var settings = new SettingsData[] { };

				if (File.Exists(dfnPath))
				{
					files.Add(new TaggedFile { Name = Path.GetFileName(dfnPath), FilePath = dfnPath, Settings = settings });
				}

				if (File.Exists(idxPath))
				{
					files.Add(new TaggedFile { Name = Path.GetFileName(idxPath), FilePath = idxPath, Settings = settings });
				}

				if (File.Exists(csvPath))
				{
					files.Add(new TaggedFile { Name = Path.GetFileName(csvPath), FilePath = csvPath, Settings = settings });
				}

				if (File.Exists(mapPath))
				{
					files.Add(new TaggedFile { Name = Path.GetFileName(mapPath), FilePath = mapPath, Settings = settings });
				}

				// The local copies are deleted only after the upload call returns; if it throws,
				// they stay on disk.
				if (files.Any())
				{
					// store file attributes
					using (var p = new Progress()) { await AddOrUpdateAndTagFiles(p, files, "Pipelines/Primary Tally Files"); }

					// remove temp files (created on client specifically for this action)
					if (File.Exists(dfnPath)) File.Delete(dfnPath);
					if (File.Exists(idxPath)) File.Delete(idxPath);
					if (File.Exists(csvPath)) File.Delete(csvPath);
					if (File.Exists(mapPath)) File.Delete(mapPath);
				}

				// Matches by pipeline ID among the items of the last load; null when the pipeline
				// is not listed.
				PipelineOverview overview = OverviewItems.SingleOrDefault(oo => oo.Pipeline.ID == pipeline.ID);
				var clearPendingMergeItems = overview?.PublishPendingMergeItems?.Any() ?? false;
				if (clearPendingMergeItems)
				{
					overview.PublishPendingMergeItems.Clear();
				}
			}
			catch (Exception ex)
			{
				aot.Error("Problem updating pipeline master files", ex);
				// Any exception from upload, deletion or clearing makes the result false.
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Syncs folders, then makes sure a "Pipelines" folder exists directly under the project
		/// root, creating or undeleting it. It does the same for each of its five subfolders and
		/// syncs again. Finally it writes the inbox and primary folder identifiers to project
		/// attributes when they differ.
		/// </summary>
		private async Task ProvisionPipelineMergeFolders()
		{
			try
			{
				using (Storage storage = new Storage(aos.CurrentProjectPath))
				{
					// The first sync lets the lookups below see folders that exist remotely, so
					// they are not created twice.
					using (var p = new Progress()) { await fileSync.SyncFolders(Host, p); }

					string[] folders = "Pipelines/Primary Tally Files".Split(new char[] { '/' });
					var pipelineRootFolder = storage.Files.SingleOrDefault(ff => ff.IsFolder && ff.Name == folders.First() && ff.ParentFolder.Identifier == storage.Files.RootFolder.Identifier);
					if (pipelineRootFolder == null)
					{
						pipelineRootFolder = storage.Files.RootFolder.AddFolder(folders.First());
					}
					else if (pipelineRootFolder.IsDeleted)
					{
						pipelineRootFolder.Undelete();
					}

					var masterTallyFolderName = folders.Last();
					var inboxFolderName = "Pipelines/Tally File Inbox".Split(new char[] { '/' }).Last();
					var processedFolderName = "Pipelines/Processed Tally Files".Split(new char[] { '/' }).Last();
					var reportFolderName = "Pipelines/Tally Reports".Split(new char[] { '/' }).Last();
					var reportxslFolderName = "Pipelines/Tally Report Xsl".Split(new char[] { '/' }).Last();
					// Each name is checked only under the Pipelines root folder found or created
					// above.
					var subFolders = new[] { masterTallyFolderName, processedFolderName, inboxFolderName, reportFolderName, reportxslFolderName };

					foreach (var subFolderName in subFolders)
					{
						LocalFile subFolder = storage.Files.SingleOrDefault(ff =>
							ff.IsFolder &&
							ff.Name == subFolderName &&
							ff.ParentFolder.Identifier == pipelineRootFolder.Identifier
						);
						if (subFolder == null)
						{
							pipelineRootFolder.AddFolder(subFolderName);
						}
						else if (subFolder.IsDeleted)
						{
							subFolder.Undelete();
						}
					}

					// Syncs the created or undeleted folders before their identifiers are read.
					using (var p = new Progress()) { await fileSync.SyncFolders(Host, p); }

					// update project attribute 
					LocalFile inboxFolder = storage.Files.SingleOrDefault(ff => ff.IsFolder && !ff.IsDeleted && ff.Name == inboxFolderName);
					// The folder is found by name alone, in any parent; the attribute is written
					// only when its value differs.
					ConnectAttribute inboxFolderAttribute = await attributesClient.GetProjectAttributeAsync(SettingsData.TallyUploadFolderId);
					if (inboxFolderAttribute.Value != inboxFolder?.Identifier) await attributesClient.SetProjectAttributeValueAsync(inboxFolderAttribute.Id, inboxFolder.Identifier);

					LocalFile masterTallyFolder = storage.Files.SingleOrDefault(ff => ff.IsFolder && !ff.IsDeleted && ff.Name == masterTallyFolderName);
					ConnectAttribute masterfolderAttribute = await attributesClient.GetProjectAttributeAsync(SettingsData.TallyMasterFolderId);
					if (masterfolderAttribute.Value != masterTallyFolder?.Identifier) await attributesClient.SetProjectAttributeValueAsync(masterfolderAttribute.Id, masterTallyFolder.Identifier);
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed, so the caller still sets folder IDs and
				// loads.
				aot.Error($"Pipeline Setup: Failed to validate/create pipeline upload folders:", ex);
			}
		}

		/// <summary>
		/// Signatures for calls made through Host.Invoke in this class.
		/// </summary>
		private delegate bool ExitDashboardBlocked();

		private delegate bool ExitMergeBlocked();

		private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);

		private delegate Task<ProjectState> ProjectsFeature_GetProjectState(string projectPath);
	}
}
