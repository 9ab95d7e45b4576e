/*
 * Dialog view model with a bound title and name; the save command closes the window, passing the
 * entered name to Close.
 */
using Fusion;

namespace Seltevel.Jobs
{
    public class NameViewModel : WindowViewModel
    {
        public string TitleText { get; set; }

        public string TemplateName { get; set; }

        [CommandHandler]
        public void SaveAndClose(object parameter)
        {
            Window.Close(TemplateName);
        }
    }
}
