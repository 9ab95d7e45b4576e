using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Seltevel.Common;

namespace Seltevel
{
    /// <summary>
    /// Times each call of a service client that sends through it, and logs the call with its time.
    /// </summary>
    public class APIPerformanceMetricsHandler : DelegatingHandler
    {
        private readonly ILogger log;

        /// <summary>
        /// Builds its own HttpClientHandler as the inner handler, so this must be the last handler
        /// in any chain.
        /// </summary>
        public APIPerformanceMetricsHandler(ILogger logger)
            : base(new HttpClientHandler())
        {
            log = logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var watch = Stopwatch.StartNew();
            // A failed or cancelled call throws past the log line, so only calls that got a
            // response are logged.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // Logs the path only; the query string and host are left out.
            log.Debug($"{request.Method} {request.RequestUri.AbsolutePath} answered {(int)response.StatusCode} in {watch.ElapsedMilliseconds} ms");
            return response;
        }
    }
}
