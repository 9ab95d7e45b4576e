namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// The client of the map tile service.
    /// </summary>
    public interface IBrimetoMapsClient
    {
        /// <summary>
        /// The template may use "${name}" placeholders; BrimetoMapsTileLayer converts them.
        /// </summary>
        string GetMapTileUri();
    }
}
