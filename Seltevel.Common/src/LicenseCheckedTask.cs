namespace Seltevel.Common
{
    using System;
    using System.Threading.Tasks;
    using Brimeto.Connect.Client;
    using Fusion;

    /// <summary>
    /// Runs an operation that the Connect licence may refuse, and reports a refusal to the user.
    /// </summary>
    public static class LicenseCheckedTask
    {
        private const string UnauthorizedLicense = "UNAUTHORIZED_LICENSE";

        private delegate void License_LimitReached(LicenseLimitType limitType);

        /// <summary>
        /// Runs the action; when the licence refuses it, the host's License_LimitReached is told which limit was reached.
        /// </summary>
        public static async Task RunAction(IHost host, LicenseLimitType limitType, Func<Task> action)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (InvalidServiceOperationException exception) when (exception.ErrorCode == UnauthorizedLicense)
            {
                await host.Invoke<License_LimitReached>(m => m(limitType)).ConfigureAwait(false);
            }
        }
    }
}
