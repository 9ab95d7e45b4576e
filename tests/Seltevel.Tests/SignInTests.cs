/*
 * Tests `AuthCodeCredentialsProvider` with `SlowRefreshContext`, which waits a set time before
 * each refresh-token exchange, so a second refresh can start while the first is still running. The
 * first test checks that requests carry the cached token as a Bearer header and that a concurrent
 * refresh waits for the running one and gets its token. The second test checks that a waiting
 * refresh fails once it passes the provider's limit.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Brimeto.Identity;
using Brimeto.Identity.OAuth.AuthCode;
using Xunit;

namespace Seltevel.Tests
{
    public class SignInTests
    {
        private class SlowRefreshContext : AuthenticationContext
        {
            public SlowRefreshContext(TimeSpan refreshTime)
                : base(new ClientCredential("key", "secret", "ElsaTia"), new TokenCache())
            {
                RefreshTime = refreshTime;
            }

            public TimeSpan RefreshTime { get; }

            /// <summary>
            /// The delay comes before the base exchange, so the refresh stays in progress for the
            /// whole `RefreshTime`.
            /// </summary>
            public override async Task<AuthenticationResult> AcquireTokenByRefreshTokenAsync(string refreshToken)
            {
                await Task.Delay(RefreshTime);
                return await base.AcquireTokenByRefreshTokenAsync(refreshToken);
            }
        }

        [Fact]
        public async Task RequestsCarryTheContextsTokenAndAConcurrentRefreshWaitsForTheRunningOne()
        {
            var context = new SlowRefreshContext(TimeSpan.FromSeconds(2));
            var provider = new AuthCodeCredentialsProvider(context);

            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/projects");
            // The first `AuthorizeAsync` signs in and leaves exactly one item in the cache.
            await provider.AuthorizeAsync(request);
            var signedIn = context.TokenCache.ReadItems().Single();
            Assert.Equal("Bearer", request.Headers.Authorization.Scheme);
            Assert.Equal(signedIn.AccessToken, request.Headers.Authorization.Parameter);
            Assert.Contains("ElsaTia", provider.AuthenticationRequest.Scope);

            var first = new HttpRequestMessage(HttpMethod.Get, "http://localhost/projects");
            var second = new HttpRequestMessage(HttpMethod.Get, "http://localhost/projects");
            var firstRefresh = provider.InvalidateAndAuthorizeAsync(first, null);
            // The second refresh starts 200 ms into the first one's 2-second delay, while that
            // refresh is still running.
            await Task.Delay(200);
            var secondRefresh = provider.InvalidateAndAuthorizeAsync(second, null);
            // Both requests end up with the token from the one refresh, which shows the second
            // call waited for the first instead of failing.
            await Task.WhenAll(firstRefresh, secondRefresh);

            var refreshed = context.TokenCache.ReadItems().First();
            Assert.NotEqual(signedIn.AccessToken, refreshed.AccessToken);
            Assert.Equal(refreshed.AccessToken, first.Headers.Authorization.Parameter);
            Assert.Equal(refreshed.AccessToken, second.Headers.Authorization.Parameter);
        }

        [Fact]
        public async Task ARefreshWaitingPastItsLimitFails()
        {
            // The 20-second delay outlasts the provider's wait limit, so the second call throws
            // while the first is still running.
            var context = new SlowRefreshContext(TimeSpan.FromSeconds(20));
            var provider = new AuthCodeCredentialsProvider(context);
            await provider.AuthorizeAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/projects"));

            var running = provider.InvalidateAndAuthorizeAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/a"), null);
            await Task.Delay(200);
            await Assert.ThrowsAsync<AuthenticationException>(() => provider.InvalidateAndAuthorizeAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/b"), null));
            // Awaits the first refresh so it finishes inside the test.
            await running;
        }
    }
}
