namespace Seltevel.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Checks what the user enters: folders to download into, job folder paths, e-mail lists.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// Characters refused in a job name on top of the ones the file system itself refuses.
        /// </summary>
        private static readonly char[] InvalidJobNameCharacters = { '$', '"', '*', ':', '<', '>', '?', '|' };
        private static readonly char[] PathSeparators = { '\\', '/' };
        private static readonly char[] EmailSeparators = { ',', ';', ' ', '\t', '\r', '\n' };
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Determines whether the program can write into the folder, which exists.
        /// </summary>
        public static bool CheckFolderWritePermission(string folder)
        {
            // A folder that is missing or blank counts as not writable; this method never creates
            // it.
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            {
                return false;
            }

            // Only an actual write shows whether permissions or read-only media block the folder.
            // The random name keeps the probe from colliding with a file already there.
            try
            {
                var probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the text is a path of job folders: names without $"*:&lt;&gt;?| and not "." or "..", separated by \ or /.
        /// The empty path is the project's root.
        /// </summary>
        public static bool JobPathName(string path, CultureInfo culture)
        {
            // Null counts as the root too. A path of only whitespace is not empty and fails below.
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }

            // Separators at either end are dropped, so "/a/b/" is read as "a/b". "a//b" yields an
            // empty name and fails, and "/" alone fails as well.
            return path.Trim(PathSeparators).Split(PathSeparators).All(name =>
                !string.IsNullOrWhiteSpace(name)
                && name.IndexOfAny(InvalidJobNameCharacters) < 0
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != ".."
                && !name.EndsWith(".", false, culture) && !name.EndsWith(" ", false, culture));
        }

        /// <summary>
        /// Determines whether the text is a list of one or more e-mail addresses, separated by commas, semicolons or spaces.
        /// </summary>
        public static bool Emails(string emails, CultureInfo culture)
        {
            var addresses = (emails ?? string.Empty).Split(EmailSeparators, StringSplitOptions.RemoveEmptyEntries);
            return addresses.Any() && addresses.All(address => Email.IsMatch(address.Trim()));
        }
    }
}
