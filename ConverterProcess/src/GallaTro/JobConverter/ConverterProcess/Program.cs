/*
 * A console front end that runs one converter command per process. It checks that the process is
 * 32-bit and parses the options. It then rejects unknown commands, extra arguments or a help
 * request with a usage text. Converter and geodata paths not given on the command line are taken
 * from the application settings. It then runs the command on a JobSerializer. Results go to
 * standard output, and the exit code is 0 on success and -1 on any failure.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using GallaTro.JobConverter.ConverterProcess;

namespace GallaTro.JobConverter.ConverterProcess
{
	class Program
	{
		static void Main(string[] args)
        {
			// IntPtr is 8 bytes only in a 64-bit process, and the converter DLLs load only into
			// 32-bit ones, so the tool stops with -1 before parsing anything.
			if (8 == IntPtr.Size) 
            {
				Console.Error.WriteLine("This code must be compiled as 32-bit so as to be able to load the converter (32-bit) dlls.");
				Environment.Exit(-1);
			}
			
			string command = string.Empty;
			string inPath = string.Empty;
			string convertersPath = string.Empty;
            string geodataPath = string.Empty;
			string outPath = string.Empty;
			// Stays null unless -v is given; it is used only by upgrade and jxl-to-job.
			short? version = null;
			// Read only by list-versions, which passes Unknown when -t is omitted.
			FileType fileType = FileType.Unknown;
			bool showHelp = false;

			// In these prototypes a trailing "=" means the option needs a value, ":" means the
			// value is optional, and no suffix makes it a flag.
			var p = new NDesk.Options.OptionSet()
			{
				{ "c|command=", "one of: " + string.Join (", ", new List<string>() { "list-versions", "latest-version", "get-info", "can-upgrade", "dump", "export", "upgrade", "jxl-to-job" }), c=> command = c },
				{ "i|inPath=", "the path to the input file, including the file name with extension", i => inPath = i },
				{ "o|outPath=", "the path to the output file, including the file name with extension", o => outPath = o },
				{ "n|convertersPath=", "the path to the converter dll files used", n => convertersPath = n },
                { "g|geodataPath=", "the path to the geodata files used in coordinate transforms during JXL export", g => geodataPath = g },
                { "v|version:", "version to upgrade to", (short v) => version = v },
				{ "t|fileType:", "one of SCJob, GSJob, DFJob", (string t) => fileType = (FileType)Enum.Parse(typeof(FileType), t) },
				{ "h|help",  "show this message and exit", h => showHelp = h != null }
			};

			List<string> extra = null;
			try
            {
				// Parse returns the arguments that matched no option; any leftover makes the usage
				// text show below.
				extra = p.Parse (args);
			}
            catch (NDesk.Options.OptionException e) 
            {
				Console.Write ("ConverterProcess: ");
				Console.WriteLine (e.Message);
				Console.WriteLine ("Try `ConverterProcess --help' for more information.");
				Environment.Exit(-1);
			}

			// This list repeats the one in the option description above; a new command must be
			// added to both and to the dispatch chain below. An omitted --command leaves an empty
			// string, which fails this check.
			List<string> validCommandValues = new List<string>() { "list-versions", "latest-version", "get-info", "can-upgrade", "dump", "export", "upgrade", "jxl-to-job" };
			if (showHelp || (extra?.Count > 0) || !validCommandValues.Contains(command))
			{
				Console.WriteLine ("Usage: ConverterProcess.exe [OPTIONS]");
				Console.WriteLine ();
				Console.WriteLine ("Options:");
				p.WriteOptionDescriptions (Console.Out);
				Console.WriteLine ();
				Console.WriteLine ("list-versions:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=list-versions --fileType=GSJob");
				Console.WriteLine ();
				Console.WriteLine ("latest-version:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=latest-version");
				Console.WriteLine ();
				Console.WriteLine ("get-info:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=get-info --inPath=C:\\temp\\myJob.job");
				Console.WriteLine ();
				Console.WriteLine ("can-upgrade:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=can-upgrade --inPath=C:\\temp\\myJob.job");
				Console.WriteLine ();
				Console.WriteLine ("dump:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=dump --inPath=C:\\temp\\myJob.job --outPath=C:\\temp\\myDump.xml");
				Console.WriteLine ();
				Console.WriteLine ("export:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=export --inPath=C:\\temp\\myJob.job --outPath=C:\\temp\\myExport.JXL");
				Console.WriteLine ();
				Console.WriteLine ("upgrade:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=upgrade --inPath=C:\\temp\\myJob.job --outPath=C:\\temp\\myExport.JXL --version=290");
				Console.WriteLine ();
				Console.WriteLine ("jxl-to-job:");
				Console.WriteLine ("e.g.     ConverterProcess.exe --command=jxl-to-job --inPath=C:\\temp\\myJXL.JXL --outPath=C:\\temp\\myJob.job --version=290");
				Console.WriteLine ();
				Environment.Exit(-1);
			}

			// Settings keys ConvertersDirectory and GeodataDirectory supply the defaults; a
			// missing key leaves the path null.
			if (string.IsNullOrEmpty(convertersPath))
				convertersPath = DefaultConvertersPath;

			if (string.IsNullOrEmpty(geodataPath))
				geodataPath = DefaultGeodataPath;

			// Ensures one trailing separator, e.g. C:\geo becomes C:\geo\, while C:\geo\ is left
			// unchanged.
			if (!string.IsNullOrEmpty(geodataPath))
				if (!geodataPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					geodataPath = geodataPath + Path.DirectorySeparatorChar.ToString();

			try
            {
				// success at this point will always set the ExitCode to 0;
				Environment.ExitCode = -1;	// so set it to an error by default
				// The using block disposes the serializer after the command, also when an
				// exception reaches the catch below.
				using (JobSerializer jsp = new JobSerializer { ConvertersPath = convertersPath, GeodataFilesPath = geodataPath })
                {
					if ("list-versions" == command)
                    {
						foreach (short v in jsp.ListVersions(fileType))
							Console.Out.WriteLine(v);

						Environment.ExitCode = 0;
					}
                    else if ("latest-version" == command)
                    {
						// Always asks for the GSJob version; --fileType has no effect on this
						// command.
						Console.Out.WriteLine(jsp.LatestVersion(FileType.GSJob));
						Environment.ExitCode = 0;
					}
                    else if ("get-info" == command)
                    {
						JobFileInfo jfi = jsp.GetJobFileInfo(inPath);
						// Prints the type name, a space and the version number on one line.
						Console.Out.WriteLine($"{jfi.Type} {jfi.Version}");
						Environment.ExitCode = 0;
					}
                    else if ("can-upgrade" == command)
                    {
						Console.Out.WriteLine($"{jsp.CanUpgrade(inPath)}");
						Environment.ExitCode = 0;
					}
                    else if ("dump" == command)
                    {
						if (jsp.SaveAsXmlDump(inPath, outPath))
                        {
							Console.Out.WriteLine($"{outPath}");
							Environment.ExitCode = 0;
						}
					}
                    else if ("export" == command)
                    {
						// A missing path prints a message on standard output and exits with -1
						// before the serializer is called.
						if (string.IsNullOrEmpty(inPath))
                        {
							Console.Out.WriteLine("Missing inPath parameter");
							Environment.Exit(-1);
						}
						if (string.IsNullOrEmpty(outPath))
                        {
							Console.Out.WriteLine("Missing outPath parameter");
							Environment.Exit(-1);
						}
						if (jsp.SaveAsInterchangeFormat(inPath, outPath))
                        {
							Console.Out.WriteLine($"{outPath}");
							Environment.ExitCode = 0;
						}
					}
                    else if ("upgrade" == command)
                    {
						if (string.IsNullOrEmpty(inPath))
                        {
							Console.Out.WriteLine("Missing inPath parameter");
							Environment.Exit(-1);
						}
						if (string.IsNullOrEmpty(outPath))
                        {
							Console.Out.WriteLine("Missing outPath parameter");
							Environment.Exit(-1);
						}
						
						// A result that fails IsValid counts as a failed upgrade. Any output file
						// is then deleted, and a failed delete is ignored.
						JobFileInfo jfi = jsp.Upgrade(inPath, outPath, out var extraFiles, version);
						if (jfi.IsValid())
                        {
							Console.Out.WriteLine($"{jfi.Type} {jfi.Version}");
						}
                        else
                        {
							Console.Out.WriteLine($"Unsuccessful upgrade of {inPath} to version {version}");
							try
                            {
								File.Delete(outPath);
							}
                            catch { }
						}
						// Extra files are listed whether or not the upgrade succeeded, after the
						// result line.
						if (extraFiles != null)
							foreach (string extraFile in extraFiles)
								Console.Out.WriteLine(extraFile);

						// Set here rather than in the branches so that the exit code follows
						// validity even after the extra files are printed.
						Environment.ExitCode = jfi.IsValid() ? 0 : -1;
					}
                    else if ("jxl-to-job" == command)
                    {
						if (string.IsNullOrEmpty(inPath))
                        {
							Console.Out.WriteLine("Missing inPath parameter");
							Environment.Exit(-1);
						}
						if (string.IsNullOrEmpty(outPath))
                        {
							Console.Out.WriteLine("Missing outPath parameter");
							Environment.Exit(-1);
						}
						if (jsp.SaveAsJob(inPath, outPath, version))	// note version maps to toVersion here
                        {
							Console.Out.WriteLine($"{outPath}");
							Environment.ExitCode = 0;
						}
					}
                    else
                    {
						// Reached only if a command passes the validation list but has no branch
						// above; the exit code stays -1.
						Console.Error.WriteLine($"Unhandled command '{command}'");
					}
				}
			}
            catch (Exception e)
            {
				// Any exception from the serializer or its disposal is reported on standard error
				// and ends the run with -1.
				Console.Error.WriteLine(e.Message);
				Environment.ExitCode = -1;
			}
		}

		/// <summary>
		/// Read from the configuration on every access; null when the key is absent.
		/// </summary>
		private static string DefaultGeodataPath => ConfigurationManager.AppSettings["GeodataDirectory"];
		private static string DefaultConvertersPath => ConfigurationManager.AppSettings["ConvertersDirectory"];
	}
}
