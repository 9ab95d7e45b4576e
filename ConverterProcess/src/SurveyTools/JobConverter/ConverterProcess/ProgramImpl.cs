/*
 * Command-line front end for the job converter: it parses options with Mono.Options, prints usage
 * and exits with -1 when help is asked, leftover arguments remain or the command is unknown, and
 * requires both the converter DLL folder and the geodata folder. It then creates a JobSerializer
 * with those two paths, dispatches on the command to one serializer call, and writes results to
 * standard output. The exit code starts at -1 and is set to 0 only by a branch whose call
 * succeeds; exceptions are printed to standard error and leave -1.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SurveyTools.JobConverter.ConverterProcess
{
  internal static class ProgramImpl
  {
    public static void Start(string[] args)
    {
      // A pointer size of 8 bytes means a 64-bit process, which cannot load 32-bit DLLs, so the
      // process stops before parsing anything.
      if (IntPtr.Size == 8)
      {
        Console.Error.WriteLine("This code must be compiled as 32-bit so as to be able to load the converter (32-bit) dlls.");
        Environment.Exit(-1);
      }

      string command = string.Empty;
      string inPath = string.Empty;
      string convertersPath = string.Empty;
      string geodataPath = string.Empty;
      string outPath = string.Empty;
      // Null means no --version was given, and the serializer calls then receive null for
      // toVersion.
      short? version = null;
      FileType fileType = FileType.Unknown;
      bool showHelp = false;

      // A trailing '=' marks an option whose value is required and ':' one whose value is
      // optional; the version lambda takes a short, so Mono.Options converts the text and reports
      // a bad number as an OptionException, while --fileType goes through Enum.Parse and takes
      // member names such as GSJob.
      var options = new Mono.Options.OptionSet() {
        {
          "c|command=",
          "one of: list-versions, latest-version, get-info, can-upgrade, dump, export, upgrade, jxl-to-job, gsxml-to-job",
          c => command = c
        },
        {
          "i|inPath=",
          "the path to the input file, including the file name with extension",
          i => inPath = i
        },
        {
          "o|outPath=",
          "the path to the output file, including the file name with extension",
          o => outPath = o
        },
        {
          "n|convertersPath=",
          "the path to the converter dll files used",
          n => convertersPath = n
        },
        {
          "g|geodataPath=",
          "the path to the geodata files used in coordinate transforms during JXL export",
          g => geodataPath = g
        },
        {
          "v|version:",
          "version to upgrade to",
          (short v) => { version = v; }
        },
        {
          "t|fileType:",
          "one of SCJob, GSJob, DFJob",
          t => fileType = (FileType)Enum.Parse(typeof(FileType), t)
        },
        { "h|help", "show this message and exit",
           h => showHelp = h != null
        },
        };

      List<string> extra = null;
      try
      {
        // Parse returns the arguments it did not recognise, and any such leftovers make the usage
        // text appear below.
        extra = options.Parse(args);
      }
      catch (Mono.Options.OptionException e)
      {
        Console.Write("ConverterProcess: ");
        Console.WriteLine(e.Message);
        Console.WriteLine("Try `ConverterProcess --help' for more information.");
        Environment.Exit(-1);
      }

      List<string> commandsList = new List<string>() { "list-versions", "latest-version", "get-info", "can-upgrade", "dump", "export", "upgrade", "jxl-to-job", "gsxml-to-job" };
      // extra is null only when parsing threw, and that path has already exited; command must
      // match one of the nine names exactly, so an empty or misspelled command also shows usage.
      if (showHelp || (extra?.Count > 0) || !commandsList.Contains(command))
      {
        Console.WriteLine("Usage: ConverterProcess.exe [OPTIONS]");
        Console.WriteLine();
        Console.WriteLine("Options:");
        options.WriteOptionDescriptions(Console.Out);

        Console.WriteLine();
        Console.WriteLine("list-versions:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=list-versions --fileType=GSJob");

        Console.WriteLine();
        Console.WriteLine("latest-version:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=latest-version");

        Console.WriteLine();
        Console.WriteLine("get-info:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=get-info --inPath=C:\temp\myJob.job");

        Console.WriteLine();
        Console.WriteLine("can-upgrade:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=can-upgrade --inPath=C:\temp\myJob.job");

        Console.WriteLine();
        Console.WriteLine("dump:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=dump --inPath=C:\temp\myJob.job --outPath=C:\temp\myDump.xml");

        Console.WriteLine();
        Console.WriteLine("export:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=export --inPath=C:\temp\myJob.job --outPath=C:\temp\myExport.JXL");

        Console.WriteLine();
        Console.WriteLine("upgrade:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=upgrade --inPath=C:\temp\myJob.job --outPath=C:\temp\myExport.JXL --version=290");

        Console.WriteLine();
        Console.WriteLine("jxl-to-job:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=jxl-to-job --inPath=C:\temp\myJXL.JXL --outPath=C:\temp\myJob.job --version=290");

        Console.WriteLine();
        Console.WriteLine("gsxml-to-job:");
        Console.WriteLine(@"e.g.     ConverterProcess.exe --command=gsxml-to-job --inPath=C:\temp\myGSXML.xmlL --outPath=C:\temp\myJob.job --version=290");

        Console.WriteLine();
        Environment.Exit(-1);
      }

      // Both folders are required for every command, including list-versions and latest-version.
      if (string.IsNullOrEmpty(convertersPath))
      {
        Console.WriteLine("You need to provide the path to the converter dlls");
        Environment.Exit(-1);
      }

      if (string.IsNullOrEmpty(geodataPath))
      {
        Console.WriteLine("You need to provide the path to the geodata files");
        Environment.Exit(-1);
      }

      // Appends a separator when missing, so on Windows C:\geo becomes C:\geo\ before it reaches
      // the serializer.
      if (!string.IsNullOrEmpty(geodataPath) && !geodataPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        geodataPath = geodataPath + Path.DirectorySeparatorChar.ToString();

      try
      {
        // Each branch overwrites this with 0 only after its call succeeds, so a false result or an
        // unhandled command exits with -1.
        Environment.ExitCode = -1;
        // Both paths are set before any command runs, and the using block disposes the serializer
        // when the command returns or throws.
        using (JobSerializer jobSerializer = new JobSerializer { ConvertersPath = convertersPath, GeodataFilesPath = geodataPath })
        {
          if (command == "list-versions")
          {
            // Prints one version number per line for the type given by --fileType, which stays
            // Unknown when the option is absent.
            foreach (var version1 in jobSerializer.ListVersions(fileType))
              Console.Out.WriteLine((int)version1);
            Environment.ExitCode = 0;
          }
          else if (command == "latest-version")
          {
            // The query always passes FileType.GSJob, so --fileType has no effect on this command.
            Console.Out.WriteLine((int)jobSerializer.LatestVersion(FileType.GSJob));
            Environment.ExitCode = 0;
          }
          else if (command == "get-info")
          {

            JobFileInfo fileInfo = jobSerializer.GetJobFileInfo(inPath);
            // Prints the Type and Version values separated by a single space.
            Console.Out.WriteLine(string.Format("{0} {1}", fileInfo.Type, fileInfo.Version));
            Environment.ExitCode = 0;
          }
          else if (command == "can-upgrade")
          {
            // Prints the boolean as True or False.
            Console.Out.WriteLine(string.Format("{0}", jobSerializer.CanUpgrade(inPath)));
            Environment.ExitCode = 0;
          }
          else if (command == "dump")
          {
            if (jobSerializer.SaveAsXmlDump(inPath, outPath))
            {
              // On success the output path is echoed to standard output; a false result prints
              // nothing and leaves exit code -1.
              Console.Out.WriteLine(outPath ?? "");
              Environment.ExitCode = 0;
            }
          }
          else if (command == "export")
          {
            // Environment.Exit ends the process at once, so the serializer call below is reached
            // only with both paths non-empty.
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

            if (jobSerializer.SaveAsInterchangeFormat(inPath, outPath))
            {
              Console.Out.WriteLine(outPath ?? "");
              Environment.ExitCode = 0;
            }
          }
          else if (command == "upgrade")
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

            // version may be null here; extraFiles is printed below whether or not the upgrade
            // succeeded.
            var fileInfo = jobSerializer.Upgrade(inPath, outPath, out var extraFiles, version);

            // Success is judged by IsValid on the returned info rather than by a boolean result.
            if (fileInfo.IsValid())
              Console.Out.WriteLine(string.Format("{0} {1}", fileInfo.Type, fileInfo.Version));
            else
            {
              Console.Out.WriteLine(string.Format("Unsuccessful upgrade of {0} to version {1}", inPath, version));
              // Removes the output file after a failed upgrade; any exception from deleting is
              // ignored so the listing and exit code below still happen.
              try
              {
                File.Delete(outPath);
              }
              catch { }
            }

            if (extraFiles != null)
            {
              foreach (var extraFile in extraFiles)
              {
                Console.Out.WriteLine(extraFile);
              }
            }
            // Unlike the other branches, this one sets the exit code on failure as well as on
            // success.
            Environment.ExitCode = fileInfo.IsValid() ? 0 : -1;
          }
          else if (command == "jxl-to-job")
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

            if (jobSerializer.SaveAsJob(inPath, outPath, version))
            {
              Console.Out.WriteLine(outPath ?? "");
              Environment.ExitCode = 0;
            }
          }
          else if (command == "gsxml-to-job")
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

            if (jobSerializer.JobFromXmlDump(inPath, outPath, version))
            {
              Console.Out.WriteLine(outPath ?? "");
              Environment.ExitCode = 0;
            }
          }
          else
          {
            // Reached only if a name in commandsList has no branch here, since unknown commands
            // already exited; the exit code stays -1.
            Console.Error.WriteLine("Unhandled command '" + command + "'");
          }
        }
      }

      catch (Exception e)
      {
        // Only the message is printed, not the stack trace; the exit code is forced back to -1
        // even if a branch had already set 0, such as when disposing the serializer throws
        // afterward.
        Console.Error.WriteLine(e.Message);
        Environment.ExitCode = -1;
      }
    }
  }
}
