// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Sync;
using Newtonsoft.Json;

namespace Brimeto.Connect.Data.Models
{
    /// <summary>
    /// A file or folder of the project: its working copy lies at <see cref="GetContentPath"/> in the project's folder.
    /// </summary>
    public class LocalFile : NamedEntity
    {
        public const string FileType = "File";
        public const string FolderType = "Folder";

        /// <summary>
        /// Gets or sets "File" or "Folder".
        /// </summary>
        public string Type { get; set; }

        public string Hash { get; set; }

        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the newest version of the file in the service.
        /// </summary>
        public long Version { get; set; }

        /// <summary>
        /// Gets the revision of the working copy, counted from 1; null for folders and files never pulled or pushed.
        /// </summary>
        [JsonIgnore]
        public int? Revision => SyncedVersion > 0 ? (int)SyncedVersion : (int?)null;

        public bool ReadOnly { get; set; }

        [JsonProperty]
        internal long? ParentId { get; set; }

        [JsonProperty]
        internal bool IsRoot { get; set; }

        [JsonProperty]
        internal long? EmbeddedInTodoId { get; set; }

        /// <summary>
        /// Gets or sets the version that the working copy holds; 0 when it holds none.
        /// </summary>
        [JsonProperty]
        internal long SyncedVersion { get; set; }

        [JsonProperty]
        internal bool ContentChanged { get; set; }

        [JsonProperty]
        internal bool MarkedForRemoval { get; set; }

        [JsonProperty]
        internal string SyncedName { get; set; }

        [JsonProperty]
        internal long? SyncedParentId { get; set; }

        [JsonIgnore]
        public bool IsFolder => Type == FolderType;

        [JsonIgnore]
        public bool IsRootFolder => IsRoot;

        [JsonIgnore]
        public LocalFile ParentFolder => ParentId.HasValue ? Storage.Files.Get(ParentId.Value) : null;

        [JsonIgnore]
        public LocalFile Parent => ParentFolder;

        [JsonIgnore]
        public IEnumerable<LocalFile> Children => Storage.Files.Where(f => f.ParentId == Id).ToList();

        [JsonIgnore]
        public IEnumerable<FileVersion> Versions => Storage.FileVersions.Where(v => v.FileId == Id).ToList();

        public LocalFileStatus GetStatus()
        {
            if (IsDeleted)
            {
                return LocalFileStatus.Deleted;
            }

            if (MarkedForRemoval)
            {
                return LocalFileStatus.MarkedForRemoval;
            }

            if (Identifier == null)
            {
                return LocalFileStatus.IsNew;
            }

            if (IsFolder ? !Directory.Exists(GetContentPath()) : SyncedVersion > 0 && !File.Exists(GetContentPath()))
            {
                return LocalFileStatus.DeletedLocal;
            }

            if (ContentChanged)
            {
                return Version > SyncedVersion ? LocalFileStatus.Conflict : LocalFileStatus.Updated;
            }

            if (IsModified)
            {
                return LocalFileStatus.Push;
            }

            if (!IsFolder && SyncedVersion == 0)
            {
                return LocalFileStatus.Remote;
            }

            return !IsFolder && Version > SyncedVersion ? LocalFileStatus.Pull : LocalFileStatus.Current;
        }

        /// <summary>
        /// Gets the file's place in the project: the root's name and the names of the folders down to it.
        /// </summary>
        public string GetFullPath()
        {
            return IsRoot || EmbeddedInTodoId.HasValue ? Name : Path.Combine(ParentFolder.GetFullPath(), Name);
        }

        /// <summary>
        /// Gets the path of the working copy on this computer.
        /// </summary>
        public string GetContentPath()
        {
            if (IsRoot)
            {
                return Storage.Folder;
            }

            if (EmbeddedInTodoId.HasValue)
            {
                return Path.Combine(Storage.Folder, ".attachments", EmbeddedInTodoId.Value.ToString(), Name);
            }

            return Path.Combine(ParentFolder.GetContentPath(), Name);
        }

        public LocalFile AddFolder(string name)
        {
            var existing = Children.FirstOrDefault(f => f.IsFolder && !f.IsDeleted && !f.MarkedForRemoval && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                return existing;
            }

            var folder = Storage.Files.Add(new LocalFile { Type = FolderType, Name = name, ParentId = Id, IsModified = true });
            Directory.CreateDirectory(folder.GetContentPath());
            return folder;
        }

        public Task<LocalFile> AddFileAsync(string sourcePath, string name)
        {
            return Task.Run(() =>
            {
                var file = Storage.Files.Add(new LocalFile { Type = FileType, Name = name ?? Path.GetFileName(sourcePath), ParentId = Id, IsModified = true });
                file.WriteContent(sourcePath);
                return file;
            });
        }

        public Task UpdateFileAsync(string sourcePath)
        {
            return Task.Run(() => WriteContent(sourcePath));
        }

        public async Task UpdateFileAsync(Stream content)
        {
            var temporary = Path.GetTempFileName();
            using (var target = File.Create(temporary))
            {
                await content.CopyToAsync(target).ConfigureAwait(false);
            }
            WriteContent(temporary);
            File.Delete(temporary);
        }

        public void Rename(string name)
        {
            Move(ParentId, name);
        }

        public void MoveTo(long folderId)
        {
            Move(folderId, Name);
        }

        /// <summary>
        /// Deletes the working copy; the deletion of a pushed entity is pushed with the next push.
        /// </summary>
        public void Delete()
        {
            foreach (var child in Children)
            {
                child.Delete();
            }

            DeleteWorkingCopy();
            if (Identifier == null)
            {
                Storage.Files.Remove(this);
            }
            else
            {
                MarkedForRemoval = true;
                Storage.Save();
            }
        }

        public void Undelete()
        {
            if (IsFolder)
            {
                Directory.CreateDirectory(GetContentPath());
            }
            else if (!File.Exists(GetContentPath()))
            {
                var version = Versions.FirstOrDefault(v => v.Version == SyncedVersion);
                if (version != null && File.Exists(version.GetContentPath()))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(GetContentPath()));
                    File.Copy(version.GetContentPath(), GetContentPath(), true);
                }
                else
                {
                    SyncedVersion = 0;
                    ContentChanged = false;
                }
            }

            if (IsDeleted)
            {
                IsDeleted = false;
                IsModified = true;
            }

            MarkedForRemoval = false;
            Storage.Save();
        }

        /// <summary>
        /// Drops the local changes: the name and folder the service knows come back, and changed content is pulled again.
        /// </summary>
        public void Discard()
        {
            if (Identifier == null)
            {
                Delete();
                return;
            }

            if (ContentChanged)
            {
                DeleteWorkingCopy();
                SyncedVersion = 0;
                ContentChanged = false;
            }

            Name = SyncedName ?? Name;
            ParentId = SyncedParentId ?? ParentId;
            IsModified = false;
            MarkedForRemoval = false;
            Storage.Save();
        }

        public Task PullAsync(IRemoteStorage remote, FileTransferOptions options, string targetPath, Action<int> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var client = (SyncClient)remote;
                client.DownloadVersion(Identifier, Version, targetPath ?? GetContentPath(), options, progress, cancellationToken);
                if (targetPath == null)
                {
                    SyncedVersion = Version;
                    ContentChanged = false;
                    Hash = ComputeHash(GetContentPath());
                    Size = new FileInfo(GetContentPath()).Length;
                    Storage.Save();
                }
            }, cancellationToken);
        }

        public Task PushAsync(IRemoteStorage remote, Action<int> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var client = (SyncClient)remote;
                for (var folder = ParentFolder; folder != null && !folder.IsRoot; folder = folder.ParentFolder)
                {
                    if (folder.Identifier == null || folder.IsModified)
                    {
                        client.PushFile(folder, null, cancellationToken);
                    }
                }
                client.PushFile(this, progress, cancellationToken);
            }, cancellationToken);
        }

        internal static string ComputeHash(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private void WriteContent(string sourcePath)
        {
            var target = GetContentPath();
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (!string.Equals(Path.GetFullPath(sourcePath), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(sourcePath, target, true);
            }

            Hash = ComputeHash(target);
            Size = new FileInfo(target).Length;
            Modified = DateTimeOffset.UtcNow;
            ContentChanged = Identifier != null;
            Storage.Save();
        }

        private void Move(long? parentId, string name)
        {
            var source = GetContentPath();
            ParentId = parentId;
            Name = name;
            var target = GetContentPath();
            if (IsFolder ? Directory.Exists(source) : File.Exists(source))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (IsFolder)
                {
                    Directory.Move(source, target);
                }
                else
                {
                    File.Move(source, target);
                }
            }

            IsModified = true;
            Storage.Save();
        }

        private void DeleteWorkingCopy()
        {
            var path = GetContentPath();
            if (IsFolder && Directory.Exists(path) && !IsRoot)
            {
                Directory.Delete(path, true);
            }
            else if (!IsFolder && File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
