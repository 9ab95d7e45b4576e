namespace Seltevel.Common
{
    using System.Threading.Tasks;

    public static class TaskExtensions
    {
        /// <summary>
        /// Logs the failure of a finished task.
        /// </summary>
        public static void LogErrors(this Task task, ILogger logger, string message)
        {
            if (task.IsFaulted)
            {
                logger.Error(message, task.Exception.GetBaseException());
            }
        }
    }
}
