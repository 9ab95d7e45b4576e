// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Connect.Data.Models;

namespace Brimeto.Connect.Data
{
    /// <summary>
    /// The files and entities linked to todos, and the files embedded in them.
    /// </summary>
    public class AttachmentStore
    {
        private readonly Storage storage;

        internal AttachmentStore(Storage storage)
        {
            this.storage = storage;
        }

        public void Link(Todo todo, LocalFile file)
        {
            AddLink(todo, file.Id, true, file.Name);
        }

        public void Link(Todo todo, EntityDescriptor entity)
        {
            AddLink(todo, entity.Id, false, entity.Name);
        }

        public void Unlink(Todo todo, LocalFile file)
        {
            RemoveLink(todo, file.Id, true);
        }

        public void Unlink(Todo todo, EntityDescriptor entity)
        {
            RemoveLink(todo, entity.Id, false);
        }

        /// <summary>
        /// Describes the files linked to or embedded in the todo.
        /// </summary>
        public IEnumerable<EntityDescriptor> GetTargets<T>(Todo todo) where T : LocalFile
        {
            List<long> ids;
            lock (storage.Data)
            {
                ids = storage.Data.Links.Where(l => l.TodoId == todo.Id && l.IsFile).Select(l => l.TargetId).ToList();
            }
            return ids.Select(id => storage.Files.Get(id)).OfType<T>()
                .Select(f => new EntityDescriptor { Id = f.Id, Name = f.Name, IsDeleted = f.IsDeleted || f.MarkedForRemoval })
                .ToList();
        }

        public Task<LocalFile> EmbedFileAsync(Todo todo, string name, Stream content)
        {
            return EmbedFileAsync(todo.Id, name, content);
        }

        /// <summary>
        /// Adds a file that belongs to the todo alone, outside the project's folders.
        /// </summary>
        public async Task<LocalFile> EmbedFileAsync(long todoId, string name, Stream content)
        {
            var todo = storage.Todos.Get(todoId);
            var file = storage.Files.Add(new LocalFile { Type = LocalFile.FileType, Name = name, EmbeddedInTodoId = todoId, IsModified = true });
            await file.UpdateFileAsync(content).ConfigureAwait(false);
            Link(todo, file);
            return file;
        }

        private void AddLink(Todo todo, long targetId, bool isFile, string name)
        {
            lock (storage.Data)
            {
                if (!storage.Data.Links.Any(l => l.TodoId == todo.Id && l.TargetId == targetId && l.IsFile == isFile))
                {
                    storage.Data.Links.Add(new AttachmentLink { TodoId = todo.Id, TargetId = targetId, IsFile = isFile, Name = name });
                    todo.IsModified = true;
                }
            }
            storage.Save();
        }

        private void RemoveLink(Todo todo, long targetId, bool isFile)
        {
            lock (storage.Data)
            {
                if (storage.Data.Links.RemoveAll(l => l.TodoId == todo.Id && l.TargetId == targetId && l.IsFile == isFile) > 0)
                {
                    todo.IsModified = true;
                }
            }
            storage.Save();
        }
    }
}
