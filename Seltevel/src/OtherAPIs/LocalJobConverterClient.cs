/*
 * Talks to job converters through a separate executable in the job converter folder, launched as a
 * child process with --command=name followed by quoted --key=value arguments. LatestVersion and
 * GetInfo build those arguments, run CallProcess and parse the first line the process writes to
 * standard output. Exceptions are logged, and any failure, whether a nonzero exit, empty output,
 * unparsable output or an exception, comes back as -1 or false instead of propagating. The
 * converter folder and executable path are fixed at construction. The geodata and working folders
 * are read from application state on each call.
 */
using Seltevel.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// A client connecting to the old job converters - a set of dlls .NET framework specific
    /// thus we must use a "converter process" as a middleman for communications
    /// </summary>
    public class LocalJobConverterClient : ILocalJobConverterClient
    {
        private readonly ILogger log = null;
        private readonly IApplicationState applicationState = null;
        private readonly string convertersPath = null;
        private readonly string converterProcess = null;
        /// <summary>
        /// WaitForExit takes milliseconds, so this becomes 600,000 in CallProcess.
        /// </summary>
        private readonly TimeSpan converterTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// A client connecting to the old job converters - a set of dlls .NET framework specific
        /// thus we must use a "converter process" as a middleman for communications
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="applicationState">Application state</param>
        public LocalJobConverterClient(
             ILogger logger, 
             IApplicationState applicationState)
        {
            this.log = logger;
            this.applicationState = applicationState;
            convertersPath = applicationState.JobConverterFolder;
            converterProcess = Path.Combine(applicationState.JobConverterFolder, "GallaTro.JobConverter.ConverterProcess.exe");
        }

        /// <summary>
        /// Expects the first output line to be an invariant-culture short, so "7" gives 7. A
        /// nonzero exit, empty output or an unparsable line gives -1, and the unparsable case is
        /// logged first.
        /// </summary>
        public short LatestVersion()
        {
            try
            {
                IEnumerable<string> results;
                // note geodataPath is only used in a few .. frange converters
                if (CallProcess("latest-version", out results, "--convertersPath=" + QuoteValue(convertersPath), "--geodataPath=" + QuoteValue(applicationState.GeodataFolder))
                    && results.Any())
                {
                    return short.Parse(results.First(), CultureInfo.InvariantCulture);
                }

            }
            catch (Exception ex)
            {
                log.Error("Failed to get latest version info from converter, " + convertersPath, ex);
            }

            return -1;
        }

        /// <summary>
        /// The first line is split on single spaces, so "Foo 3" gives type "Foo" and version 3. A
        /// line with no space throws after type has been set, so the method returns false with type
        /// filled and version still -1.
        /// </summary>
        public bool GetInfo(string inputPath, out string type, out short version)
        {
            type = null;
            version = -1;

            try
            {
                IEnumerable<string> results;
                // note geodataPath is only used in a few .. frange converters
                if (CallProcess("get-info", out results, "--convertersPath=" + QuoteValue(convertersPath), "--geodataPath=" + QuoteValue(applicationState.GeodataFolder), "--inPath=" + QuoteValue(inputPath))
                    && results.Any())
                {
                    var split = results.First().Split(' ');
                    type = split[0];
                    version = short.Parse(split[1], CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to get info on " + inputPath + ", converter=" + convertersPath, ex);
            }

            return false;
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows argument-parsing rules. Backslashes
        /// before a quote are doubled and the quote is escaped, and trailing backslashes are
        /// doubled so the closing quote stays unescaped. Example: C:\dir\ becomes "C:\dir\\", and
        /// null becomes "".
        /// </summary>
        private static string QuoteValue(string value)
        {
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", m => m.Groups[1].Value + m.Groups[1].Value + "\\\"");
            escaped = Regex.Replace(escaped, @"(\\+)$", m => m.Groups[1].Value + m.Groups[1].Value);
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Returns true only when the process exits with code 0. results holds the stdout lines
        /// whenever the exit code is not negative, and stays an empty list otherwise.
        /// </summary>
        private bool CallProcess(string command, out IEnumerable<string> results, params string[] args)
        {
            results = new List<string>();
            using (var p = new Process())
            {
                p.StartInfo.FileName = converterProcess;
                var argString = string.Join(" ", args);                
                p.StartInfo.Arguments = "--command=" + command + " "  + argString;
                // Relative paths the converter uses resolve against AppDataFolder.
                p.StartInfo.WorkingDirectory = applicationState.AppDataFolder;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true; // not used yet
                p.StartInfo.ErrorDialog = false;
                p.Start();
                if (!p.WaitForExit((int)converterTimeout.TotalMilliseconds))
                {
                    log.Error("Timeout! waiting for " + p.StartInfo.Arguments + " to complete");
                }
                // A process still running after the timeout is killed rather than left running.
                if (!p.HasExited)
                {
                    p.Kill();
                }
                if (p.ExitCode >= 0)
                {
                    using (var output = p.StandardOutput)
                    {
                        while (!output.EndOfStream)
                        {
                            var line = output.ReadLine();
                            (results as List<string>).Add(line);
                        }
                    }
                }
                return (p.ExitCode == 0);
            }
        }
    }
}
