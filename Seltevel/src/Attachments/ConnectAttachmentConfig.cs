using System.Collections.Generic;
using System.Collections.ObjectModel;
using Seltevel.Common;

namespace Seltevel.Attachments
{
	/// <summary>
	/// Settings for one attachment view. The collections start empty, but RestrictFolders and
	/// FileSet start null.
	/// </summary>
	public class ConnectAttachmentConfig
	{
		public ObservableCollection<ConnectFilesUI> FileSetCollection { get; set; } = new ObservableCollection<ConnectFilesUI>();

		public bool CanDelete { get; set; }

		public bool CanShowLinks { get; set; }

		public ConnectViewType ConnectViewType { get; set; }

		public ObservableCollection<ConnectFilesUI> SystemFilesCollection { get; set; } = new ObservableCollection<ConnectFilesUI>();

		public List<string> RestrictFolders { get; set; }

		public string RootFolderDisplay { get; set; }

		public ConnectFilesUI FileSet { get; set; }

		/// <summary>
		/// This is a field, not a property, so WPF binding cannot see it. It defaults to true.
		/// </summary>
		public bool IsJobRelated = true;
	}
}
