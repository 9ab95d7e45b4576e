// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.Connect.Data.Models;
using Newtonsoft.Json;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// The local store of one project, kept in the .storage file of the project's folder. Every store opened on a folder
    /// in this process shares the same entities, and each change is written at once.
    /// </summary>
    public class Storage : IStorage, IDisposable
    {
        internal const string FileName = ".storage";

        private static readonly Dictionary<string, StorageData> Open = new Dictionary<string, StorageData>(StringComparer.OrdinalIgnoreCase);
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, Formatting = Formatting.Indented };
        private readonly TextWriter log;

        public Storage(string path)
            : this(path, null)
        {
        }

        /// <param name="path">The project's folder.</param>
        /// <param name="log">Where the store writes what it synchronises; null for nowhere.</param>
        public Storage(string path, TextWriter log)
            : this(path, Load(path), log)
        {
        }

        private Storage(string path, StorageData data, TextWriter log)
        {
            Folder = Path.GetFullPath(path);
            Data = data;
            this.log = log;
            Files = new FileStore(this);
            FileVersions = new EntityStore<FileVersion>(this, d => d.FileVersions);
            Persons = new PersonStore(this);
            Groups = new GroupStore(this);
            Todos = new TodoStore(this);
            Comments = new CommentStore(this);
            Thumbnails = new ThumbnailStore(this);
            Attachments = new AttachmentStore(this);
            Project = new ProjectStore(this);
        }

        public string Folder { get; }

        public string CurrentUserIdentifier => Data.CurrentUserIdentifier;

        public FileStore Files { get; }

        public EntityStore<FileVersion> FileVersions { get; }

        public PersonStore Persons { get; }

        public GroupStore Groups { get; }

        public TodoStore Todos { get; }

        public CommentStore Comments { get; }

        public ThumbnailStore Thumbnails { get; }

        public AttachmentStore Attachments { get; }

        public ProjectStore Project { get; }

        internal StorageData Data { get; }

        public static bool Exists(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(Path.Combine(path, FileName));
        }

        /// <summary>
        /// Creates the store of a new project in the folder, with the user as its first member and an empty root folder.
        /// </summary>
        public static Storage Create(string path, Person currentUser, Project project)
        {
            var folder = Path.GetFullPath(path);
            Directory.CreateDirectory(folder);
            var data = new StorageData { CurrentUserIdentifier = currentUser.Identifier, Project = project };
            lock (Open)
            {
                Open[folder] = data;
            }

            var storage = new Storage(folder, data, null);
            project.Id = storage.NextId();
            project.Created = project.Created == default(DateTimeOffset) ? DateTimeOffset.UtcNow : project.Created;
            project.CreatedBy = project.CreatedBy ?? currentUser;
            currentUser.Status = currentUser.Status ?? "ACTIVE";
            storage.Persons.Add(currentUser);
            storage.Files.Add(new LocalFile { Type = LocalFile.FolderType, Name = string.Empty, IsRoot = true, Identifier = project.Identifier });
            storage.Save();
            return storage;
        }

        public EntityState GetState(Entity entity)
        {
            if (entity == null || (entity.Storage != null && entity.Storage.Data != Data))
            {
                return EntityState.Unknown;
            }

            var file = entity as LocalFile;
            if (entity.IsDeleted)
            {
                return EntityState.Removed;
            }

            if (file != null && file.MarkedForRemoval)
            {
                return EntityState.Deleted;
            }

            if (file != null && file.ContentChanged && file.Version > file.SyncedVersion)
            {
                return EntityState.DeSynchronized;
            }

            return entity.Identifier == null || entity.IsModified || (file != null && file.ContentChanged)
                ? EntityState.Modified
                : EntityState.Synchronized;
        }

        public EntityState GetState(long id)
        {
            return GetState(Files.Get(id) ?? (Entity)Todos.Get(id));
        }

        public IDictionary<string, string> GetProperties(Entity entity)
        {
            lock (Data)
            {
                return Data.Properties.TryGetValue(Key(entity), out var properties)
                    ? new Dictionary<string, string>(properties)
                    : new Dictionary<string, string>();
            }
        }

        public IDictionary<string, string> GetProperties<T>(T entity) where T : Entity
        {
            return GetProperties((Entity)entity);
        }

        public void SetProperty(Entity entity, string key, string value)
        {
            lock (Data)
            {
                if (!Data.Properties.TryGetValue(Key(entity), out var properties))
                {
                    properties = new Dictionary<string, string>();
                    Data.Properties[Key(entity)] = properties;
                }
                properties[key] = value;
            }
            Save();
        }

        public bool TryGetProperty(Entity entity, string key, out string value)
        {
            value = null;
            lock (Data)
            {
                return Data.Properties.TryGetValue(Key(entity), out var properties) && properties.TryGetValue(key, out value);
            }
        }

        public bool TryGetProperty<T>(T entity, string key, out string value) where T : Entity
        {
            return TryGetProperty((Entity)entity, key, out value);
        }

        public void RemoveProperty(Entity entity, string key)
        {
            lock (Data)
            {
                if (Data.Properties.TryGetValue(Key(entity), out var properties))
                {
                    properties.Remove(key);
                }
            }
            Save();
        }

        /// <summary>
        /// Empties the store of the entities the service holds, so that the next pull brings them anew; without
        /// <see cref="ClearOptions.IgnoreConflicts"/> the entities with local changes stay.
        /// </summary>
        public void Clear(ClearOptions options)
        {
            lock (Data)
            {
                bool Keep(Entity e) => options != ClearOptions.IgnoreConflicts && GetState(e) != EntityState.Synchronized;
                Data.Files.RemoveAll(f => !f.IsRoot && !Keep(f));
                Data.FileVersions.Clear();
                Data.Todos.RemoveAll(t => !Keep(t));
                Data.Comments.RemoveAll(c => !Keep(c));
                Data.Links.RemoveAll(l => Data.Todos.All(t => t.Id != l.TodoId));
                Data.Groups.Clear();
                Data.Persons.RemoveAll(p => p.Identifier != Data.CurrentUserIdentifier);
                Data.Thumbnails.Clear();
            }
            Save();
        }

        public void Dispose()
        {
            Save();
        }

        internal long NextId()
        {
            lock (Data)
            {
                return Data.NextId++;
            }
        }

        internal void Log(string message)
        {
            log?.WriteLine(message);
        }

        internal void Save()
        {
            lock (Data)
            {
                var json = JsonConvert.SerializeObject(Data, JsonSettings);
                var target = Path.Combine(Folder, FileName);
                File.WriteAllText(target + ".tmp", json);
                if (File.Exists(target))
                {
                    File.Replace(target + ".tmp", target, null);
                }
                else
                {
                    File.Move(target + ".tmp", target);
                }
            }
        }

        private static string Key(Entity entity)
        {
            return entity.GetType().Name + ":" + entity.Id;
        }

        private static StorageData Load(string path)
        {
            var folder = Path.GetFullPath(path);
            var file = Path.Combine(folder, FileName);
            lock (Open)
            {
                if (!File.Exists(file))
                {
                    Open.Remove(folder);
                    throw new FileNotFoundException("The folder holds no project store.", file);
                }

                if (!Open.TryGetValue(folder, out var data))
                {
                    data = JsonConvert.DeserializeObject<StorageData>(File.ReadAllText(file), JsonSettings);
                    if (data.Version != StorageData.CurrentVersion)
                    {
                        throw new VersionMismatchException($"The store at {folder} has version {data.Version}; this library reads version {StorageData.CurrentVersion}.");
                    }
                    Open[folder] = data;
                }
                return data;
            }
        }
    }
}
