/*
 * Forwards errors, warnings and information to Trace with composite format arguments. It also
 * times an operation from MeasurePerformance until the returned object is disposed.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Fusion.Services
{
    /// <summary>
    /// Writes the host's diagnostics through <see cref="Trace"/>.
    /// </summary>
    public class TraceDiagnostics : IHostDiagnostics
    {
        public void Error(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public void Warning(string format, params object[] args)
        {
            Trace.TraceWarning(format, args);
        }

        public void Information(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }

        public IDisposable MeasurePerformance(string format, params object[] args)
        {
            // The description is formatted now in the invariant culture, so a bad format throws
            // here and not at disposal.
            return new Measurement(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        private sealed class Measurement : IDisposable
        {
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();
            private readonly string operation;

            public Measurement(string operation)
            {
                this.operation = operation;
            }

            public void Dispose()
            {
                // Reports whole elapsed milliseconds counted from creation; each Dispose call
                // writes another line.
                Trace.TraceInformation("{0} took {1} ms", operation, stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
