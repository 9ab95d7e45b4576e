// Stand-in for the Brimeto.Identity sign-in library: the sign-in service cannot be had, so one local user signs in.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Brimeto.Identity
{
    /// <summary>
    /// Signs in the local user: a token with an hour's validity, renewed by its refresh token.
    /// </summary>
    public class AuthenticationContext
    {
        public AuthenticationContext(ClientCredential clientCredential, TokenCache tokenCache)
        {
            ClientCredential = clientCredential;
            TokenCache = tokenCache;
        }

        public Uri AuthorityUri { get; set; }

        public ClientCredential ClientCredential { get; }

        public TokenCache TokenCache { get; }

        public virtual Task<AuthenticationResult> AcquireTokenAsync(InteractiveAuthenticationRequest request)
        {
            var cached = TokenCache?.ReadItems().FirstOrDefault(i => i.ExpiresOn > DateTimeOffset.UtcNow);
            if (cached != null)
            {
                return Task.FromResult(cached);
            }

            var user = Environment.UserName;
            return Task.FromResult(Issue(null, new UserInfo
            {
                UniqueId = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(user))).ToString(),
                Email = user + "@localhost",
                GivenName = user,
                FamilyName = string.Empty
            }));
        }

        public virtual Task<AuthenticationResult> AcquireTokenByRefreshTokenAsync(string refreshToken)
        {
            var cached = TokenCache?.ReadItems().FirstOrDefault(i => i.RefreshToken == refreshToken);
            if (cached == null)
            {
                throw new AuthenticationException("The refresh token is not known.");
            }

            return Task.FromResult(Issue(cached, cached.UserInfo));
        }

        private AuthenticationResult Issue(AuthenticationResult previous, UserInfo user)
        {
            var result = new AuthenticationResult
            {
                AccessToken = Guid.NewGuid().ToString("N"),
                RefreshToken = Guid.NewGuid().ToString("N"),
                ExpiresOn = DateTimeOffset.UtcNow.AddHours(1),
                UserInfo = user
            };
            TokenCache?.Replace(previous, result);
            return result;
        }
    }
}
