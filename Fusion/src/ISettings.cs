using System.Collections.Generic;

namespace Fusion
{
    /// <summary>
    /// The application settings, kept across sessions.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Gets or sets a setting; null when it is not set, and setting null removes it.
        /// </summary>
        string this[string key] { get; set; }

        /// <summary>
        /// Gets the keys of the settings, to enumerate them through the indexer.
        /// </summary>
        IEnumerable<string> Keys { get; }
    }
}
