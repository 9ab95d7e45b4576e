/*
 * Send passes the subject and text to the e-mail client, from the signed-in user's address to
 * Config.FeedbackEmail. The window closes only when the client returns a non-null result. A null
 * result, or an exception (which is logged), leaves the window open and shows an apology dialog.
 */
using System;
using System.Threading.Tasks;
using Fusion;
using Seltevel.Common;
using Seltevel.OtherAPIs;

namespace Seltevel
{
    /// <summary>
    /// Sends the user's feedback by e-mail to the program's makers.
    /// </summary>
    public class FeedbackWindowViewModel : WindowViewModel
    {
        private readonly ILogger log;
        private readonly IApplicationState applicationState;
        private readonly IEmailClient emailClient;

        public FeedbackWindowViewModel(ILogger logger, IApplicationState applicationState, IEmailClient emailClient)
        {
            log = logger;
            this.applicationState = applicationState;
            this.emailClient = emailClient;
        }

        public string Subject { get; set; }

        public string Text { get; set; }

        [CommandHandler]
        public async Task Send(object parameter)
        {
            try
            {
                // With no signed-in user, the sender address is null. The subject gets a fixed
                // prefix.
                if (await emailClient.SendEmail(applicationState.CurrentTIDUser?.Email, Config.FeedbackEmail, "ElsaTia feedback: " + Subject, Text) != null)
                {
                    Window.Close(true);
                    return;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to send feedback", ex);
            }

            // This is reached after a null result or a caught exception.
            Host.UI.ShowMessageDialog("Sorry, your feedback could not be sent. Please try again later.", "Feedback", "Geometry.Alert");
        }
    }
}
