using System;

namespace Fusion
{
    /// <summary>
    /// Names a resource dictionary of styles and icons, relative to the assembly of the app or feature it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ThemeResourcesAttribute : Attribute
    {
        /// <summary>
        /// A class can carry several of these, one per dictionary.
        /// </summary>
        public ThemeResourcesAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
