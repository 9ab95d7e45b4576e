namespace Seltevel.Common
{
    using System;

    /// <summary>
    /// The program's log, for code that has no <see cref="ILogger"/> of its own.
    /// </summary>
    public static class Log
    {
        private static readonly ILogger Logger = new TraceLogger();

        public static void Error(string message, Exception exception)
        {
            Logger.Error(message, exception);
        }
    }
}
