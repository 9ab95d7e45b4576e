/*
 * Keeps string values by key in memory, loading them once from an XML file at construction and
 * saving them whole after every change. One lock guards reads, writes and the file write, so a
 * setter holds the lock while the file is written.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Fusion.Services
{
    /// <summary>
    /// String values by key, kept in an XML file and written on each change.
    /// </summary>
    public class KeyValueStore : ISettings, IKeyValueStore, IRecovery
    {
        private readonly string path;
        private readonly Dictionary<string, string> values;
        private readonly object sync = new object();

        public KeyValueStore(string path)
        {
            this.path = path;
            // A missing file gives an empty store. Each Value element gives one entry keyed by its
            // Key attribute, and two elements with the same key make ToDictionary throw.
            values = File.Exists(path)
                ? XDocument.Load(path).Root.Elements("Value").ToDictionary(e => (string)e.Attribute("Key"), e => e.Value)
                : new Dictionary<string, string>();
        }

        public string this[string key]
        {
            get
            {
                lock (sync)
                {
                    return values.TryGetValue(key, out var value) ? value : null;
                }
            }
            set
            {
                lock (sync)
                {
                    // Assigning null removes the key, so reading it afterwards gives null, the
                    // same as for a key that was never set.
                    if (value == null)
                    {
                        values.Remove(key);
                    }
                    else
                    {
                        values[key] = value;
                    }
                    // Creates the folder if needed, since the first save may come before the
                    // folder exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    new XDocument(new XElement("Values", values.Select(v => new XElement("Value", new XAttribute("Key", v.Key), v.Value)))).Save(path);
                }
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                lock (sync)
                {
                    return values.Keys.ToArray();
                }
            }
        }
    }
}
