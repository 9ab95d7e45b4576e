/*
 * Page of job items with a page index and total count, both kept as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Seltevel.Common.JobService.Response
{
    public class GetJobsListResponse
    {      
        public string pageIndex;
        public string totalItems;
        public List<JobItemResponse> items;
    }
}
