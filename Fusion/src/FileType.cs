namespace Fusion
{
    /// <summary>
    /// A kind of file offered by the file pickers.
    /// </summary>
    public class FileType
    {
        public FileType(string description, params string[] extensions)
        {
            Description = description;
            // Empty when no extensions are given; the array is kept as passed.
            Extensions = extensions;
        }

        public string Description { get; }

        /// <summary>
        /// Gets the extensions, without the leading dot.
        /// </summary>
        public string[] Extensions { get; }
    }
}
