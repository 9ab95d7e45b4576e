/*
 * Builds an in-memory tree of job folders from separator-delimited paths and answers lookups on
 * it. AddFolderLocationPath splits a path and calls AddSubFolder for each segment, so existing
 * nodes are reused and only missing ones are created. GetAvailableParent walks the same segments
 * down to the deepest existing node, and RemoveFolderLocationPath uses it to detach one child.
 * Name lookups ignore case, while removal matches the full path exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Seltevel.Jobs
{
	public class JobFolders
	{
		public string DisplayName { get; set; }
		public string Path { get; set; }
		public string PathLowerCase { get; set; }
		public List<JobFolders> SubFolders { get; set; }
		public JobFolders()
		{
			DisplayName = string.Empty;
			Path = string.Empty;
			PathLowerCase = string.Empty;
			SubFolders = new List<JobFolders>();
		}

		/// <summary>
		/// If the subfolder does not exist, add the subfolder, else return the existing subfolder
		/// </summary>
		/// <param name="subFolderName">subfolder Name</param>
		/// <returns></returns>
		public JobFolders AddSubFolder(string subFolderName, string path)
		{
			// A blank path adds nothing and leaves the caller at the current node.
			if (string.IsNullOrEmpty(path) || string.IsNullOrWhiteSpace(path))
				return this;
			JobFolders existingFolder;
			// An existing child with the same name is returned even if its stored path differs
			// from the one given.
			if ((existingFolder = FindSubFolder(subFolderName)) != null)
				return existingFolder;
			var toReturn = new JobFolders
			{
				DisplayName = subFolderName,
				Path = path,
				PathLowerCase = path.ToLowerInvariant(),
				SubFolders = new List<JobFolders>()
			};
			SubFolders.Add(toReturn);
			return toReturn;
		}

		/// <summary>
		/// Find if the folder already exists within the Subfolders
		/// </summary>
		/// <param name="subFolderName"></param>
		/// <returns></returns>
		public JobFolders FindSubFolder(string subFolderName)
		{
			var subFolderNameLower = subFolderName.ToLowerInvariant();
			foreach (var item in SubFolders)
			{
				// Matching ignores case, so "docs" finds a child named "Docs". A null name throws
				// on the lowering above.
				if (item.DisplayName.Equals(subFolderNameLower, StringComparison.InvariantCultureIgnoreCase))
				{
					return item;
				}
			}
			return null;
		}

		public List<JobFolders> StartsWith(string searchText)
		{
			var folders = new List<JobFolders>();
			foreach (var item in SubFolders)
			{
				// Only direct children are tested, and a match brings in its whole subtree.
				// Example: with children Alpha (holding Zeta) and Beta, searching "al" returns
				// Alpha, then Zeta.
				if (item.DisplayName.StartsWith(searchText,StringComparison.InvariantCultureIgnoreCase))
				{
					folders.Add(item);
					folders.AddRange(item.GetAllSubfolders());
				}
			}

			return folders;
		}

		private IEnumerable<JobFolders> GetAllSubfolders()
		{
			var folders = new List<JobFolders>();
			foreach (var item in SubFolders)
			{
				folders.Add(item);
				folders.AddRange(item.GetAllSubfolders());
			}

			return folders;
		}

        public JobFolders AddFolderLocationPath(string subFolder) 
        {
			if (string.IsNullOrEmpty(subFolder) || string.IsNullOrWhiteSpace(subFolder))
				return this;

			JobFolders derivedFolder = this;
			foreach (var folderName in subFolder.ReplaceFrontSlash().Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Each child path is the parent path, plus a separator unless the parent path
				// already ends with one, plus the segment. Example on Windows from a root with
				// path "\": "A/B" gives "\A", then "\A\B".
				derivedFolder = derivedFolder.AddSubFolder(folderName, ((!derivedFolder.Path.EndsWith(new String(System.IO.Path.DirectorySeparatorChar, 1), StringComparison.InvariantCultureIgnoreCase)) ? derivedFolder.Path + System.IO.Path.DirectorySeparatorChar.ToString() : derivedFolder.Path) + folderName);
			}
			return derivedFolder;
		}

		public void RemoveFolderLocationPath(string path)
		{
			if (string.IsNullOrEmpty(path) || string.IsNullOrWhiteSpace(path))
				return;
			// The parent is looked up from the path minus its last segment. If that parent is
			// missing, the deepest existing ancestor has no child with this exact path, so nothing
			// is removed.
			JobFolders finalFolder = GetAvailableParent(path?.TrimLastFolder());
			finalFolder?.SubFolders.Remove(finalFolder.SubFolders.Find(folder => folder.Path.Equals(path, StringComparison.InvariantCulture)));
		}

		/// <summary>
		/// filter and get the availabe (eg.: A->B-> does not exist , A -> C exist return C
		/// </summary>
		/// <param name="path">folder path</param>
		/// <returns></returns>
		public JobFolders GetAvailableParent(string path)
		{
			if (string.IsNullOrEmpty(path) || string.IsNullOrWhiteSpace(path)) return this;
			path = path.ReplaceFrontSlash();
			var paths = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
			var parent = this;
			foreach (var item in paths)
			{
				if (parent.FindSubFolder(item) == null)
					return parent;
				parent = parent.FindSubFolder(item);
			}
			return parent;
		}
	}

	public static class ExtensionClass
	{
		public static string ReplaceFrontSlash(this string input)
		{
			return input.Replace('/', Path.DirectorySeparatorChar);
		}

		public static string TrimLastFolder(this string fullPath)
		{
			var input = ReplaceFrontSlash(fullPath);
			if (!string.IsNullOrEmpty(input))
			{
				var indexLast = input.LastIndexOf(Path.DirectorySeparatorChar);
				// Example: "\A\B" gives "\A". In "\A" the separator is at index 0, so the result
				// is an empty string, which GetAvailableParent treats as the root itself.
				return input.Substring(0, indexLast > 0 ? indexLast : 0);
			}
			return fullPath;
		}
	}
}
