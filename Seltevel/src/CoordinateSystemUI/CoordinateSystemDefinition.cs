using System.Collections.Generic;
using Brimeto.Coordinates.Model;
using Fusion;

namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// What "Seltevel.CoordinateSystemView" returns: the picked coordinate system, the projection values the job keeps
    /// beside it, and the files it names.
    /// </summary>
    public class CoordinateSystemDefinition
    {
        public CoordinateSystem CoordinateSystem { get; set; }

        /// <summary>
        /// These lengths are kept beside CoordinateSystem rather than inside it.
        /// </summary>
        public Length ProjectionLocationHeight { get; set; }

        public Length ProjectionOriginHeight { get; set; }

        public Length ProjectionOriginElevation { get; set; }

        public Length ProjectionOriginNorthingDelta { get; set; }

        public Length ProjectionOriginEastingDelta { get; set; }

        /// <summary>
        /// Keyed by file type, so a definition holds at most one file of each type.
        /// </summary>
        public Dictionary<CoordinateSystemFileTypes, string> Files { get; set; }
    }
}
