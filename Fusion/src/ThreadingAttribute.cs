using System;

namespace Fusion
{
    /// <summary>
    /// Documents the threads from which a member can be used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class ThreadingAttribute : Attribute
    {
        /// <summary>
        /// Free text for readers; this attribute enforces nothing.
        /// </summary>
        public ThreadingAttribute(string documentation)
        {
            Documentation = documentation;
        }

        public string Documentation { get; }
    }
}
