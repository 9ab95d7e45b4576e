namespace Fusion
{
    /// <summary>
    /// A store of string values by key; setting null removes the key.
    /// </summary>
    public interface IKeyValueStore
    {
        /// <summary>
        /// Write-only. A null value removes the key instead of storing it.
        /// </summary>
        string this[string key] { set; }
    }
}
