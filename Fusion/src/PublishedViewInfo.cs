using System;
using System.Reflection;

namespace Fusion
{
    /// <summary>
    /// A view published by a <see cref="PublishedViewAttribute"/> method of the app or a feature.
    /// </summary>
    public sealed class PublishedViewInfo
    {
        /// <summary>
        /// The attribute values are copied when the object is built, so later changes to the
        /// attribute do not show here.
        /// </summary>
        public PublishedViewInfo(PublishedViewAttribute attribute, object publisher, MethodInfo method)
        {
            ViewName = attribute.Name;
            ViewType = attribute.ViewType;
            Documentation = attribute.Documentation;
            Publisher = publisher;
            Method = method;
        }

        public string ViewName { get; }

        /// <summary>
        /// Gets the view type the attribute names; null when the view is found by the view model's name.
        /// </summary>
        public Type ViewType { get; }

        public string Documentation { get; }

        public object Publisher { get; }

        /// <summary>
        /// Host.CreateViewModel calls this method on Publisher with exactly one argument, the view
        /// parameter.
        /// </summary>
        public MethodInfo Method { get; }

        /// <summary>
        /// Gets a metadata value of the view. The views of this host carry no metadata, so this is the default value.
        /// </summary>
        public T GetMetadata<T>(string key, T defaultValue)
        {
            return defaultValue;
        }
    }
}
