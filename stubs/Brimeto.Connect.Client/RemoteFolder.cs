// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The folder that holds the service's data: regions.json, licenses.json, users/, and projects/&lt;identifier&gt;/.
    /// </summary>
    internal class RemoteFolder
    {
        private static readonly object Sync = new object();

        public RemoteFolder(Uri serviceUri)
        {
            if (serviceUri == null || !serviceUri.IsFile)
            {
                throw new InvalidServiceOperationException("SERVICE_UNAVAILABLE", $"The service {serviceUri} cannot be reached: it is not a folder on this machine.");
            }

            Root = serviceUri.LocalPath;
        }

        public string Root { get; }

        public static string ProjectPath(string projectIdentifier, string name)
        {
            return Path.Combine("projects", projectIdentifier, name);
        }

        /// <summary>
        /// Reads a JSON file of the service; null when it does not exist.
        /// </summary>
        public T Read<T>(string relativePath) where T : class
        {
            var path = Path.Combine(Root, relativePath);
            lock (Sync)
            {
                return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
            }
        }

        public void Write(string relativePath, object value)
        {
            var path = Path.Combine(Root, relativePath);
            lock (Sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
            }
        }

        /// <summary>
        /// Reads, changes and writes a JSON file of the service as one step.
        /// </summary>
        public TResult Update<T, TResult>(string relativePath, Func<T, TResult> change) where T : class, new()
        {
            lock (Sync)
            {
                var value = Read<T>(relativePath) ?? new T();
                var result = change(value);
                Write(relativePath, value);
                return result;
            }
        }

        /// <summary>
        /// Gets a new identifier in the service's own form, which is not the GUID form.
        /// </summary>
        public static string NewIdentifier()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public string ContentPath(string relativePath)
        {
            return Path.Combine(Root, relativePath);
        }

        /// <summary>
        /// Reads the regions of the service; a service without a regions file has one region, northAmerica, served by itself.
        /// </summary>
        public IEnumerable<Region> ReadRegions(Uri serviceUri)
        {
            return Read<List<Region>>("regions.json") ?? new List<Region> { new Region { Location = "northAmerica", ServiceUri = serviceUri } };
        }
    }
}
