using JetBrains.Annotations;

namespace Fusion
{
    /// <summary>
    /// Provides an interface for objects that provide help functionality.
    /// </summary>
    /// <seealso cref="IHostUI.Help"/>
    public interface IHelpProvider
    {
        /// <summary>
        /// Requests help from the provider.
        /// </summary>
        /// <param name="topic">The topic.</param>
        [Threading("This method can be used only from the UI thread.")]
        void RequestHelp(string topic);
    }
}
