using Fusion;

namespace Seltevel
{
    /// <summary>
    /// The program's name and version, and the way to send feedback.
    /// </summary>
    public class AppAboutViewModel : WindowViewModel
    {
        public string ApplicationName => Properties.Resources.ApplicationName;

        /// <summary>
        /// The assembly version has four parts: major.minor.build.revision.
        /// </summary>
        public string Version => typeof(AppAboutViewModel).Assembly.GetName().Version.ToString();

        [CommandHandler]
        public void SendFeedback(object parameter)
        {
            // Opens the view AppMain publishes as "Seltevel.Feedback".
            Host.UI.ShowDialog("Seltevel.Feedback");
        }
    }
}
