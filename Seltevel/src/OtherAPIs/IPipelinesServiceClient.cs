/*
 * Contract for the pipelines service. It saves, lists, reads and deletes pipelines and downloads
 * their generated files to local paths. It also reads and saves their option groups, initializes a
 * pipeline from a definition file or a job, and manages its joints and joint mappings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLor.Pipelines.API;

namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the pipelines service.
    /// </summary>
    public interface IPipelinesServiceClient
    {
        Task<Pipeline> Save(Pipeline pipeline);

        Task<IEnumerable<Pipeline>> List(string projectId = null);

        /// <summary>
        /// Gives only the names of a project's pipelines; here the project id is required, unlike
        /// in List.
        /// </summary>
        Task<IEnumerable<string>> ListNames(string projectId);

        Task<Pipeline> Get(long pipelineId);

        Task<bool> Delete(Pipeline pipeline);

        Task DownloadDfnFile(long pipelineId, string downloadPath);

        Task DownloadIdxFile(long pipelineId, string downloadPath);

        Task DownloadMappingCsvFile(long pipelineId, string downloadPath);

        Task DownloadTallyCsvFile(long pipelineId, string downloadPath);

        Task DownloadTallyJobTemplate(long pipelineId, string downloadPath);

        Task DownloadReportXmlFile(long pipelineId, string downloadPath, ReportSettings reportSettings);

        Task<Options> GetOptions(long pipelineId);

        Task<TallyingOptions> GetTallyingOptions(long pipelineId);

        Task<MappingOptions> GetMappingOptions(long pipelineId);

        Task<AttributeLinkingOptions> GetAttributeLinkingOptions(long pipelineId);

        /// <summary>
        /// Both init methods take a local file path and return a pipeline.
        /// </summary>
        Task<Pipeline> InitFromDfnFile(long pipelineId, string dfnFilePath);

        Task<Pipeline> InitFromJob(long pipelineId, string gsXMLFilePath);

        Task<bool> SaveOptions(long pipelineId, Options options);

        Task<IEnumerable<Joint>> ListJoints(long pipelineId, int? limit = null);

        Task<int> SaveJoints(long pipelineId, IList<Joint> joints);

        Task<IEnumerable<JointMapping>> ListJointMappings(long pipelineId);

        Task<int> SaveJointMappings(long pipelineId, IEnumerable<JointMapping> jointMappings);

        Task<string[]> GetMapFileHeaders(long pipelineId);
    }
}
