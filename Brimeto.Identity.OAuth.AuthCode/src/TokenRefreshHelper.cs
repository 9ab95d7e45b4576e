/*
 * Refreshes tokens through the authentication context so that, within one instance, a caller
 * arriving while a refresh is running waits for it and returns its result instead of starting
 * another. The volatile isTokenRefreshing flag marks a refresh in progress. The
 * authenticationResult field holds the latest result, which is handed to waiting callers.
 */
using System;
using System.Threading.Tasks;

namespace Brimeto.Identity.OAuth.AuthCode
{
    internal class TokenRefreshHelper
    {
        private readonly AuthenticationContext authContext;
        private volatile bool isTokenRefreshing;
        private AuthenticationResult authenticationResult;

        public TokenRefreshHelper(AuthenticationContext authContext)
        {
            this.authContext = authContext;
        }

        public async Task<AuthenticationResult> RefreshTokenAsync(string refreshToken)
        {
            if (this.isTokenRefreshing)
            {
                if (await this.PollUntilTokenRefreshedAsync().ConfigureAwait(false))
                {
                    return this.authenticationResult;
                }
                else
                {
                    isTokenRefreshing = false;
                    throw new AuthenticationException("Unable to refresh the token.");
                }
            }

            try
            {
                isTokenRefreshing = true;
                this.authenticationResult = await this.authContext.AcquireTokenByRefreshTokenAsync(refreshToken).ConfigureAwait(false);
                this.isTokenRefreshing = false;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The flag is cleared in finally so a failed acquisition does not leave later
                // callers polling.
                this.isTokenRefreshing = false;
            }
            return this.authenticationResult;
        }

        private async Task<bool> PollUntilTokenRefreshedAsync(System.Threading.CancellationToken cancel = default(System.Threading.CancellationToken))
        {
            var counter = 0;
            var result = false;
            while (this.isTokenRefreshing)
            {
                counter++;
                // The counter rises before each one-second delay and the loop breaks once it
                // passes 15, so a caller waits at most 16 seconds.
                await Task.Delay(1000, cancel).ConfigureAwait(false);
                if (counter > 15)
                {
                    break;
                }
            }

            if (!this.isTokenRefreshing)
            {
                result = true;
            }
            // The flag is cleared even after a timeout, so the next call starts its own refresh.
            this.isTokenRefreshing = false;

            return result;
        }
    }
}
