/*
 * Project setup page for job template files. The constructor limits the file selector to template
 * extensions. InitFileSelector restores the selected templates from a comma-separated project
 * attribute, then walks the project folder tree and offers every other file as an additional
 * reference. When a template is chosen, DoSpecialFileHandling reads its coordinate system and
 * warns when a referenced geoid is missing both locally and from the coordinates service.
 */
using Seltevel.Attachments;
using Seltevel.Common;
using Seltevel.ConnectAPI;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Fusion;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.XPath;

namespace Seltevel.ProjectSetup
{
	public class ProjectSetupTemplatesViewModel : ProjectSetupFileBaseViewModel
	{
		/// <summary>
		/// LoadConnectFolders is called on this client before its RootFolder is read in
		/// InitFileSelector.
		/// </summary>
		IProjectFoldersClient projectclient;
		public override string Label { get; } = "Templates";

		protected override bool ExportJobs { get; set; } = true;

		public ProjectSetupTemplatesViewModel(IApplicationState applicationState, IAttributesClient attributesClient, ILogger logger, ITodoSync todoSync, IFileSynchronizer fileSync, ILocalJobConverterClient localJobConverterClient, IRemoteJobConverterClient remoteJobConverterClient, IFileConflictResolver fileConflictResolver, ICoordinatesApiClient coordinatesAPIClient, IProjectFoldersClient projectFoldersClient)
			: base(applicationState, attributesClient, logger, todoSync, fileSync, localJobConverterClient, remoteJobConverterClient, fileConflictResolver, coordinatesAPIClient)
		{
			// A single "Job Template" type that accepts jxl, job and jot files.
			FileAttachmentSelector.FileTypes = new FileType[]
			{
				new FileType("Job Template", new string[] { "jxl", "job", "jot" })
			};
			projectclient = projectFoldersClient;
		}

		protected override async Task InitFileSelector()
		{
			// The async lambda starts on the UI thread, and the returned Task is awaited, so the
			// method completes only after the whole lambda has finished.
			await Application.Current.Dispatcher.Invoke(async () =>
			{
				// The attribute holds file names separated by commas, so "a.jxl,b.job" yields two
				// entries. A missing attribute passes null to Load.
				FileAttachmentSelector.Load((await GetProjectAttribute(SettingsData.JobTemplateFileTag))?.Split(','));

				projectclient.LoadConnectFolders(new List<FileAttachment>());
				var AllFilesTemp = new List<FileAttachment>();
				ConnectFilesDataFetcher.GetAllProjectRelatedFiles(projectclient.RootFolder, new List<FileAttachment>(), out AllFilesTemp, out List<ConnectFiles> JOBFiles, out List<ConnectFiles> GSUFiles);

				// Files already selected are dropped from the reference list by case-insensitive
				// name, so selecting "Site.JXL" removes "site.jxl". Only the first match is
				// removed for each selected file.
				FileAttachmentSelector.Files.ForEach(tf =>
				{
					var match = AllFilesTemp.FirstOrDefault(f => f.Name.Equals(tf.Name, StringComparison.InvariantCultureIgnoreCase));
					if (match != null)
						AllFilesTemp.Remove(match);
				});
				FileAttachmentSelector.AdditionalReferenceFiles = AllFilesTemp;
			});
		}

		private delegate Task ProjectSetup_TemplateListChanged();

		protected override Task DoNotify(IEnumerable<long> additions, IEnumerable<long> deletions, IEnumerable<long> updates)
		{
			// The id lists are ignored, and every change raises the same template-list-changed
			// call through Host.
			return Host.Invoke((ProjectSetup_TemplateListChanged m) => m());
		}

		/// <summary>
		/// Does special file handling for the template file.
		/// </summary>
		/// <param name="fileAttachment">The file attachment.</param>
		protected override async Task DoSpecialFileHandling(FileAttachment fileAttachment)
		{
			var doc = XDocumentHelper.LoadUsingStream(fileAttachment.Path);
			var coordinateSystemElement = doc.XPathSelectElement("JOBFile/Environment/CoordinateSystem");
			var geoidFileNames = GetCoordinateSystemFileNames(coordinateSystemElement);

			foreach (var fileName in geoidFileNames)
			{
				// .cdg and .rtd files are skipped and never checked.
				if (fileName.EndsWith(".cdg", StringComparison.InvariantCultureIgnoreCase) ||
					fileName.EndsWith(".rtd", StringComparison.InvariantCultureIgnoreCase))
					continue;

				var geoidFilePath = Path.Combine(aos.GeodataFolder, fileName);
				if (File.Exists(geoidFilePath))
					continue;

				// A file is reported only when it is absent from the local geodata folder and the
				// service gives it no positive size.
				var size = await coordinatesAPIClient.GetGeodataFileSizeAsync(fileName);
				if (size > 0)
					continue;

				// The search uses the base name, so "ABC.ggf" is looked up as "ABC".
				var fileMatches = await coordinatesAPIClient.ListGeoidsAsync(Path.GetFileNameWithoutExtension(fileName), null, null);

				ShowMissingGeoidDialogue(fileMatches, Path.GetFileNameWithoutExtension(fileName));
			}
		}

		private void ShowMissingGeoidDialogue(IEnumerable<Brimeto.Coordinates.Model.GeoidX> fileMatches, string fileName)
		{
			// The message appears only when the search finds nothing. It is shown via Task.Run, so
			// the caller does not wait for the dialog.
			if (fileMatches == null || !fileMatches.Any())
			{
				Task.Run(() =>
				{
					Application.Current.Dispatcher.Invoke(() => Host.UI.ShowMessageDialog("Geoid file '" + fileName + "' not found.", "Missing Geoid"));
				});
			}
		}

		/// <summary>
		/// Gets the list of settings handled within this view.
		/// </summary>
		public override IEnumerable<SettingsData> SettingsItems
		{
			get
			{
				yield return new SettingsData { ConnectTag = SettingsData.JobTemplateFileTag, MultiFile = true };
			}
		}

		/// <summary>
		/// Each call runs the iterator again, so it returns a fresh SettingsData instance every
		/// time.
		/// </summary>
		public override SettingsData DefaultSetting { get => SettingsItems.First(); }
	}
}
