namespace Seltevel.Common
{
    using System;
    using Brimeto.Connect.Client;

    public static class ExceptionExtension
    {
        private const string ProjectDeleted = "PROJECT_DELETED";

        /// <summary>
        /// Determines whether the exception says that the project was deleted in the cloud.
        /// </summary>
        public static bool isProjectDeleted(this Exception exception)
        {
            var baseException = exception?.GetBaseException();
            return baseException is ProjectDeletedException
                || (baseException is InvalidServiceOperationException serviceException && serviceException.ErrorCode == ProjectDeleted);
        }
    }
}
