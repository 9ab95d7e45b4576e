/*
 * Signs the user in with an interactive token request, then fetches the user's Connect profile and
 * licenses. Each result goes to the host through Host.Invoke, with the private delegate types
 * giving the call signatures. The host can call the published methods to refresh the token, sign
 * out, or clear the cache at exit. Initialize starts a sign-in without waiting for it when the
 * token cache already holds an item. Message carries the text shown after a failed sign-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Brimeto.Connect.Client;
using Brimeto.Connect.Client.Models;
using Brimeto.Identity;
using Fusion;
using Seltevel.Common;
using AuthenticationResult = Brimeto.Identity.AuthenticationResult;

namespace Seltevel
{
    /// <summary>
    /// Signs the user in through the sign-in service and the Connect service, keeps the session fresh and signs out.
    /// </summary>
    public class LoginViewModel : ViewModel
    {
        /// <summary>
        /// These delegate types only describe the signatures of the host calls made through
        /// Host.Invoke; none is constructed in this class.
        /// </summary>
        private delegate void Login_TIDAuthenticated(AuthenticationResult tidAuthResult);
        /// <summary>
        /// SignIn passes a null token, user and licenses with offline true when the services can't
        /// be reached. It sets isProxyError true only when a proxy demanded authentication.
        /// </summary>
        private delegate Task<bool> Login_UserAuthenticated(AuthenticationResult tidAuthResult, BrimetoConnectUser user, IEnumerable<License> connectLicenses, bool offline, bool isProxyError);
        private delegate void Seltevel_UserSignedOut();

        private readonly ILogger log;
        private readonly AuthenticationContext authenticationContext;
        private readonly IBrimetoConnectClient connectClient;
        private string message;

        public LoginViewModel(ILogger logger, AuthenticationContext authenticationContext, IBrimetoConnectClient connectClient)
        {
            log = logger;
            this.authenticationContext = authenticationContext;
            this.connectClient = connectClient;
        }

        /// <summary>
        /// Gets or sets whether the session is kept when the program exits.
        /// </summary>
        public bool RememberMe { get; set; } = true;

        public string Message
        {
            get { return message; }
            private set { SetValue(ref message, value); }
        }

        [CommandHandler]
        public async Task SignIn(object parameter)
        {
            // Clears the text of an earlier failure so that a retry starts with no message.
            Message = null;
            try
            {
                var tidAuthResult = await authenticationContext.AcquireTokenAsync(new InteractiveAuthenticationRequest());
                // The host gets the identity token before the Connect calls run, so it has been
                // told even if those calls then fail.
                await Host.Invoke<Login_TIDAuthenticated>(m => m(tidAuthResult));

                var profile = await connectClient.GetProfileAsync(tidAuthResult.UserInfo.UniqueId);
                // Licenses are read through the IUsersController side of the same client, so the
                // client object must also implement that interface.
                var licenses = await ((IUsersController)connectClient).GetLicensesAsync();
                // The host's bool result is not used here. On success both the offline flag and
                // the proxy flag are false.
                await Host.Invoke<Login_UserAuthenticated, bool>(m => m(tidAuthResult, new BrimetoConnectUser { UserId = profile.Identifier }, licenses, false, false));
            }
            catch (HttpRequestException ex)
            {
                log.Error("Sign-in could not reach the services", ex);
                // This is true only when the inner WebException carries an HTTP response with
                // status 407; any other network failure gives false.
                var isProxyError = (ex.InnerException as WebException)?.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
                Message = "Sign-in failed: the services cannot be reached.";
                // A network failure still reports to the host, as offline with no token, user or
                // licenses. Other failures below do not.
                await Host.Invoke<Login_UserAuthenticated, bool>(m => m(null, null, null, true, isProxyError));
            }
            catch (Exception ex)
            {
                log.Error("Sign-in failed", ex);
                // Any other failure only logs and sets the message; the host is not called.
                Message = "Sign-in failed. Please try again.";
            }
        }

        /// <summary>
        /// Renews the session with the cached refresh token; null when there is none or it is refused.
        /// </summary>
        [PublishedMethod]
        public async Task<AuthenticationResult> RefreshLogin()
        {
            // Only the first cached item is used. A null or empty cache returns null without a
            // service call.
            var cached = authenticationContext.TokenCache?.ReadItems().FirstOrDefault();
            if (cached == null)
            {
                return null;
            }

            try
            {
                // Only AuthenticationException is turned into null; any other exception reaches
                // the caller.
                return await authenticationContext.AcquireTokenByRefreshTokenAsync(cached.RefreshToken);
            }
            catch (AuthenticationException ex)
            {
                log.Error("The login session could not be refreshed", ex);
                return null;
            }
        }

        [PublishedMethod]
        public Task SignOut()
        {
            // The cache is cleared before the host is told, so a later Initialize or RefreshLogin
            // finds nothing to reuse.
            authenticationContext.TokenCache?.Clear();
            return Host.Invoke<Seltevel_UserSignedOut>(m => m());
        }

        /// <summary>
        /// Called as the program exits: a session the user did not ask to keep is dropped.
        /// </summary>
        [PublishedMethod]
        public Task HandleDoRemember()
        {
            if (!RememberMe)
            {
                authenticationContext.TokenCache?.Clear();
            }
            // There is nothing to await, so this returns an already completed task.
            return Task.FromResult(0);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Comparing with true folds a null cache, whose result is null, into false.
            if (authenticationContext.TokenCache?.ReadItems().Any() == true)
            {
                // Initialize cannot await, so the task runs unobserved and its errors go to
                // LogErrors in the continuation instead of being thrown.
                SignIn(null).ContinueWith(t => t.LogErrors(log, "Automatic sign-in failed"));
            }
        }
    }
}
