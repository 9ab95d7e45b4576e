/*
 * Gives each test its own empty folder under the temp folder, writes files into it, and deletes it
 * on dispose.
 */
using System;
using System.IO;

namespace Seltevel.Tests
{
    /// <summary>A fresh folder under the temp folder, deleted with the test.</summary>
    public sealed class TestFolder : IDisposable
    {
        /// <summary>
        /// A new Guid in "N" form (32 hex digits, no hyphens) makes each instance's folder unique.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "seltevel-tests", Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Creates any subfolders named in `name` and overwrites an existing file; the default
        /// content is empty.
        /// </summary>
        public string File(string name, string content = "")
        {
            var path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            // Only `IOException` is swallowed, so a file still in use leaves the folder behind
            // without failing the test; other exceptions propagate.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
