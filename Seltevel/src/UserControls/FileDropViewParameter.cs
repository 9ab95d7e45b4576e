using System;
using Fusion;

namespace Seltevel.UserControls
{
    /// <summary>
    /// What a "Seltevel.FileDropView" shows and whom it tells when its file changes.
    /// </summary>
    public class FileDropViewParameter
    {
        public string Caption { get; set; }

        public string InitialFolder { get; set; }

        public FileType[] FileTypes { get; set; }

        public string FilePath { get; set; }

        public event Action<string> FileChanged;

        /// <summary>
        /// FilePath is set before the event fires, so handlers see the new path; null clears the
        /// file.
        /// </summary>
        public void RaiseFileChanged(string filePath)
        {
            FilePath = filePath;
            FileChanged?.Invoke(filePath);
        }
    }
}
