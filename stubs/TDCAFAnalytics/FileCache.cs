// Stand-in for the TDCAFAnalytics library: events are kept in a local file cache; the upload service cannot be had, so nothing is sent.
using System;
using System.IO;
using Newtonsoft.Json;
using TDCAFAnalytics.Interface;

namespace TDCAFAnalytics
{
    /// <summary>
    /// Keeps the events, one JSON line each, in a file under the program's data folder (or under the temp folder).
    /// </summary>
    public class FileCache
    {
        private readonly object sync = new object();

        public FileCache(bool useTempFolder)
        {
            var root = useTempFolder
                ? Path.GetTempPath()
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName);
            FilePath = Path.Combine(root, "AnalyticsCache", Guid.NewGuid().ToString("N") + ".jsonl");
        }

        public string FilePath { get; }

        internal void Add(IEvent analyticsEvent)
        {
            var line = JsonConvert.SerializeObject(new { analyticsEvent.EventName, analyticsEvent.GroupName, analyticsEvent.AdditionalProperties, Time = DateTimeOffset.UtcNow });
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, line + Environment.NewLine);
            }
        }
    }
}
