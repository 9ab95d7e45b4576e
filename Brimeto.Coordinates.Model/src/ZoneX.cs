using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Zone with guaranteed ID
    /// </summary>
    public class ZoneX : ICloneable
    {
        #region Properties
        /// <summary>
        /// Gets or sets the zone system id.
        /// </summary>
        /// <value>
        /// The zone system id.
        /// </value>
        public int ZoneSystemId { get; set; }

        /// <summary>
        /// Gets or sets the type of the zone.
        /// </summary>
        /// <value>
        /// The type of the zone.
        /// </value>
        public ZoneType ZoneType { get; set; }

        /// <summary>
        /// Gets or sets the name of the zone.
        /// </summary>
        /// <value>
        /// The name of the zone.
        /// </value>
        public string ZoneName { get; set; }

        /// <summary>
        /// Gets or sets the name of the zone group.
        /// </summary>
        /// <value>
        /// The name of the zone group.
        /// </value>
        public string ZoneGroupName { get; set; }

        /// <summary>
        /// Gets or sets the default datum system id.
        /// </summary>
        /// <value>
        /// The default datum system id.
        /// </value>
        public int? DefaultDatumSystemId { get; set; }

        /// <summary>
        /// Gets or sets the default geoid system id.
        /// </summary>
        /// <value>
        /// The default geoid system id.
        /// </value>
        public int? DefaultGeoidSystemId { get; set; }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            // Copies all six fields that Equals compares, so the clone is always Equal to this
            // instance; strings are immutable, so sharing them between copies is harmless.
            ZoneX zx = new ZoneX
            {
                ZoneSystemId = this.ZoneSystemId,
                ZoneType = this.ZoneType,
                ZoneName = this.ZoneName,
                ZoneGroupName = this.ZoneGroupName,
                DefaultDatumSystemId = DefaultDatumSystemId,
                DefaultGeoidSystemId = DefaultGeoidSystemId
            };
            return zx;
        }

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Null and objects that are not ZoneX compare unequal.
            ZoneX zx2 = obj as ZoneX;
            if (zx2 == null)
                return false;
            // Must cover exactly the fields hashed in GetHashCode; a new field goes in both. Names
            // compare ordinally and case-sensitively, and two null ids count as equal.
            return this.ZoneSystemId == zx2.ZoneSystemId &&
                   this.ZoneType == zx2.ZoneType &&
                   this.ZoneName == zx2.ZoneName &&
                   this.ZoneGroupName == zx2.ZoneGroupName &&
                   this.DefaultDatumSystemId == zx2.DefaultDatumSystemId &&
                   this.DefaultGeoidSystemId == zx2.DefaultGeoidSystemId;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Mixes the same six fields as Equals. The multiplications wrap silently in the
            // default unchecked context, and a null name or id contributes zero. All properties
            // are mutable, so changing one after the instance is in a hash set or dictionary key
            // makes it unfindable.
            int hashCode = -1552200542;
            hashCode = hashCode * -1521134295 + this.ZoneSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + this.ZoneType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ZoneName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ZoneGroupName);
            hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(this.DefaultDatumSystemId);
            hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(this.DefaultGeoidSystemId);
            return hashCode;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Null and empty names are treated alike. For example, group "A" and name "B" give "A
            // - B", only name "B" gives "B", and neither gives "".
            string s1 = (!String.IsNullOrEmpty(ZoneGroupName)) ? ZoneGroupName : null;
            string s2 = (!String.IsNullOrEmpty(ZoneName)) ? ZoneName : null;
            // Concatenating with null yields the other part, or "" when both are null.
            if (s1 == null || s2 == null)
                return s1 + s2;
            return String.Join(" - ", s1, s2);
        }
    }
}
