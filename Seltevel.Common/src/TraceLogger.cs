namespace Seltevel.Common
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Logs through <see cref="Trace"/>, whose listeners the program sets (the trace log file and the remote log).
    /// </summary>
    public class TraceLogger : ILogger
    {
        public void Debug(string message)
        {
            Trace.WriteLine(message, "Debug");
        }

        public void Info(string message)
        {
            Trace.TraceInformation(message);
        }

        public void Warn(string message)
        {
            Trace.TraceWarning(message);
        }

        public void Warn(string message, Exception exception)
        {
            Trace.TraceWarning(message + Environment.NewLine + exception);
        }

        public void Error(string message)
        {
            Trace.TraceError(message);
        }

        public void Error(string message, Exception exception)
        {
            Trace.TraceError(message + Environment.NewLine + exception);
        }

        public void Error(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
