namespace Seltevel.Common
{
    using System;

    /// <summary>
    /// The project was deleted in the cloud.
    /// </summary>
    public class ProjectDeletedException : Exception
    {
        public ProjectDeletedException(string message)
            : base(message)
        {
        }
    }
}
