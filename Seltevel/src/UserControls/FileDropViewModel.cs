using System;
using System.IO;
using System.Linq;
using Fusion;

namespace Seltevel.UserControls
{
    /// <summary>
    /// A file chosen by dropping it or through the file picker, for the file named by its <see cref="FileDropViewParameter"/>.
    /// </summary>
    public class FileDropViewModel : ViewModel
    {
        private FileDropViewParameter viewParam;

        public FileDropViewParameter ViewParam
        {
            get { return viewParam; }
            // FileName and HasFile are derived from ViewParam, so their bindings are refreshed
            // with it.
            set { viewParam = value; RaisePropertyChanged(nameof(ViewParam), nameof(FileName), nameof(HasFile)); }
        }

        public string FileName => Path.GetFileName(ViewParam?.FilePath ?? string.Empty);

        public bool HasFile => !string.IsNullOrEmpty(ViewParam?.FilePath);

        [CommandHandler]
        public void Browse(object parameter)
        {
            var files = Host.UI.ShowOpenFilePickerDialog(ViewParam.Caption, ViewParam.InitialFolder, false, ViewParam.FileTypes);
            if (files.Length > 0)
            {
                // Only the first returned path is kept; an empty result leaves the file as it was.
                SetFile(files[0]);
            }
        }

        [CommandHandler]
        public void Clear(object parameter)
        {
            SetFile(null);
        }

        /// <summary>
        /// Takes the first dropped file whose extension is one of the view's file types.
        /// </summary>
        public bool Drop(string[] filePaths)
        {
            // Extensions get one leading dot, so "txt" and ".txt" both match the ".txt" that
            // Path.GetExtension gives.
            var extensions = (ViewParam?.FileTypes ?? new FileType[0]).SelectMany(t => t.Extensions).Select(e => "." + e.TrimStart('.')).ToList();
            // With no file types, any file is taken; a null array gives no file.
            var file = filePaths?.FirstOrDefault(f => extensions.Count == 0 || extensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase));
            if (file != null)
            {
                SetFile(file);
            }
            return file != null;
        }

        private void SetFile(string filePath)
        {
            // The path is stored first, so the refreshed FileName and HasFile read the new one.
            ViewParam.RaiseFileChanged(filePath);
            RaisePropertyChanged(nameof(FileName), nameof(HasFile));
        }
    }
}
