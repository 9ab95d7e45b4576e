namespace SurveyTools.JobConverter.ConverterProcess
{
  /// <summary>
  /// The type and version of a job file.
  /// </summary>
  public class JobFileInfo
  {
    public FileType Type { get; set; }

    public short Version { get; set; }

    /// <summary>
    /// A default instance has Version 0 and is therefore invalid, whatever its Type.
    /// </summary>
    public bool IsValid()
    {
      return Type != FileType.Unknown && Version > 0;
    }
  }
}
