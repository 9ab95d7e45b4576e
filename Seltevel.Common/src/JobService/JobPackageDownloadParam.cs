/*
 * Carries the options for downloading one job package: project and job ids, target paths, which
 * file kinds to include, a progress object, job name, location and linked files.
 */
namespace Seltevel.Common.JobService
{
    using Fusion;
    using Newtonsoft.Json.Linq;

    public class JobPackageDownloadParam
    {
        public string ProjectId { get; set; }

        public string JobTrnId { get; set; }

        public string JobDownloadPath { get; set; }

        public string RootDownloadPath { get; set; }

        public bool IncludeDesignFiles { get; set; }

        public bool IncludeJobFiles { get; set; } = true;

        public Progress Progress { get; set; }

        public string JobName { get; set; }

        public string Location { get; set; }

        public JArray LinkedFiles { get; set; }
    }
}
