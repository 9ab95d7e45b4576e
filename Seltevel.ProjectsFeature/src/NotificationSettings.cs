namespace Seltevel.ProjectsFeature
{
    /// <summary>
    /// How Connect tells the user of an activity in a project.
    /// </summary>
    public class NotificationSettings
    {
        /// <summary>
        /// The two flags are independent. With nothing stored the default is instant only.
        /// </summary>
        public bool InstantNotification { get; set; }

        public bool DailyDigestNotification { get; set; }
    }
}
