namespace Seltevel.Common
{
    using System;

    /// <summary>
    /// The things a licence limits; the program reports each limit reached once.
    /// </summary>
    [Flags]
    public enum LicenseLimitType
    {
        None = 0,
        ProjectCreation = 1,
        ProjectUserInvitation = 2,
        ProjectStorage = 4,
        MaxProjects = 8,
        SyncProject = 16,
        FileAttachment = 32,
        AndroidUser = 64,
        USER = 128
    }
}
