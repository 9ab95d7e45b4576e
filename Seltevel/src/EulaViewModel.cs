using System.Threading.Tasks;
using Fusion;
using Seltevel.ProjectsSync.Interface;

namespace Seltevel
{
    /// <summary>
    /// The licence agreement shown before the first sign-in: accepting records the version accepted; declining closes the program.
    /// </summary>
    public class EulaViewModel : ViewModel
    {
        /// <summary>
        /// Written to user config on Accept. Changing it makes an acceptance recorded earlier
        /// differ from the current version.
        /// </summary>
        public const string EulaVersion = "2.0";

        private delegate void OnEulaShown();

        private readonly IUserConfigHandler userConfig;

        public EulaViewModel(IUserConfigHandler userConfig)
        {
            this.userConfig = userConfig;
        }

        [CommandHandler]
        public Task Accept(object parameter)
        {
            userConfig.UserAcceptedEulaVersion = EulaVersion;
            return Host.Invoke<OnEulaShown>(m => m());
        }

        [CommandHandler]
        public void Decline(object parameter)
        {
            Host.Shutdown();
        }
    }
}
