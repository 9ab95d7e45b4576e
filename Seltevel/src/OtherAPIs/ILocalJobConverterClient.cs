namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// Runs the job converter command line of this computer.
    /// </summary>
    public interface ILocalJobConverterClient
    {
        short LatestVersion();

        /// <summary>
        /// The bool is the result. type and version come back through out parameters.
        /// </summary>
        bool GetInfo(string inputPath, out string type, out short version);
    }
}
