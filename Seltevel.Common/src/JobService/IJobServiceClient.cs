namespace Seltevel.Common.JobService
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Seltevel.Common.JobService.Response;

    /// <summary>
    /// The client of the job service, which keeps the survey jobs of the Connect projects.
    /// </summary>
    public interface IJobServiceClient
    {
        string GetProjectTrnId(string projectId, string location);

        string GetJobTrnId(string connectTodoId);

        string GetTodoFromJobTrnId(string jobTrnId);

        Task SyncAllJobs(string projectId);

        Task SyncSingleJob(string jobId, string projectId);

        Task<List<JobItemResponse>> GetJobsList(string projectId);

        Task<JobItemResponse> GetJobDetails(string jobTrnId, string projectId);

        Task<List<JobAttachmentResponse>> GetJobAttachmentsList(string jobTrnId, string projectId, bool includeDownloadUrl = true);

        Task<JobAttachmentResponse> GetJobAttachmentDetails(string jobTrnId, string projectTrnId, string attachmentId);

        Task<List<JobAttachmentResponse>> GetProjectFilesList(string[] fileIds, string projectId);

        Task<bool> DownloadFileAsync(string filePath, string downloadUrl);

        Task<bool> DeleteJob(string jobTrnId, string projectTrnId, string eTag);

        Task<JobItemResponse> UpdateJob(string jobTrnId, string projectTrnId, string eTag, object updatedResponse);

        Task<JobItemResponse> PatchJob(string jobTrnId, string projectTrnId, string eTag, object data);

        Task<List<UploadReply>> UploadAttachments(string jobTrnId, string projectTrnId, List<string> filePaths);

        Task<List<JobAttachmentResponse>> AddJobAttachments(string jobTrnId, string projectTrnId, string eTag, List<JobAttachmentInput> fileTrns);

        Task DeleteJobAttachment(string jobId, string projectId, string attachmentId, string eTag);

        Task DownloadJobPackage(JobPackageDownloadParam param);
    }
}
