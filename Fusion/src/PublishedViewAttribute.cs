using System;

namespace Fusion
{
    /// <summary>
    /// Marks a method of the app or a feature that creates the view model of the named view from a parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class PublishedViewAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple lets one method publish several views under different names. The name is
        /// what Host.CreateViewModel looks up.
        /// </summary>
        public PublishedViewAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Gets or sets the type of the view; by default the view model's type name less "Model".
        /// </summary>
        public Type ViewType { get; set; }

        public string Documentation { get; set; }
    }
}
