namespace Seltevel.ProjectsSync.Model
{
    /// <summary>
    /// How often a project is downloaded.
    /// </summary>
    public enum SyncFrequency
    {
        /// <summary>
        /// Only when the user asks.
        /// </summary>
        Manual,

        /// <summary>
        /// Each time the interval has passed.
        /// </summary>
        Periodic,

        /// <summary>
        /// Once a day.
        /// </summary>
        Daily,
        /// <summary>
        /// An alias with the same value as Manual; a switch can use only one of the two.
        /// </summary>
        MANUAL = Manual
    }
}
