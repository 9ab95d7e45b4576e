namespace Fusion
{
    /// <summary>
    /// Keeps what is needed to restore the state of the application after a catastrophic error.
    /// </summary>
    public interface IRecovery
    {
        /// <summary>
        /// Stores a value under the key, for use in restoring the application.
        /// </summary>
        string this[string key] { set; }
    }
}
