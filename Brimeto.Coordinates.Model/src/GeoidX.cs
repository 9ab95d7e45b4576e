using System.Collections.Generic;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Deprecated. Please use GeoidX instead.
    /// </summary>
    [System.Obsolete("Use GeoidX")]
    public class GeoidInfo : GeoidX
    {

    }

    /// <summary>
    /// Describes a geoid model. Equals compares every member, with Extents compared approximately.
    /// </summary>
    public class GeoidX : System.ICloneable
    {
        /// <summary>
        /// Gets or sets the geoid system identifier
        /// </summary>
        public int GeoidSystemId { get; set; }
        /// <summary>
        /// Gets or sets the geoid name
        /// </summary>
        public string GeoidName { get; set; }
        /// <summary>
        /// Gets or sets the geoid file name
        /// </summary>
        public string GeoidFileName { get; set; }

        /// <summary>
        /// Gets or sets the EPSG associated with the datum
        /// </summary>
        public int? DatumEPSG { get; set; }
        /// <summary>
        /// Gets or sets the EPSG
        /// </summary>
        public int? EPSG { get; set; }
        /// <summary>
        /// Gets or sets the geoid internal name (GGF filename).
        /// </summary>
        public string GeoidInternalName { get; set; }
        /// <summary>
        /// Gets or sets the geoid extents
        /// </summary>
        public Extents Extents { get; set; }
        /// <summary>
        /// Gets the geoid's identifier: its internal name
        /// </summary>
        public string Identifier => GeoidInternalName ?? string.Empty;

        /// <summary>
        /// Gets the geoid of a coordinate system, or this geoid when the system has none
        /// </summary>
        public GeoidX For(CoordinateSystem coordinateSystem)
        {
            // A null coordinate system and a system whose GeoidInfo is null both give this geoid.
            return coordinateSystem?.GeoidInfo ?? this;
        }

        /// <summary>
        /// Object with a copy of the link to the data member to support this interface
        /// </summary>
        /// <returns>A new instance of the GeoidX</returns>
        public virtual object Clone()
        {
            // Extents is cloned so that changing the copy's box leaves this one unchanged, and the
            // other members are strings and numbers. Clone builds a GeoidX even when called on a
            // GeoidInfo.
            return new GeoidX()
            {
                GeoidSystemId = this.GeoidSystemId,
                GeoidName = this.GeoidName,
                GeoidFileName = this.GeoidFileName,
                GeoidInternalName = this.GeoidInternalName,
                DatumEPSG = this.DatumEPSG,
                EPSG = this.EPSG,
                Extents = (Extents)this.Extents?.Clone()
            };
        }

        /// <summary>
        /// Overridden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any GeoidX subclass is accepted, so a GeoidInfo equals a GeoidX with the same
            // values.
            if (obj is GeoidX geoid)
            {
                // Names compare exactly and case-sensitively. The nullable EPSG values match only
                // when both are null or both hold the same number.
                return this.GeoidSystemId == geoid.GeoidSystemId
                    && this.GeoidName == geoid.GeoidName
                    && this.GeoidFileName == geoid.GeoidFileName
                    && this.GeoidInternalName == geoid.GeoidInternalName
                    && this.DatumEPSG == geoid.DatumEPSG
                    && this.EPSG == geoid.EPSG
                    && EqualityComparer<Extents>.Default.Equals(this.Extents, geoid.Extents);
            }
            return false;
        }
        /// <summary>
        /// Overriden GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            var hashCode = -58021703;
            // Arithmetic wraps on overflow in the default unchecked context, which this
            // multiply-and-add combine depends on.
            hashCode = hashCode * -1521134295 + this.GeoidSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.GeoidName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.GeoidFileName);
            hashCode = hashCode * -1521134295 + this.DatumEPSG.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EPSG.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.GeoidInternalName);
            // Extents always hash to one constant, so the box never changes this hash.
            hashCode = hashCode * -1521134295 + EqualityComparer<Extents>.Default.GetHashCode(this.Extents);
            return hashCode;
        }
    }
}
