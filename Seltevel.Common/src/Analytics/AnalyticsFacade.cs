namespace Seltevel.Common.Analytics
{
    using Autofac;
    using TDCAFAnalytics;
    using TDCAFAnalytics.Interface;

    /// <summary>
    /// Sends the program's usage events to the analytics context of the program's container.
    /// </summary>
    public static class AnalyticsFacade
    {
        public static IContainer Container { get; set; }

        public static void SendProjectCreateEvent(long elapsedMilliseconds, string location)
        {
            Send(new ProjectInfo(Constants.EVENT_CREATE) { LoadTime = elapsedMilliseconds, RegionalPod = location });
        }

        public static void SendProjectListLoadEvent(long elapsedMilliseconds)
        {
            Send(new ProjectInfo(Constants.EVENT_LOAD) { LoadTime = elapsedMilliseconds });
        }

        public static void SendProjectOpenEvent(long elapsedMilliseconds)
        {
            Send(new ProjectInfo(Constants.EVENT_OPEN) { LoadTime = elapsedMilliseconds });
        }

        public static void SendAttributeLimitEvent(string attributeName)
        {
            Send(new ProjectInfo(Constants.EVENT_EXCEED_FILE_ATTRIBUTE) { AttributeName = attributeName });
        }

        public static void SendJobCreateEvent(long elapsedMilliseconds)
        {
            Send(new JobInfo(Constants.EVENT_CREATE, Constants.GROUP_JOB) { LoadTime = elapsedMilliseconds });
        }

        public static void SendExistingJobCreateEvent()
        {
            Send(new JobInfo(Constants.EVENT_FROM_EXISTING_JOB, Constants.GROUP_JOB));
        }

        public static void SendDownloadAllJobsEvent()
        {
            Send(new JobInfo(Constants.EVENT_DOWNLOAD_ALL_JOBS, Constants.GROUP_JOB));
        }

        public static void SendJobStatusChangedEvent()
        {
            Send(new JobInfo(Constants.EVENT_JOB_STATUS, Constants.GROUP_JOB));
        }

        public static void SendReworkEvent()
        {
            Send(new JobInfo(Constants.EVENT_REWORK, Constants.GROUP_JOB));
        }

        public static void SendSentFromTBCEvent()
        {
            Send(new JobInfo(Constants.EVENT_SENT_FROM_TBC, Constants.GROUP_TBC));
        }

        public static void SendPipelineCreatedEvent()
        {
            Send(new JobInfo(Constants.EVENT_CREATE, Constants.GROUP_PIPELINES));
        }

        public static void SendPipelineReportsEvent()
        {
            Send(new JobInfo(Constants.EVENT_REPORTS, Constants.GROUP_PIPELINES));
        }

        public static void SendUserInfoEvent(string country, string city, bool internalUser)
        {
            Send(new UserInfo { Country = country ?? string.Empty, City = city ?? string.Empty, InternalUser = internalUser });
        }

        private static void Send(IAnalytics analytics)
        {
            if (Container != null && Container.TryResolve(out AnalyticsContext context))
            {
                context.AddEventAsync(analytics.Event);
            }
        }
    }
}
