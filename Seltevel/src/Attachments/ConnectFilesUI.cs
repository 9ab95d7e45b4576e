/*
 * Holds one file or folder node of the attachment tree in bindable form. A node is built from a
 * Connect entry or from a local FileAttachment, and can be turned back into a Connect entry. Nodes
 * nest through SubFolders. InsertNewFilesOrFoldersInConnect descends that tree by path segments
 * and places a new file in name order with folders first, pairing map and world files through
 * ConnectFilesDataFetcher. On a name clash, a configuration-folder insert is refused; otherwise
 * the user is asked on the UI dispatcher whether to replace the existing node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Seltevel.Common;
using Seltevel.ProjectSetup;
using Fusion;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Attachments
{
	public class ConnectFilesUI : BindingSource
	{
		public string DisplayName { get; set; }

        private string uidisplayname;

        /// <summary>
        /// Starts equal to DisplayName; pairing appends partner extensions to it.
        /// </summary>
        public string UIDisplayName
        {
            get { return uidisplayname; }
            set { SetValue(ref uidisplayname, value); }
        }

		public string Path { get; set; }

		public string ContentPath { get; set; }

		public LocalFileStatus Status { get; set; }

		public System.DateTime FileModifiedUtc { get; set; }

		public long FileSize { get; set; }

		public string Hash { get; set; }

		public string Identifier { get; set; }

		public long ID { get; set; }

		public bool IsFolder { get; set; }

		public bool IsAdded { get; set; }

		public bool IsConfigFolder { get; set; }

		/// <summary>
		/// A plain field, written directly by the constructor and read back by GetConnectFiles.
		/// </summary>
		public bool isChecked;

        private bool isLinkable;
		public bool IsLinkable
		{
			get { return isLinkable; }
			set { SetValue(ref isLinkable, value); }
		}

		/// <summary>
		/// Defaults to true, so nodes built from a FileAttachment or with no arguments count as
		/// project-referenced.
		/// </summary>
		private bool isProjectReferenced = true;

        public bool IsProjectReferenced
        {
            get { return isProjectReferenced; }
            set { SetValue(ref isProjectReferenced, value); }
        }

		public bool IsJobReferenced { get; set; }


        private bool isLinked;
		public bool IsLinked
		{
			get { return isLinked; }
			set { SetValue(ref isLinked, value); }
		}

		public bool ReadOnly { get; set; }
		public bool CanUnLink { get; set; } = true;

        private bool canShow = true;
        public bool CanShow
        {
            get { return canShow; }
            set { SetValue(ref canShow, value); }
        }
        /// <summary>
        /// Filled with the world files hidden under this map file; AttachCorrespondingWorldFile
        /// uses it to decide linkability.
        /// </summary>
        public readonly ICollection<ConnectFilesUI> PairedFiles=new List<ConnectFilesUI>();

		/// <summary>
		/// Checks IsLinked first, then these cases. Project-only gives the unlink text, both flags
		/// give "Link a Project Referenced File", neither gives the download flag text, and
		/// job-only gives the non-project link text.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				if (this.IsLinked)
				{
					return "Unlink Attachment";
				}
				else if (this.IsProjectReferenced && !this.IsJobReferenced)
				{
					return "Unlink Project Referenced File";
				}
				else if (this.IsJobReferenced && this.IsProjectReferenced)
				{
					return "Link a Project Referenced File";
				}
				else if (!this.IsProjectReferenced && !this.IsJobReferenced)
				{
					return "Flag file for project download";
				}
				else if (!this.IsProjectReferenced)
				{
					return "Link a non Project Referenced File";
				}

				return "";
			}
		}

		public ObservableCollection<ConnectFilesUI> SubFolders { get; set; } = new ObservableCollection<ConnectFilesUI>();

		/// <summary>
		/// Copies every field of the Connect entry; the three reference flags come from the caller,
		/// not from the entry.
		/// </summary>
		public ConnectFilesUI(ConnectFiles connect, bool isprojref, bool islinked, bool isjobref)
		{
			if (connect == null)
			{
				throw new System.ArgumentNullException("connect");
			}

			this.DisplayName = connect.DisplayName;
			this.Path = connect.Path;
			this.ContentPath = connect.ContentPath;
			this.Status = connect.Status;
			this.FileModifiedUtc = connect.FileModifiedUtc;
			this.FileSize = connect.FileSize;
			this.Hash = connect.Hash;
			this.Identifier = connect.Identifier;
			this.ID = connect.ID;
			this.IsFolder = connect.IsFolder;
			this.IsAdded = connect.IsAdded;
			this.IsConfigFolder = connect.IsConfigFolder;
			isChecked = connect.isChecked;
			this.IsLinkable = connect.IsLinkable;
			this.ReadOnly = connect.ReadOnly;
			IsProjectReferenced = isprojref;
			IsJobReferenced = isjobref;
			IsLinked = islinked;
            UIDisplayName = DisplayName;
		}

		/// <summary>
		/// The local path goes into ContentPath, and the Connect location into Path. A null
		/// IsLinked counts as not linked.
		/// </summary>
		public ConnectFilesUI(FileAttachment localFile, bool isjobref)
		{
			if (localFile == null)
			{
				throw new System.ArgumentNullException("localFile");
			}
			this.ID = localFile.Id;
			this.DisplayName = localFile.Name;
			this.ContentPath = localFile.Path;
			this.Status = localFile.Status;
			this.FileModifiedUtc = localFile.FileModifiedUtc;
			this.FileSize = localFile.FileSize;
			this.Hash = localFile.Hash;
			this.IsLinked = localFile.IsLinked ?? false;
			IsJobReferenced = isjobref;
			CanUnLink = localFile.CanUnlink;
			Path = localFile.ConnectPath;
            UIDisplayName = DisplayName;
		}

		public ConnectFilesUI()
		{
		}

		/// <summary>
		/// Copies back only the fields taken from a Connect entry. UIDisplayName, reference flags,
		/// CanShow and PairedFiles are left behind.
		/// </summary>
		public ConnectFiles GetConnectFiles()
		{
			return new ConnectFiles
			{
				DisplayName = this.DisplayName,
				Path = this.Path,
				ContentPath = this.ContentPath,
				Status = this.Status,
				FileModifiedUtc = this.FileModifiedUtc,
				FileSize = this.FileSize,
				Hash = this.Hash,
				Identifier = this.Identifier,
				ID = this.ID,
				IsFolder = this.IsFolder,
				IsAdded = this.IsAdded,
				IsConfigFolder = this.IsConfigFolder,
				isChecked = this.isChecked,
				ReadOnly = this.ReadOnly,
				IsLinkable = this.IsLinkable
			};
		}

		/// <summary>
		/// folderlist holds path segments, and count is the index of the segment to match at this
		/// level. Example: with ["A","B"] from the root at count 0, the call recurses into A with
		/// 1, then into B with 2. There the segments are used up, so the file is added in B. A
		/// missing segment or a null list adds the file at the deepest level reached.
		/// </summary>
		public bool InsertNewFilesOrFoldersInConnect(string[] folderlist, ConnectFilesUI newFile, int count,
			ICollection<FileAttachment> newFileList,IHost Host, bool fromConfigFolder = false)
		{
			// Past the end, nothing is added and the call reports success.
			if (count > folderlist?.Length)
			{
				return true;
			}
			foreach (var i in this.SubFolders)
			{
				if (count >= folderlist?.Length)
					break;
				// Only folders match a segment, and the comparison is exact and case-sensitive.
				if (i.DisplayName.Equals(folderlist?[count]) && i.IsFolder)
					return i.InsertNewFilesOrFoldersInConnect(folderlist, newFile, 1 + count, newFileList,Host, fromConfigFolder);
			}
			
			return HandleFileAddition(newFile, newFileList,Host, fromConfigFolder);
		}

		private bool HandleFileAddition(ConnectFilesUI newFile, ICollection<FileAttachment> newFileList,IHost Host, bool fromConfigFolder)
		{
			// A clash is any child, file or folder, with exactly the same name.
			var duplicate=SubFolders.FirstOrDefault(f => f.DisplayName == newFile.DisplayName);
			if (duplicate == null)
			{
				AddFilesWithoutConflicts(newFile);
				return true;
			}
			if (fromConfigFolder)
			{
				// Configuration inserts never replace; false tells the caller the file was not
				// placed.
				return false;
			}
			RaiseConflictNotification(newFile, duplicate, newFileList, Host);
			return true;
		}

		private void AddFilesWithoutConflicts(ConnectFilesUI newFile)
		{
			
			// A new world file is checked against each existing sibling file, so an existing map
			// file can claim it.
			if (Config.AllWorldFileExtensions.Contains(System.IO.Path.GetExtension(newFile.DisplayName)))
			{
				newFile.IsLinkable = false;
				var temp = new ObservableCollection<ConnectFilesUI> { newFile };
				AttachPairFile(SubFolders, temp);
			}
			else if (Config.PrimaryMapFileExtensions.Contains(System.IO.Path.GetExtension(newFile.DisplayName)))
			{
				ConnectFilesDataFetcher.AttachCorrespondingWorldFile(newFile, SubFolders,
					System.IO.Path.GetFileNameWithoutExtension(newFile.DisplayName));
			}

			// Sorting by name and then, stably, by folder first gives the slot where the new file
			// belongs. For example, children [Docs(folder), a.txt, c.txt] plus b.txt order as
			// Docs, a.txt, b.txt, c.txt, giving index 2. This holds because duplicates were
			// rejected and the children are already in that order.
			var sortedList = new List<ConnectFilesUI>(SubFolders) { newFile }.OrderBy(x => x.DisplayName);

			var indextoInsert = sortedList.OrderByDescending(x => x.IsFolder)
				.ToList().FindIndex(match => match.DisplayName == newFile.DisplayName);
			SubFolders.Insert(indextoInsert, newFile);
			RaisePropertyChanged("SubFolders");
		}

		private void RaiseConflictNotification(ConnectFilesUI newFile, ConnectFilesUI duplicate, ICollection<FileAttachment> newFileList,IHost Host)
		{
			string response = "";
			// Invoke blocks until the dialog closes, so response is set before it is read. Without
			// a Host, response stays empty and the file is discarded.
			System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
			{
				response = Host?.UI.ShowMessageDialog("This file " + newFile.DisplayName + " is already exists. Do you want to replace?", Host?.UI.GetLocalizedText("TC.Common.FileNameCollision"), "Geometry.Alert", new string[] { "FileTree.ErrorAddingFile.Replace", "TC.Common.Discard" }, "FileTree.ErrorAddingFile.Replace", "TC.Common.Discard") ?? string.Empty;
			}));

			if (response.Equals("FileTree.ErrorAddingFile.Replace"))
			{
				// Replacing keeps the existing node's name and place and takes the new content;
				// newFile itself is not inserted.
				duplicate.ID = newFile.ID;
				duplicate.Identifier = newFile.Identifier;
				duplicate.ContentPath = newFile.ContentPath;
			}
			else
			{
				// Discarding drops the pending upload entry matched by name and Connect path.
				newFileList.Remove(newFileList.FirstOrDefault(f => f.Name == newFile.DisplayName && f.ConnectPath == newFile.Path));
			}
		}

		/// <summary>
		/// Also recomputes IsLinkable for every sibling file, because AttachCorrespondingWorldFile
		/// always resets it.
		/// </summary>
		private void AttachPairFile(Collection<ConnectFilesUI> filelist, ObservableCollection<ConnectFilesUI> newfilelist)
		{
			foreach (var i in filelist)
			{
				if (!i.IsFolder)
				{
					ConnectFilesDataFetcher.AttachCorrespondingWorldFile(i, newfilelist,
						System.IO.Path.GetFileNameWithoutExtension(i.DisplayName));
				}
			}
		}
	}
}
