using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ConnectAPI
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the paths that failed to delete, so an empty list means that all content is gone
        /// or was never there.
        /// </summary>
        public static List<string> TryRemoveAllContent(this LocalFile localFile)
        {
            List<string> list = new List<string>();
            var contentPathList = localFile.Versions.Select(version => version.GetContentPath()).ToList();
            var potentialCloudCompareMetadataFile = localFile.GetContentPath();
            // The file's own content path is added only if no version already uses it, so each
            // path is tried once.
            if (!contentPathList.Contains(potentialCloudCompareMetadataFile))
                contentPathList.Add(potentialCloudCompareMetadataFile);
            foreach (var contentPath in contentPathList)
            {
                if (!TryDeleteFile(contentPath))
                {
                    list.Add(contentPath);
                }
            }
            return list;
        }

        private static bool TryDeleteFile(string filePath)
        {
            // A file that is already missing counts as deleted.
            if (!File.Exists(filePath))
            {
                return true;
            }
            try
            {
                // Setting attributes to Normal clears read-only, which would otherwise make
                // File.Delete fail.
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
                return true;
            }
            catch (IOException)
            {
                // Only IOException is turned into a false result; other exceptions reach the
                // caller.
                return false;
            }
        }

        public static string GetJobDescription(this Todo todo)
        {
            if (todo == null)
                return string.Empty;
            // Exact, case-sensitive match: the text "Job assignment" gives "", and any other text
            // is returned as it is.
            if (!todo.Text.Equals("Job assignment"))
                return todo.Text;

            return string.Empty;
        }
    }
}
