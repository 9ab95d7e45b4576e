using System;
using JetBrains.Annotations;

namespace Fusion
{
    /// <summary>
    /// Provides an interface to diagnostic information.
    /// </summary>
    public interface IHostDiagnostics
    {
        /// <summary>
        /// Writes an error message to the application's log and to the diagnostics window.
        /// </summary>
        /// <param name="format">Message or format string.</param>
        /// <param name="args">Format arguments.</param>
        [StringFormatMethod("format")]
        [Threading("This method can be used from any thread.")]
        void Error(string format, params object[] args);

        /// <summary>
        /// Writes a warning message to the application's log and to the diagnostics window.
        /// </summary>
        /// <param name="format">Message or format string.</param>
        /// <param name="args">Format arguments.</param>
        [StringFormatMethod("format")]
        [Threading("This method can be used from any thread.")]
        void Warning(string format, params object[] args);

        /// <summary>
        /// Writes an informational message to the application's log and to the diagnostics window.
        /// </summary>
        /// <param name="format">Message or format string.</param>
        /// <param name="args">Format arguments.</param>
        [StringFormatMethod("format")]
        [Threading("This method can be used from any thread.")]
        void Information(string format, params object[] args);

        /// <summary>
        /// Writes a performance measuring message to the application's log and to the diagnostics window.
        /// </summary>
        /// <param name="format">Message or format string.</param>
        /// <param name="args">Format arguments.</param>
        /// <returns>Measurement object that produces log entries on disposal, supplying the elapsed time in milliseconds.</returns>
        [StringFormatMethod("format")]
        [Threading("This method can be used from any thread.")]
        IDisposable MeasurePerformance(string format, params object[] args);
    }
}
