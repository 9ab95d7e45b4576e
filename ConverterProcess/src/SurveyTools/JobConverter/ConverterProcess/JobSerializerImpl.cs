/*
 * Finds converter dlls by file name in the converters folder, loads each on first use and keeps
 * its handle until Dispose, and calls its exported functions through delegates. The newest
 * converter found reads a job's type and version. Conversions use the dll named after the target
 * type and version; for upgrades and imports that version defaults to the highest one found for
 * the type. A return of 0 from an exported function is taken as success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SurveyTools.JobConverter.ConverterProcess
{
  /// <summary>
  /// Converts job files through the 32-bit converter dlls of <see cref="ConvertersPath"/>: one dll a file type and version,
  /// named "&lt;FileType&gt;&lt;Version&gt;.dll" (e.g. GSJob290.dll), each exporting the functions of the delegates below.
  /// </summary>
  public class JobSerializer : IJobSerializer, IDisposable
  {
    /// <summary>
    /// The prefix becomes the FileType, parsed ignoring case, and the digits become the version;
    /// names whose digits overflow a short are skipped by the TryParse in Converters.
    /// </summary>
    private static readonly Regex ConverterName = new Regex(@"^(SCJob|GSJob|DFJob)(\d+)\.dll$", RegexOptions.IgnoreCase);

    /// <summary>
    /// Library handles keyed by the combined dll path, ignoring case, so each dll is loaded once
    /// until Dispose frees it.
    /// </summary>
    private readonly Dictionary<string, IntPtr> loaded = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate int GetJobInfoFunction(string inputPath, out int fileType, out short version);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate int ConvertFunction(string inputPath, string outputPath, string geodataFilesPath);

    public string ConvertersPath { get; set; }

    public string GeodataFilesPath { get; set; }

    public IEnumerable<short> ListVersions(FileType type)
    {
      // Unknown matches every type; versions come out distinct and ascending, so GSJob290 and
      // SCJob290 give a single 290 for Unknown.
      return Converters()
        .Where(c => type == FileType.Unknown || c.Type == type)
        .Select(c => c.Version)
        .Distinct()
        .OrderBy(v => v)
        .ToList();
    }

    public short LatestVersion(FileType type)
    {
      var versions = ListVersions(type);
      // 0 means no converter exists for the type; CanUpgrade is then false, because a valid file
      // has a version above 0.
      return versions.Any() ? versions.Max() : (short)0;
    }

    public bool CanUpgrade(string inputPath)
    {
      var info = GetJobFileInfo(inputPath);
      return info.IsValid() && info.Version < LatestVersion(info.Type);
    }

    public JobFileInfo GetJobFileInfo(string inputPath)
    {
      // When no converter is found, a GSJob entry with version 0 is used instead, which names the
      // dll GSJob0.dll.
      var newest = Converters().OrderByDescending(c => c.Version).FirstOrDefault() ?? new JobFileInfo { Type = FileType.GSJob };
      // A non-zero return gives an empty JobFileInfo, whose IsValid is false.
      if (Function<GetJobInfoFunction>(newest, "GetJobInfo")(inputPath, out var type, out var version) != 0)
        return new JobFileInfo();
      return new JobFileInfo { Type = (FileType)type, Version = version };
    }

    public bool SaveAsInterchangeFormat(string inputPath, string outputPath)
    {
      return Convert(GetJobFileInfo(inputPath), "ExportJxl", inputPath, outputPath);
    }

    public bool SaveAsXmlDump(string inputPath, string outputPath)
    {
      return Convert(GetJobFileInfo(inputPath), "DumpXml", inputPath, outputPath);
    }

    public JobFileInfo Upgrade(string inputPath, string outputPath, out IEnumerable<string> extraFiles, short? toVersion = null)
    {
      var info = GetJobFileInfo(inputPath);
      var folder = Path.GetDirectoryName(Path.GetFullPath(outputPath));
      // The files already in the output folder are recorded, so that files the converter writes
      // beside the output can be returned in extraFiles.
      var before = new HashSet<string>(Directory.GetFiles(folder), StringComparer.OrdinalIgnoreCase);
      var target = new JobFileInfo { Type = info.Type, Version = toVersion ?? LatestVersion(info.Type) };
      if (!Convert(target, "UpgradeJob", inputPath, outputPath))
      {
        extraFiles = null;
        return new JobFileInfo();
      }
      // Extra files are those new in the folder, excluding the output file itself; files the
      // converter overwrote were already present and are not reported.
      extraFiles = Directory.GetFiles(folder)
        .Where(f => !before.Contains(f) && !string.Equals(f, Path.GetFullPath(outputPath), StringComparison.OrdinalIgnoreCase))
        .ToList();
      // The result is read back from the written file, not taken from the target.
      return GetJobFileInfo(outputPath);
    }

    public bool JobFromXmlDump(string gsXmlInputPath, string jobOutputPath, short? toVersion = null)
    {
      // XML dumps always become a GSJob, at the given version or at the highest GSJob converter
      // version found.
      return Convert(new JobFileInfo { Type = FileType.GSJob, Version = toVersion ?? LatestVersion(FileType.GSJob) }, "JobFromXml", gsXmlInputPath, jobOutputPath);
    }

    public bool SaveAsJob(string jxlInputPath, string jobOutputPath, short? toVersion = null)
    {
      return Convert(new JobFileInfo { Type = FileType.GSJob, Version = toVersion ?? LatestVersion(FileType.GSJob) }, "ImportJxl", jxlInputPath, jobOutputPath);
    }

    public void Dispose()
    {
      // After Clear, later calls load dlls again, so the serializer stays usable after Dispose.
      foreach (var library in loaded.Values)
        Kernel32.FreeLibrary(library);
      loaded.Clear();
    }

    private bool Convert(JobFileInfo converter, string functionName, string inputPath, string outputPath)
    {
      return Function<ConvertFunction>(converter, functionName)(inputPath, outputPath, GeodataFilesPath) == 0;
    }

    private IEnumerable<JobFileInfo> Converters()
    {
      // An unset or missing folder gives no converters, so LatestVersion returns 0.
      if (string.IsNullOrEmpty(ConvertersPath) || !Directory.Exists(ConvertersPath))
        return Enumerable.Empty<JobFileInfo>();
      return Directory.GetFiles(ConvertersPath, "*.dll")
        .Select(f => ConverterName.Match(Path.GetFileName(f)))
        .Where(m => m.Success && short.TryParse(m.Groups[2].Value, out _))
        .Select(m => new JobFileInfo { Type = (FileType)Enum.Parse(typeof(FileType), m.Groups[1].Value, true), Version = short.Parse(m.Groups[2].Value) })
        .ToList();
    }

    private T Function<T>(JobFileInfo converter, string functionName) where T : class
    {
      // With ConvertersPath null the dll name stays relative to the current directory.
      var dllPath = Path.Combine(ConvertersPath ?? string.Empty, $"{converter.Type}{converter.Version}.dll");
      if (!loaded.TryGetValue(dllPath, out var library))
      {
        // The handle is cached before the function lookup, so a dll lacking the function stays
        // loaded until Dispose.
        library = Kernel32.LoadWin32Library(dllPath);
        loaded[dllPath] = library;
      }
      var function = Kernel32.GetProcAddress(library, functionName);
      if (function == IntPtr.Zero)
        throw new ApplicationException(string.Format("The converter {0} has no function {1}", dllPath, functionName));
      return Marshal.GetDelegateForFunctionPointer(function, typeof(T)) as T;
    }
  }
}
