// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brimeto.Connect.Client;
using Brimeto.Connect.Data.Models;
using Newtonsoft.Json.Linq;

namespace Brimeto.Connect.Data.Sync
{
    /// <summary>
    /// Synchronises a project's store with the project's folder in the service: projects/&lt;identifier&gt;/ with project.json,
    /// persons.json, groups.json, files.json and content/, todos.json and comments.json.
    /// </summary>
    public class SyncClient : IRemoteStorage
    {
        private const string EmbeddedPrefix = "todo:";
        private readonly RemoteFolder folder;
        private readonly Storage storage;
        private readonly string projectIdentifier;

        private SyncClient(RemoteFolder folder, Storage storage, string projectIdentifier)
        {
            this.folder = folder;
            this.storage = storage;
            this.projectIdentifier = projectIdentifier;
        }

        /// <summary>
        /// Opens the service side of the store's project, through the client's credentials.
        /// </summary>
        /// <returns>The service side; null when the project has no identifier in the service.</returns>
        public static async Task<IRemoteStorage> CreateAsync(IBrimetoConnectClient client, Storage storage, CancellationToken cancellationToken = default(CancellationToken))
        {
            var project = storage.Project.Get();
            if (project?.Identifier == null)
            {
                return null;
            }

            var remote = await ((BrimetoConnectClient)client).OpenAsync(HttpMethod.Get, "projects/" + project.Identifier).ConfigureAwait(false);
            return new SyncClient(remote, storage, project.Identifier);
        }

        private string FilesPath => Path("files.json");

        private string TodosPath => Path("todos.json");

        private string CommentsPath => Path("comments.json");

        private string ProjectPath => Path("project.json");

        internal bool PullProject()
        {
            var remote = folder.Read<RemoteProject>(ProjectPath);
            if (remote == null || remote.IsDeleted)
            {
                return false;
            }

            PullTeam();
            var project = storage.Project.Get();
            if (!project.IsModified)
            {
                project.Name = remote.Name;
                project.Description = remote.Description;
                project.Location = remote.Location;
                project.LicenseIdentifier = remote.LicenseIdentifier;
                project.AccessLevel = remote.AccessLevel;
                project.Address = remote.Address;
                project.Created = remote.Created;
                project.Modified = remote.Modified;
                project.Statistics.Updated = remote.Modified;
                project.Settings.TodosAreRestricted = remote.TodosAreRestricted;
                project.Settings.InvitesAreRestricted = remote.InvitesAreRestricted;
                project.CreatedBy = storage.Persons.Get(remote.CreatedBy) ?? project.CreatedBy;
            }
            storage.Save();
            return true;
        }

        internal void PushProject()
        {
            var project = storage.Project.Get();
            folder.Update<RemoteProject, bool>(ProjectPath, remote =>
            {
                if (remote.Identifier == null)
                {
                    remote.Identifier = project.Identifier;
                    remote.Created = project.Created;
                    remote.CreatedBy = project.CreatedBy?.Identifier;
                }
                else if (remote.IsDeleted)
                {
                    throw ProjectDeleted();
                }

                remote.Name = project.Name;
                remote.Description = project.Description;
                remote.Location = project.Location;
                remote.LicenseIdentifier = project.LicenseIdentifier;
                remote.AccessLevel = project.AccessLevel;
                remote.Address = project.Address;
                remote.TodosAreRestricted = project.Settings.TodosAreRestricted;
                remote.InvitesAreRestricted = project.Settings.InvitesAreRestricted;
                remote.Modified = DateTimeOffset.UtcNow;
                return true;
            });

            var creator = project.CreatedBy == null ? null : storage.Persons.Get(project.CreatedBy.Identifier);
            if (creator != null)
            {
                folder.Update<List<JObject>, bool>(Path("persons.json"), persons =>
                {
                    if (!persons.Any(p => (string)p["Identifier"] == creator.Identifier))
                    {
                        persons.Add(JObject.FromObject(creator));
                    }
                    return true;
                });
            }

            project.IsModified = false;
            storage.Save();
        }

        internal void PushImage(string imagePath)
        {
            EnsureProject();
            var target = folder.ContentPath(Path("image"));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            File.Copy(imagePath, target, true);
        }

        internal bool PullImage(string imagePath)
        {
            var source = folder.ContentPath(Path("image"));
            if (!File.Exists(source))
            {
                return false;
            }

            File.Copy(source, imagePath, true);
            return true;
        }

        internal void PullTeam()
        {
            EnsureProject();
            foreach (var record in folder.Read<List<JObject>>(Path("persons.json")) ?? new List<JObject>())
            {
                var remote = record.ToObject<Person>();
                var local = storage.Persons.Get(remote.Identifier) ?? storage.Persons.Add(new Person { Identifier = remote.Identifier });
                local.Email = remote.Email;
                local.FirstName = remote.FirstName;
                local.LastName = remote.LastName;
                local.Title = remote.Title;
                local.Role = remote.Role;
                local.Status = remote.Status;
                local.ThumbnailUrl = remote.ThumbnailUrl;
                local.Deleted = remote.Deleted;
                local.Properties = remote.Properties;
            }

            foreach (var record in folder.Read<List<JObject>>(Path("groups.json")) ?? new List<JObject>())
            {
                var remote = record.ToObject<Group>();
                var local = storage.Groups.Get(remote.Identifier) ?? storage.Groups.Add(new Group { Identifier = remote.Identifier });
                local.Name = remote.Name;
                local.Deleted = remote.Deleted;
                local.MemberIdentifiers = remote.MemberIdentifiers;
            }
            storage.Save();
        }

        internal void PullThumbnails()
        {
            foreach (var url in storage.Persons.Select(p => p.ThumbnailUrl).Where(u => !string.IsNullOrEmpty(u)).Distinct().ToList())
            {
                var source = Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile
                    ? uri.LocalPath
                    : folder.ContentPath(System.IO.Path.Combine("thumbnails", Digest(url)));
                if (!File.Exists(source))
                {
                    continue;
                }

                lock (storage.Data)
                {
                    storage.Data.Thumbnails.RemoveAll(t => t.Url == url);
                    storage.Data.Thumbnails.Add(new Thumbnail { Url = url, MediaType = MediaType(source), Data = File.ReadAllBytes(source) });
                }
            }
            storage.Save();
        }

        internal void PullFiles(IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            EnsureProject();
            var remoteFiles = (folder.Read<List<RemoteFile>>(FilesPath) ?? new List<RemoteFile>())
                .Where(f => f.ParentIdentifier == null || !f.ParentIdentifier.StartsWith(EmbeddedPrefix))
                .ToList();
            var pending = remoteFiles.ToList();
            while (pending.Any())
            {
                cancellationToken.ThrowIfCancellationRequested();
                var placed = pending.Where(rf => Parent(rf) != null).ToList();
                if (!placed.Any())
                {
                    break;
                }

                foreach (var rf in placed)
                {
                    var local = storage.Files.Get(rf.Identifier);
                    if (only == null || local == null || only.Contains(local.Id))
                    {
                        PullFile(rf, local, Parent(rf), onError);
                    }
                    pending.Remove(rf);
                }
            }

            foreach (var gone in storage.Files.Where(f => f.Identifier != null && !f.IsRootFolder && f.EmbeddedInTodoId == null && remoteFiles.All(rf => rf.Identifier != f.Identifier)).ToList())
            {
                gone.IsDeleted = true;
            }
            storage.Save();
        }

        internal void PushFiles(IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            EnsureProject();
            var changed = storage.Files
                .Where(f => !f.IsRootFolder && f.EmbeddedInTodoId == null && !f.IsDeleted && (only == null || only.Contains(f.Id)))
                .Where(f => f.Identifier == null || f.IsModified || f.ContentChanged || f.MarkedForRemoval)
                .OrderBy(f => f.IsFolder ? 0 : 1)
                .ThenBy(Depth)
                .ToList();
            foreach (var file in changed)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    PushFile(file, null, cancellationToken);
                }
                catch (SynchronizationException exception)
                {
                    onError?.Invoke(exception);
                }
            }
        }

        /// <summary>
        /// Sends one file or folder: a new version of changed content, its name and folder, or its deletion.
        /// </summary>
        internal void PushFile(LocalFile file, Action<int> progress, CancellationToken cancellationToken)
        {
            EnsureProject();
            var parentIdentifier = ParentIdentifier(file);
            if (parentIdentifier == null)
            {
                PushFile(file.ParentFolder, null, cancellationToken);
                parentIdentifier = ParentIdentifier(file);
            }

            folder.Update<List<RemoteFile>, bool>(FilesPath, files =>
            {
                var remote = file.Identifier == null ? null : files.FirstOrDefault(f => f.Identifier == file.Identifier);
                if (file.MarkedForRemoval)
                {
                    if (remote != null)
                    {
                        remote.IsDeleted = true;
                        remote.Modified = DateTimeOffset.UtcNow;
                    }
                    file.MarkedForRemoval = false;
                    file.IsDeleted = true;
                    return true;
                }

                if (file.ContentChanged && remote != null && remote.Version != file.SyncedVersion)
                {
                    throw new SynchronizationException($"{file.Name} changed in the service since it was pulled.", file);
                }

                if (remote == null)
                {
                    remote = new RemoteFile { Identifier = file.Identifier ?? RemoteFolder.NewIdentifier(), Type = file.Type };
                    files.Add(remote);
                }

                remote.Name = file.Name;
                remote.ParentIdentifier = parentIdentifier;
                remote.IsDeleted = false;
                remote.Modified = DateTimeOffset.UtcNow;
                file.Identifier = remote.Identifier;
                if (!file.IsFolder && (file.ContentChanged || remote.Version == 0))
                {
                    Upload(file, remote, progress, cancellationToken);
                }

                file.IsModified = false;
                file.SyncedName = file.Name;
                file.SyncedParentId = file.ParentId;
                return true;
            });
            storage.Save();
            storage.Log($"Pushed {file.Name}");
        }

        internal void DownloadVersion(string identifier, long version, string destination, FileTransferOptions options, Action<int> progress, CancellationToken cancellationToken)
        {
            EnsureProject();
            var source = folder.ContentPath(Path("content", identifier, version.ToString()));
            if (!File.Exists(source))
            {
                throw new InvalidServiceOperationException("NOT_FOUND", $"The service has no version {version} of {identifier}.");
            }

            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination));
            Copy(source, destination, options?.BufferSize ?? 81920, progress, cancellationToken);
        }

        internal void PullTodos(Todo only)
        {
            EnsureProject();
            var remoteFiles = folder.Read<List<RemoteFile>>(FilesPath) ?? new List<RemoteFile>();
            foreach (var remote in (folder.Read<List<RemoteTodo>>(TodosPath) ?? new List<RemoteTodo>()).Where(t => only == null || t.Identifier == only.Identifier))
            {
                var todo = storage.Todos.Get(remote.Identifier);
                if (todo != null && todo.IsModified)
                {
                    continue;
                }

                todo = todo ?? storage.Todos.Add(new Todo { Identifier = remote.Identifier });
                todo.Title = remote.Title;
                todo.Label = remote.Label;
                todo.Text = remote.Text;
                todo.Priority = remote.Priority;
                todo.Status = remote.Status;
                todo.Type = remote.Type;
                todo.Created = remote.Created;
                todo.Modified = remote.Modified;
                todo.IsDeleted = remote.IsDeleted;
                todo.CreatedBy = storage.Persons.Get(remote.CreatedBy);
                todo.AssignedTo = remote.AssignedTo
                    .Select(id => (Principal)storage.Persons.Get(id) ?? storage.Groups.Get(id))
                    .Where(p => p != null)
                    .ToList();

                lock (storage.Data)
                {
                    storage.Data.Links.RemoveAll(l => l.TodoId == todo.Id && l.IsFile);
                }
                foreach (var fileIdentifier in remote.Attachments)
                {
                    var file = storage.Files.Get(fileIdentifier) ?? PullEmbeddedFile(remoteFiles.FirstOrDefault(f => f.Identifier == fileIdentifier), todo);
                    if (file != null)
                    {
                        storage.Attachments.Link(todo, file);
                    }
                }
                todo.IsModified = false;
            }
            storage.Save();
        }

        internal void PushTodos(IEnumerable<long> only, Action<SynchronizationException> onError, CancellationToken cancellationToken)
        {
            EnsureProject();
            foreach (var todo in storage.Todos.Where(t => (t.Identifier == null || t.IsModified) && (only == null || only.Contains(t.Id))).ToList())
            {
                cancellationToken.ThrowIfCancellationRequested();
                todo.Identifier = todo.Identifier ?? RemoteFolder.NewIdentifier();
                var attachments = storage.Attachments.GetTargets<LocalFile>(todo).Select(d => storage.Files.Get(d.Id)).ToList();
                foreach (var file in attachments.Where(f => f.Identifier == null || f.IsModified || f.ContentChanged))
                {
                    PushFile(file, null, cancellationToken);
                }

                folder.Update<List<RemoteTodo>, bool>(TodosPath, todos =>
                {
                    var remote = todos.FirstOrDefault(t => t.Identifier == todo.Identifier);
                    if (remote == null)
                    {
                        remote = new RemoteTodo { Identifier = todo.Identifier, Created = todo.Created };
                        todos.Add(remote);
                    }

                    remote.Title = todo.Title;
                    remote.Label = todo.Label;
                    remote.Text = todo.Text;
                    remote.Priority = todo.Priority;
                    remote.Status = todo.Status;
                    remote.Type = todo.Type;
                    remote.CreatedBy = todo.CreatedBy?.Identifier;
                    remote.AssignedTo = todo.AssignedTo.Select(p => p.Identifier).Where(id => id != null).ToList();
                    remote.Attachments = attachments.Select(f => f.Identifier).ToList();
                    remote.Modified = DateTimeOffset.UtcNow;
                    remote.IsDeleted = todo.IsDeleted;
                    return true;
                });
                todo.IsModified = false;
            }
            storage.Save();
        }

        internal void PullComments(Todo only)
        {
            EnsureProject();
            foreach (var remote in (folder.Read<List<RemoteComment>>(CommentsPath) ?? new List<RemoteComment>()).Where(c => only == null || c.TodoIdentifier == only.Identifier))
            {
                var comment = storage.Comments.Get(remote.Identifier) ?? storage.Comments.Add(new Comment { Identifier = remote.Identifier });
                comment.TodoIdentifier = remote.TodoIdentifier;
                comment.Text = remote.Text;
                comment.Created = remote.Created;
            }
            storage.Save();
        }

        internal void PushComments(IEnumerable<long> only, CancellationToken cancellationToken)
        {
            EnsureProject();
            foreach (var comment in storage.Comments.Where(c => (c.Identifier == null || c.IsModified) && (only == null || only.Contains(c.Id))).ToList())
            {
                cancellationToken.ThrowIfCancellationRequested();
                comment.Identifier = comment.Identifier ?? RemoteFolder.NewIdentifier();
                folder.Update<List<RemoteComment>, bool>(CommentsPath, comments =>
                {
                    comments.RemoveAll(c => c.Identifier == comment.Identifier);
                    comments.Add(new RemoteComment { Identifier = comment.Identifier, TodoIdentifier = comment.TodoIdentifier, Text = comment.Text, Created = comment.Created });
                    return true;
                });
                comment.IsModified = false;
            }
            storage.Save();
        }

        /// <summary>
        /// Makes a service identifier; it is not in the GUID form the program takes for an identifier the service has not given yet.
        /// </summary>
        private static InvalidServiceOperationException ProjectDeleted()
        {
            return new InvalidServiceOperationException("PROJECT_DELETED", "The service no longer holds the project.");
        }

        private static string Digest(string text)
        {
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static string MediaType(string path)
        {
            switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                default:
                    return "image/jpeg";
            }
        }

        private static int Depth(LocalFile file)
        {
            var depth = 0;
            for (var parent = file.ParentFolder; parent != null; parent = parent.ParentFolder)
            {
                depth++;
            }
            return depth;
        }

        private static void Copy(string source, string destination, int bufferSize, Action<int> progress, CancellationToken cancellationToken)
        {
            using (var input = File.OpenRead(source))
            using (var output = File.Create(destination))
            {
                var buffer = new byte[Math.Max(4096, Math.Min(bufferSize, 16 * 1024 * 1024))];
                long copied = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    output.Write(buffer, 0, read);
                    copied += read;
                    progress?.Invoke(input.Length == 0 ? 100 : (int)(copied * 100 / input.Length));
                }
            }
            progress?.Invoke(100);
        }

        private string Path(params string[] parts)
        {
            return RemoteFolder.ProjectPath(projectIdentifier, System.IO.Path.Combine(parts));
        }

        private void EnsureProject()
        {
            var remote = folder.Read<RemoteProject>(ProjectPath);
            if (remote == null || remote.IsDeleted)
            {
                throw ProjectDeleted();
            }
        }

        private LocalFile Parent(RemoteFile remote)
        {
            return remote.ParentIdentifier == projectIdentifier ? storage.Files.RootFolder : storage.Files.Get(remote.ParentIdentifier);
        }

        private string ParentIdentifier(LocalFile file)
        {
            if (file.EmbeddedInTodoId.HasValue)
            {
                return EmbeddedPrefix + storage.Todos.Get(file.EmbeddedInTodoId.Value).Identifier;
            }

            var parent = file.ParentFolder;
            return parent.IsRootFolder ? projectIdentifier : parent.Identifier;
        }

        private void PullFile(RemoteFile remote, LocalFile local, LocalFile parent, Action<SynchronizationException> onError)
        {
            if (local == null)
            {
                if (remote.IsDeleted)
                {
                    return;
                }

                local = storage.Files.Add(new LocalFile
                {
                    Identifier = remote.Identifier,
                    Type = remote.Type,
                    Name = remote.Name,
                    ParentId = parent.Id,
                    SyncedName = remote.Name,
                    SyncedParentId = parent.Id
                });
                if (local.IsFolder)
                {
                    Directory.CreateDirectory(local.GetContentPath());
                }
            }
            else if (remote.IsDeleted)
            {
                if (local.IsModified || local.ContentChanged)
                {
                    onError?.Invoke(new SynchronizationException($"{local.Name} was deleted in the service and changed locally.", local));
                    return;
                }

                if (!local.IsDeleted && (local.IsFolder ? Directory.Exists(local.GetContentPath()) : File.Exists(local.GetContentPath())))
                {
                    if (local.IsFolder)
                    {
                        Directory.Delete(local.GetContentPath(), true);
                    }
                    else
                    {
                        File.Delete(local.GetContentPath());
                    }
                }
                local.IsDeleted = true;
                local.MarkedForRemoval = false;
                return;
            }
            else if (local.IsModified)
            {
                if (remote.Name != local.SyncedName || parent.Id != local.SyncedParentId)
                {
                    onError?.Invoke(new SynchronizationException($"{local.Name} was renamed or moved both locally and in the service.", local));
                }
            }
            else if (remote.Name != local.Name || parent.Id != local.ParentId)
            {
                var source = local.GetContentPath();
                local.Name = remote.Name;
                local.ParentId = parent.Id;
                var target = local.GetContentPath();
                if (local.IsFolder ? Directory.Exists(source) : File.Exists(source))
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                    if (local.IsFolder)
                    {
                        Directory.Move(source, target);
                    }
                    else
                    {
                        File.Move(source, target);
                    }
                }
                local.SyncedName = remote.Name;
                local.SyncedParentId = parent.Id;
            }

            local.IsDeleted = false;
            local.Version = remote.Version;
            if (local.ContentChanged && remote.Version > local.SyncedVersion)
            {
                onError?.Invoke(new SynchronizationException($"{local.Name} changed both locally and in the service.", local));
            }
            AddVersions(local, remote);
        }

        private LocalFile PullEmbeddedFile(RemoteFile remote, Todo todo)
        {
            if (remote == null)
            {
                return null;
            }

            var file = storage.Files.Add(new LocalFile { Identifier = remote.Identifier, Type = LocalFile.FileType, Name = remote.Name, EmbeddedInTodoId = todo.Id, Version = remote.Version });
            DownloadVersion(remote.Identifier, remote.Version, file.GetContentPath(), null, null, CancellationToken.None);
            file.SyncedVersion = remote.Version;
            file.Hash = LocalFile.ComputeHash(file.GetContentPath());
            file.Size = remote.Size;
            AddVersions(file, remote);
            return file;
        }

        private void AddVersions(LocalFile file, RemoteFile remote)
        {
            foreach (var version in remote.Versions)
            {
                if (!storage.FileVersions.Any(v => v.FileId == file.Id && v.Version == version.Version))
                {
                    storage.FileVersions.Add(new FileVersion
                    {
                        Identifier = remote.Identifier,
                        FileId = file.Id,
                        Version = version.Version,
                        Revision = (int)version.Version,
                        Name = version.Name,
                        Hash = version.Hash,
                        Size = version.Size,
                        Created = version.Created,
                        Modified = version.Created
                    });
                }
            }
        }

        private void Upload(LocalFile file, RemoteFile remote, Action<int> progress, CancellationToken cancellationToken)
        {
            var version = remote.Version + 1;
            var source = file.GetContentPath();
            var target = folder.ContentPath(Path("content", remote.Identifier, version.ToString()));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            Copy(source, target, 81920, progress, cancellationToken);
            remote.Version = version;
            remote.Hash = LocalFile.ComputeHash(source);
            remote.Size = new FileInfo(source).Length;
            remote.Versions.Add(new RemoteVersion { Version = version, Name = file.Name, Hash = remote.Hash, Size = remote.Size, Created = DateTimeOffset.UtcNow });

            file.Version = version;
            file.SyncedVersion = version;
            file.ContentChanged = false;
            file.Hash = remote.Hash;
            file.Size = remote.Size;
            AddVersions(file, remote);
            var kept = storage.FileVersions.First(v => v.FileId == file.Id && v.Version == version).GetContentPath();
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(kept));
            File.Copy(source, kept, true);
        }
    }
}
