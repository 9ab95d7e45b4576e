using System.Collections.Generic;

namespace SurveyTools.JobConverter.ConverterProcess
{
  /// <summary>
  /// The various chosen formats for exports or dumps.
  /// </summary>
  public enum ExportFormat
  {
    /// <summary>
    /// Export into Survey Controller Export format.
    /// </summary>
    Jxl = 0,

    /// <summary>
    /// Export into Survey Controller Raw XML format.
    /// </summary>
    Scxml = 1
  }

  /// <summary>
  /// Job file types.
  /// </summary>
  public enum FileType
  {
    /// <summary>
    /// Unknown file type.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Survey Controller type.
    /// </summary>
    SCJob = 1,

    /// <summary>
    /// Values are explicit and skip 2 and 3, so a new member needs its own explicit value.
    /// </summary>
    GSJob = 4,
    DFJob = 5
  }

  /// <summary>
  /// The interface class for Job Serializer.
  /// </summary>
  public interface IJobSerializer
  {
    string ConvertersPath { get; set; }
    string GeodataFilesPath { get; set; }
    /// <summary>
    /// Versions are shorts, the same type as the optional toVersion arguments below.
    /// </summary>
    IEnumerable<short> ListVersions(FileType type);
    short LatestVersion(FileType type);
    bool CanUpgrade(string inputPath);
    JobFileInfo GetJobFileInfo(string inputPath);
    bool SaveAsInterchangeFormat(string inputPath, string outputPath);
    bool SaveAsXmlDump(string inputPath, string outputPath);
    /// <summary>
    /// Implementations must assign extraFiles on every return path; toVersion may be left null.
    /// </summary>
    JobFileInfo Upgrade(string inputPath, string outputPath, out IEnumerable<string> extraFiles, short? toVersion = null);
    bool JobFromXmlDump(string gsXmlInputPath, string jobOutputPath, short? toVersion = null);
    bool SaveAsJob(string jxlInputPath, string jobOutputPath, short? toVersion = null);
  }
}
