/*
 * Authorizes HTTP requests with a bearer token that can be supplied up front or acquired on
 * demand, and keeps the current access and refresh token pair in its own properties.
 * AuthorizeAsync reuses the stored access token until InvalidateAndAuthorizeAsync clears it. That
 * method then refreshes with the stored refresh token, or the first cached one, and stores the new
 * pair. When no refresh token can be found, it falls back to AuthorizeAsync, which runs an
 * interactive acquisition through the authentication context.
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
    public class CustomTokenCredentialsProvider : ICredentialsProvider
    {
        private readonly AuthenticationContext authContext;
        private readonly TokenRefreshHelper tokenRefreshHelper;
        public CustomTokenCredentialsProvider(AuthenticationContext authContext, string accessToken = null, string refreshToken = null)
        {
            if (authContext == null)
            {
                throw new ArgumentNullException(nameof(authContext));
            }

            this.authContext = authContext;
            this.AccessToken = accessToken;
            this.RefreshToken = refreshToken;

            this.tokenRefreshHelper = new TokenRefreshHelper(authContext);
            // This runs after authContext is assigned, because SetScope reads the context's
            // ClientCredential to set the request scope.
            this.SetScope();
        }

        #region Public properties

        public InteractiveAuthenticationRequest AuthenticationRequest { get; set; }

        /// <summary>
        /// A null or empty value means there is no usable token, which makes the next
        /// AuthorizeAsync call acquire a new one.
        /// </summary>
        public string AccessToken { get; internal set; }
        public string RefreshToken { get; internal set; }

        #endregion

        #region ICredentialsProvider implementation

        public async Task AuthorizeAsync(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (!string.IsNullOrEmpty(this.AccessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.AccessToken);

            }
            else
            {
                // AuthenticationRequest has a public setter, so it may be null here, and in that
                // case a default request is used.
                var authResult = await this.authContext.AcquireTokenAsync(this.AuthenticationRequest ?? new InteractiveAuthenticationRequest()).ConfigureAwait(false);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authResult.AccessToken);

                // The pair is kept so later calls reuse the token instead of acquiring again, and
                // so a later refresh has a refresh token to start from.
                this.AccessToken = authResult.AccessToken;
                this.RefreshToken = authResult.RefreshToken;
            }

        }

        public async Task InvalidateAndAuthorizeAsync(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The access token is cleared first so the fallback AuthorizeAsync calls below cannot
            // reuse the token the server just rejected.
            this.AccessToken = null;

            var refreshToken = this.RefreshToken;
            // Only null triggers the cache lookup. An empty stored refresh token skips it and also
            // skips the refresh below, which leaves the header unset and AccessToken null.
            if (refreshToken == null)
            {
                var tokenCache = this.authContext.TokenCache;
                if (tokenCache == null)
                {
                    await this.AuthorizeAsync(request).ConfigureAwait(false);
                    return;
                }

                var cachedItem = tokenCache.ReadItems().FirstOrDefault();
                if (cachedItem == null)
                {
                    await this.AuthorizeAsync(request).ConfigureAwait(false);
                    return;
                }

                refreshToken = cachedItem.RefreshToken;
            }

            // Refresh the token
            if (!string.IsNullOrEmpty(refreshToken))
            {
                var refreshReuslt = await this.tokenRefreshHelper.RefreshTokenAsync(refreshToken).ConfigureAwait(false);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", refreshReuslt.AccessToken);
                this.AccessToken = refreshReuslt.AccessToken;
                this.RefreshToken = refreshReuslt.RefreshToken;
            }
        }

        #endregion

        #region Private implementation

        private void SetScope()
        {
            if (this.AuthenticationRequest == null)
            {
                this.AuthenticationRequest = new InteractiveAuthenticationRequest();
            }

            if (authContext.ClientCredential != null
                && authContext.ClientCredential.Name != null
                && !this.AuthenticationRequest.Scope.Contains(authContext.ClientCredential.Name))
            {
                this.AuthenticationRequest.Scope = "openid " + string.Join(" ", authContext.ClientCredential.Name);
            }
        }

        #endregion

    }
}
