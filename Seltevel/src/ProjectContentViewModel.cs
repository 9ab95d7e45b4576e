using System.Threading.Tasks;
using Fusion;

namespace Seltevel
{
    /// <summary>
    /// The project overview: the project's jobs and pipelines, and the way to its setup.
    /// </summary>
    public class ProjectContentViewModel : ViewModel
    {
        /// <summary>
        /// Used only as the type argument to Host.Invoke, so it fixes the signature the invoked
        /// handler is called with.
        /// </summary>
        private delegate Task SeltevelDesktop_ChangeView(SeltevelView view, object parameter);

        [CommandHandler]
        public void ShowProjectSetup(object parameter)
        {
            // Null parameter: the setup view opens with no extra data.
            Host.Invoke<SeltevelDesktop_ChangeView>(m => m(MainWindowViewModel.ProjectSetup, null));
        }
    }
}
