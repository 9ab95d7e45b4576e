/*
 * Attaches a bearer access token to outgoing HTTP requests by asking the shared authentication
 * context for one through an interactive request. When a token is rejected, it refreshes the token
 * using the first refresh token in the context's token cache. SetScope runs at construction and
 * again before every acquisition, so an AuthenticationRequest that a caller swaps in still gets
 * its scope adjusted. Refreshing goes through a TokenRefreshHelper bound to the same context, so a
 * caller that arrives during a running refresh waits for it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Brimeto.Connect.Client;
using Brimeto.Identity.OAuth;

namespace Brimeto.Identity.OAuth.AuthCode
{
    public class AuthCodeCredentialsProvider : ICredentialsProvider
    {
        private readonly AuthenticationContext authContext;
        private readonly TokenRefreshHelper tokenRefreshHelper;
        public AuthCodeCredentialsProvider(AuthenticationContext authContext)
        {
            if (authContext == null)
            {
                throw new ArgumentNullException(nameof(authContext));
            }

            this.authContext = authContext;
            this.SetScope();

            this.tokenRefreshHelper = new TokenRefreshHelper(authContext);
        }

        #region Public properties

        /// <summary>
        /// Callers can set this, and when it is null the next SetScope call replaces it with a new
        /// InteractiveAuthenticationRequest.
        /// </summary>
        public InteractiveAuthenticationRequest AuthenticationRequest { get; set; }

        #endregion

        #region ICredentialsProvider implementation

        public async Task AuthorizeAsync(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            this.SetScope();
            var authenticationResult = await this.authContext.AcquireTokenAsync(this.AuthenticationRequest).ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationResult.AccessToken);

        }

        public async Task InvalidateAndAuthorizeAsync(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // With no cache, or an empty one, there is no refresh token to use, so the request
            // falls back to a full acquisition through AuthorizeAsync.
            var tokenCache = this.authContext.TokenCache;
            if (tokenCache == null)
            {
                await this.AuthorizeAsync(request).ConfigureAwait(false);
                return;
            }

            // Only the first cached item is read, and its refresh token is the one passed to the
            // helper.
            var cachedItem = tokenCache.ReadItems().FirstOrDefault();
            if (cachedItem == null)
            {
                await this.AuthorizeAsync(request).ConfigureAwait(false);
                return;
            }

            // Refresh the token
            var refreshReuslt = await this.tokenRefreshHelper.RefreshTokenAsync(cachedItem.RefreshToken).ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", refreshReuslt.AccessToken);
        }

        #endregion

        #region Private implementation

        private void SetScope()
        {
            if (this.AuthenticationRequest == null)
            {
                this.AuthenticationRequest = new InteractiveAuthenticationRequest();
            }

            // Contains is a substring test, so with a credential name of "api" a scope of "openid
            // api" is left unchanged, while a scope lacking "api" becomes "openid api". This keeps
            // the repeated calls from AuthorizeAsync from rewriting the scope each time.
            if (this.authContext.ClientCredential !=null
                && this.authContext.ClientCredential.Name !=null
                && !this.AuthenticationRequest.Scope.Contains(this.authContext.ClientCredential.Name))
            {
                 this.AuthenticationRequest.Scope = "openid " + string.Join(" ", this.authContext.ClientCredential.Name);
            }
        }

        #endregion
    }
}
