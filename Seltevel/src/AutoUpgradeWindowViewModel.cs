using AutoUpdaterDotNET;
using Fusion;

namespace Seltevel
{
    /// <summary>
    /// Tells the user that the update feed offers a newer version of the program.
    /// </summary>
    public class AutoUpgradeWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// The update details AutoUpdater.NET reported, for the window to show.
        /// </summary>
        public UpdateInfoEventArgs UpdateInfoEventArgs { get; set; }
    }
}
