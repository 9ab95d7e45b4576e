/*
 * Describes a datum whose corrections come from an RTCM grid file, adding only the grid file name
 * to the base datum data. Equality and hashing compare that name without its folder or extension
 * and ignoring case, so the same grid named from different folders counts as equal.
 */
using System;
using System.IO;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Used for datums built from an RTCM corrections (.rtd) file
    /// </summary>
    public class RtcmDatumInfo : DatumInfo
    {
        public RtcmDatumInfo()
        {
            this.DatumType = DatumType.RtcmDatum;
        }
        /// <summary>
        /// Gets or sets the RTCM datum grid file name
        /// </summary>
        public string RtdFileName { get; set; }

        public override object Clone()
        {
            // MemberwiseClone would leave both copies sharing one Extents object, so the next line
            // clones it separately; a null Extents stays null.
            var clone = (RtcmDatumInfo)MemberwiseClone();
            clone.Extents = (Extents)this.Extents?.Clone();
            return clone;
        }

        public override bool Equals(object obj)
        {
            return obj is RtcmDatumInfo datum
                && base.Equals(obj)
                && string.Equals(Path.GetFileNameWithoutExtension(this.RtdFileName), Path.GetFileNameWithoutExtension(datum.RtdFileName), StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            var name = Path.GetFileNameWithoutExtension(this.RtdFileName);
            // The hash uses the same reduced, case-insensitive name as Equals, so C:\grids\NZ.rtd
            // and nz.RTD hash alike; a null file name adds 0.
            return base.GetHashCode() * -1521134295 + (name == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(name));
        }
    }
}
