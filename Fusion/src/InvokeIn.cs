using System;

namespace Fusion
{
    /// <summary>
    /// Determines the thread in which a published method is invoked.
    /// </summary>
    [Flags]
    public enum InvokeIn
    {
        /// <summary>
        /// The host's domain logic thread, which is the UI thread of the application.
        /// </summary>
        Host = 0,
        /// <summary>
        /// These aliases share the value 0, so they act exactly as Host. Because it is 0,
        /// HasFlag(Host) is true for every value.
        /// </summary>
        Seltevel = Host,
        Primary = Host,
        Desktop = Host,

        /// <summary>
        /// The UI thread.
        /// </summary>
        UI = 1,
        /// <summary>
        /// These aliases all equal UI; the names ending in Async run no differently.
        /// </summary>
        Ui = UI,
        UIThread = UI,
        UIThreadAsync = UI,
        WPFThread = UI,
        MainThread = UI,
        WindowUiContext = UI,

        /// <summary>
        /// A thread pool thread.
        /// </summary>
        Background = 2,
        BackgroundThread = Background,
        TheadPool = Background,

        /// <summary>
        /// The thread of the caller.
        /// </summary>
        Attached = 4
    }
}
