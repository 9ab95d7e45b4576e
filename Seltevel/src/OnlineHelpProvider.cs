using System.Diagnostics;
using Fusion;
using Seltevel.Common;

namespace Seltevel
{
    /// <summary>
    /// Opens the online help page of a topic in the browser.
    /// </summary>
    public class OnlineHelpProvider : IHelpProvider
    {
        public void RequestHelp(string topic)
        {
            // The trimmed slash keeps exactly one "/" between base and topic; a null or empty
            // topic opens Default.htm.
            Process.Start(Config.OnlineHelp.TrimEnd('/') + "/" + (string.IsNullOrEmpty(topic) ? "Default.htm" : topic));
        }
    }
}
