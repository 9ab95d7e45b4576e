namespace Seltevel.OtherAPIs
{
    /// <summary>
    /// A global reference frame of the coordinates service: its realization (e.g. ITRF2014) and epoch.
    /// </summary>
    public class ReferenceFrame
    {
        /// <summary>
        /// The realization name, e.g. ITRF2014, as the service reports it.
        /// </summary>
        public string Realization { get; set; }

        /// <summary>
        /// The epoch is kept as text, in the form the service gives.
        /// </summary>
        public string ReferenceEpoch { get; set; }
    }
}
