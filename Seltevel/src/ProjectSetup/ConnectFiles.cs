/*
 * Models one node in a tree of project files and folders, built recursively from the local store's
 * folder entries by AddSubFolder. Each node's SubFolders holds its children. The IsAdded and
 * IsChecked flags mark files already in the project and files picked by the user. The lookup,
 * selection, removal and filter methods all walk the tree depth-first from the node they are
 * called on, and none of them inspect that starting node itself. Two static factories build single
 * detached nodes from an attachment or a store entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Seltevel.Attachments;
using Seltevel.Common;
using Fusion;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectSetup
{
    public class ConnectFiles : BindingSource
    {
        /// <summary>
        /// Backing field for IsChecked; FindFile and FindConnectFile read it directly, which gives
        /// the same value as the property.
        /// </summary>
        public bool isChecked;
        private bool isLinkable;

        public ConnectFiles()
        {
            DisplayName = string.Empty;
            Path = string.Empty;
            IsChecked = false;
            IsFolder = false;
            IsAdded = false;
            Identifier = string.Empty;
            IsConfigFolder = false;
            ID = 0;
            // SubFolders starts as an empty collection, so every tree-walking method can iterate
            // it on a fresh node. ContentPath and Hash stay null until they are set.
            SubFolders = new ObservableCollection<ConnectFiles>();
        }

        public string DisplayName { get; set; }
        public string Path { get; set; }
        public string ContentPath { get; set; }
        public LocalFileStatus Status { get; set; }
        public DateTime FileModifiedUtc { get; set; }
        public long FileSize { get; set; }
        public string Hash { get; set; }
        public string Identifier { get; set; }
        public long ID { get; set; }
        public bool IsFolder { get; set; }
        public bool IsChecked
        {
            get => isChecked;
            set => SetValue(ref isChecked, value, "IsChecked");
        }

        public bool IsLinkable
        {
            get => isLinkable;
            set => SetValue(ref isLinkable, value, "IsLinkable");
        }

        public bool IsAdded { get; set; }
        public ObservableCollection<ConnectFiles> SubFolders { get; set; }
        public bool IsConfigFolder { get; set; }
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Fills this node from paramFolder and then builds one child node for each non-deleted
        /// child, recursing into folders. A child is marked both added and checked when its Id
        /// appears in currentProjectFiles. The recursive call refills the child's file fields but
        /// never touches IsAdded, IsChecked or IsConfigFolder, so the values set in the initializer
        /// are kept.
        /// </summary>
        public void AddSubFolder(LocalFile paramFolder, List<long> currentProjectFiles, string projectName)
        {
            if (paramFolder == null)
            {
                return;
            }

            DisplayName = paramFolder.Name;
            // The root keeps its full path; every other node has the leading project-name segment
            // stripped.
            Path = paramFolder.IsRootFolder
                ? paramFolder.GetFullPath()
                : TrimProjectNameInPath(paramFolder.GetFullPath(), projectName);
            ContentPath = paramFolder.IsFolder ? string.Empty : paramFolder.GetContentPath();
            Status = paramFolder.GetStatus();
            FileModifiedUtc = paramFolder.Modified.UtcDateTime;
            FileSize = paramFolder.Size;
            Hash = paramFolder.Hash;
            Identifier = paramFolder.Identifier;
            ID = paramFolder.Id;
            IsFolder = paramFolder.IsFolder;
            IsLinkable = IsLinkableFile(System.IO.Path.GetExtension(paramFolder.Name));
            ReadOnly = paramFolder.ReadOnly;

            // Children are listed with folders first and then by name, so the tree shows folders
            // above files.
            foreach (var item in paramFolder.Children.ToList().OrderByDescending(x => x.IsFolder).ThenBy(x => x.Name)
                .ToList())
                if (!item.IsDeleted)
                {
                    var newFile = new ConnectFiles
                    {
                        DisplayName = item.Name,
                        Path = TrimProjectNameInPath(item.GetFullPath(), projectName),
                        ContentPath = item.IsFolder ? string.Empty : item.GetContentPath(),
                        Status = item.GetStatus(),
                        FileModifiedUtc = item.Modified.UtcDateTime,
                        FileSize = item.Size,
                        Hash = item.Hash,
                        IsFolder = item.IsFolder,
                        Identifier = item.Identifier,
                        ID = item.Id,
                        IsAdded = currentProjectFiles.Any(x => x.Equals(item.Id)),
                        IsChecked = currentProjectFiles.Any(x => x.Equals(item.Id)),
                        IsConfigFolder =
                            item.ParentFolder.Name != null && item.ParentFolder.Name.Equals("Configuration"),
                        IsLinkable = IsLinkableFile(System.IO.Path.GetExtension(item.Name)),
                        ReadOnly = item.ReadOnly
                    };

                    if (item.IsFolder) newFile.AddSubFolder(item, currentProjectFiles, projectName);
                    SubFolders.Add(newFile);
                }
        }

        /// <summary>
        /// Splits the path on the platform separator, dropping empty segments, and removes the
        /// first segment only if it equals projectName ordinally. On Windows, "Proj\Data\a.txt"
        /// with "Proj" gives "Data\a.txt", and "\Proj\x" gives "x" because the empty leading
        /// segment was discarded. A path whose first segment differs is returned unchanged.
        /// </summary>
        public string TrimProjectNameInPath(string path, string projectName)
        {
            var locations = path?.Split(new[] {System.IO.Path.DirectorySeparatorChar.ToString()},
                StringSplitOptions.RemoveEmptyEntries);

            if (locations != null && !(locations.First() == projectName))
            {
                return path;
            }

            return string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), locations.Skip(1));
        }

        /// <summary>
        /// Searches descendants for a different node (not the same reference and not the same ID)
        /// that is added, checked, and has the same display name ignoring case. A node whose ID
        /// matches newFile is neither returned nor searched below.
        /// </summary>
        public ConnectFiles FindFile(ConnectFiles newFile)
        {
            foreach (var f in SubFolders)
            {
                if (f != newFile && f.ID != newFile?.ID)
                {
                    if (f.IsAdded)
                    {
                        if (f.DisplayName.Equals(newFile?.DisplayName, StringComparison.InvariantCultureIgnoreCase) &&
                            f.isChecked)
                        {
                            return f;
                        }
                    }

                    if (f.IsFolder)
                    {
                        var found = f.FindFile(newFile);
                        if (found != null) return found;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike FindFile, this returns the first descendant that is the same reference or has the
        /// same ID. Failing that, it returns an added and checked node with the same display name
        /// ignoring case.
        /// </summary>
        public ConnectFiles FindConnectFile(ConnectFiles newFile)
        {
            foreach (var f in SubFolders)
            {
                if (f == newFile || f.ID == newFile?.ID) return f;
                if (f.IsAdded)
                {
                    if (f.DisplayName.Equals(newFile?.DisplayName, StringComparison.InvariantCultureIgnoreCase) &&
                        f.isChecked)
                    {
                        return f;
                    }
                }

                if (f.IsFolder)
                {
                    var found = f.FindConnectFile(newFile);
                    if (found != null) return found;
                }
            }

            return null;
        }

        public ConnectFiles SelectAllFiles(bool isChecked)
        {
            foreach (var f in SubFolders)
            {
                // Unchecking skips files already added to the project, so those stay checked.
                // Checking applies to every node.
                if (!f.IsAdded || (f.IsAdded & isChecked)) f.IsChecked = isChecked;
                if (f.IsFolder) f.SelectAllFiles(isChecked);
            }

            // Always returns null; callers only rely on the side effect on the flags.
            return null;
        }

        /// <summary>
        /// Returns the node whose direct child has the same Identifier as childFile, compared
        /// ignoring case. This may be this node itself.
        /// </summary>
        public ConnectFiles FindParent(ConnectFiles childFile)
        {
            foreach (var f in SubFolders)
            {
                if (f.Identifier.Equals(childFile.Identifier, StringComparison.InvariantCultureIgnoreCase)) return this;
                if (f.IsFolder)
                {
                    var found = f.FindParent(childFile);
                    if (found != null) return found;
                }
            }

            return null;
        }

        public bool RemoveFile(ConnectFiles removeFile)
        {
            foreach (var f in SubFolders)
            {
                // The match is by reference only, so an equal-looking copy is not removed.
                if (f == removeFile)
                {
                    SubFolders.Remove(f);
                    // Returning straight after Remove ends the foreach before it would enumerate
                    // the modified collection, which would otherwise throw.
                    return true;
                }

                if (f.IsFolder && f.RemoveFile(removeFile)) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a pruned copy of the tree. Leaves that satisfy the predicate are kept, and empty
        /// folders are always dropped. A node with children is kept as a shallow clone only if at
        /// least one child survives. The predicate is never applied to a node that has children.
        /// Example: folder A with files x (match) and y (no match) yields a clone of A holding only
        /// x.
        /// </summary>
        public ConnectFiles Filter(Func<ConnectFiles, bool> predicate)
        {
            if (SubFolders == null || SubFolders.Count == 0)
            {
                if (IsFolder)
                {
                    return null;
                }

                return predicate(this) ? this : null;
            }

            var newChildren = SubFolders.Select(i => i.Filter(predicate)).Where(i => i != null).ToList();
            if (newChildren.Any())
            {
                // MemberwiseClone copies the fields shallowly, and SubFolders is replaced next, so
                // the original tree's collections stay unchanged.
                var result = (ConnectFiles) MemberwiseClone();
                result.SubFolders = new ObservableCollection<ConnectFiles>(newChildren);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Builds a detached file node from an attachment. Path and Identifier keep their empty
        /// defaults, and a null IsLinked counts as not linkable.
        /// </summary>
        public static ConnectFiles GetConnectFile(FileAttachment localFile)
        {
            if (localFile == null)
            {
                throw new ArgumentNullException(nameof(localFile));
            }

            return new ConnectFiles
            {
                ID = localFile.Id,
                DisplayName = localFile.Name,
                ContentPath = localFile.Path,
                Status = localFile.Status,
                FileModifiedUtc = localFile.FileModifiedUtc,
                FileSize = localFile.FileSize,
                Hash = localFile.Hash,
                IsLinkable = localFile.IsLinked ?? false
            };
        }

        /// <summary>
        /// Builds a detached node from a store entry without Path, Identifier or IsLinkable, so
        /// those keep their constructor defaults.
        /// </summary>
        public static ConnectFiles GetConnectFile(LocalFile localFile)
        {
            if (localFile == null)
            {
                throw new ArgumentNullException(nameof(localFile));
            }

            return new ConnectFiles
            {
                ID = localFile.Id,
                DisplayName = localFile.Name,
                IsFolder = localFile.IsFolder,
                ContentPath = localFile.IsFolder ? string.Empty : localFile.GetContentPath(),
                Status = localFile.GetStatus(),
                FileModifiedUtc = localFile.Modified.UtcDateTime,
                FileSize = localFile.Size,
                Hash = localFile.Hash
            };
        }

        /// <summary>
        /// fileExtension comes from Path.GetExtension, so it includes the dot (such as ".txt") or
        /// is empty. It is matched ignoring case against the three configured extension lists.
        /// </summary>
        private bool IsLinkableFile(string fileExtension)
        {
            return Config.FeatureCodeExtensions.Any(xx =>
                       xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase)) ||
                   Config.LinkedFileExtensions.Any(xx =>
                       xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase)) ||
                   Config.MapLayerExtensions.Any(xx =>
                       xx.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
