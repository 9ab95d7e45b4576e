/*
 * Declares the job file types, the export formats and the converter contract that Program drives:
 * version queries, file inspection, upgrading, and saving as interchange, XML dump or job files.
 */
using System.Collections.Generic;

namespace GallaTro.JobConverter.ConverterProcess
{
	public enum FileType
    {
		Unknown = 0,
		SCJob = 1,
		GSJob = 4,
		DFJob = 5
	}

	public enum ExportFormat
    {
		Jxl = 0,
		Scxml = 1
	}

	public interface IJobSerializer
    {
		string ConvertersPath { get; set; }
		string GeodataFilesPath {get; set;}
		IEnumerable<short> ListVersions(FileType type);
		short LatestVersion(FileType type);
		bool CanUpgrade(string inputPath);
		JobFileInfo GetJobFileInfo(string inputPath);
		bool SaveAsInterchangeFormat(string inputPath, string outputPath);
		bool SaveAsXmlDump(string inputPath, string outputPath);
		/// <summary>
		/// Program passes the parsed --version here, null when it is not given, and prints each
		/// extraFiles entry.
		/// </summary>
		JobFileInfo Upgrade(string inputPath, string outputPath, out IEnumerable<string> extraFiles, short? toVersion = null);
		bool SaveAsJob(string jxlInputPath, string jobOutputPath, short? toVersion = null);
	}
}
