using System;

namespace Fusion
{
    /// <summary>
    /// Names a resource dictionary of localized texts, relative to the assembly of the app or feature it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class LocalizedResourcesAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple lets one class name a separate dictionary for each culture.
        /// </summary>
        public LocalizedResourcesAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Gets or sets the culture of the texts; without one the dictionary serves every culture.
        /// </summary>
        public string Culture { get; set; }
    }
}
