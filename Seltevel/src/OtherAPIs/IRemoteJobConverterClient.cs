/*
 * Contract for the remote job converter: a file is uploaded first, and the returned id, which may
 * be null, is then used to export, convert or upgrade the job to a version.
 */
using System;
using System.Threading.Tasks;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the job converter service.
    /// </summary>
    public interface IRemoteJobConverterClient
    {
        Task<short> GetLatestVersionAsync();

        Task<bool> Export(Guid id, string outputPath);

        Task<bool> ConvertToJob(Guid id, short toVersion, string outputPath);

        Task<Guid?> UploadFileAsync(string filePath);

        Task<bool> UpgradeJobAsync(Guid id, short toVersion, string outputPath);

        Task DownloadConverterAsync(string converterName, string downloadPath);
    }
}
