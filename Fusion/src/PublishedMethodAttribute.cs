using System;

namespace Fusion
{
    /// <summary>
    /// Marks a method of the app, a feature, a view model or a service that <see cref="IHost.Invoke{TPublishedMethodDelegate}(Action{TPublishedMethodDelegate})"/>
    /// reaches by the name of the delegate type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PublishedMethodAttribute : Attribute
    {
        public PublishedMethodAttribute()
        {
        }

        /// <summary>
        /// With the parameterless constructor, InvokeIn stays Host (0).
        /// </summary>
        public PublishedMethodAttribute(InvokeIn invokeIn)
        {
            InvokeIn = invokeIn;
        }

        public InvokeIn InvokeIn { get; set; }

        /// <summary>
        /// A description of the method, read from the attribute.
        /// </summary>
        public string Documentation { get; set; }
    }
}
