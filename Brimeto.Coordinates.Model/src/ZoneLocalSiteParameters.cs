using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Site calibration values. IsNullSite treats a GroundScalefactor of 0 as unset.
    /// </summary>
    public class ZoneLocalSiteParameters : ICloneable
    {
        /// <summary>
        /// Gets or sets the northing offset.
        /// </summary>
        /// <value>
        /// The northing offset.
        /// </value>
        public double NorthingOffset { get; set; } = 0.0;
        /// <summary>
        /// Gets or sets the easting offset.
        /// </summary>
        /// <value>
        /// The easting offset.
        /// </value>
        public double EastingOffset { get; set; } = 0.0;
        /// <summary>
        /// Gets or sets the ground scalefactor.
        /// </summary>
        /// <value>
        /// The ground scalefactor.
        /// </value>
        public double GroundScalefactor { get; set; } = 0.0;

        /// <summary>
        /// Gets or sets the location latitude.
        /// </summary>
        /// <value>
        /// The location latitude.
        /// </value>
        public double? LocationLatitude { get; set; } = null;
        /// <summary>
        /// Gets or sets the location longitude.
        /// </summary>
        /// <value>
        /// The location longitude.
        /// </value>
        public double? LocationLongitude { get; set; } = null;
        /// <summary>
        /// Gets or sets the height of the location.
        /// </summary>
        /// <value>
        /// The height of the location.
        /// </value>
        public double? LocationHeight { get; set; } = null;

        /// <summary>
        ///  Compute scalefactor from location and height
        /// </summary>
        /// <value>
        ///    <c>true</c> if this instance is ground scale factor computed; otherwise, <c>false</c>.
        /// </value>
        public bool? IsGroundScaleFactorComputed { get; set; } = null;

        /// <summary>
        /// Gets a value indicating whether this instance is a null site.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is a null site; otherwise, <c>false</c>.
        /// </value>
        public bool IsNullSite
        {
            get
            {
                    // IsGroundScaleFactorComputed is not considered, so a site with only that flag
                    // set is still a null site.
                    return NorthingOffset == 0 &&
                           EastingOffset == 0 &&
                           GroundScalefactor == 0 &&
                           LocationLatitude == null &&
                           LocationLongitude == null &&
                           LocationHeight == null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                // A null flag takes the same branch as false.
                if (IsGroundScaleFactorComputed == true)
                {
                    // When computed, all three location values are required and GroundScalefactor
                    // is ignored.
                    return LocationLatitude != null &&
                           LocationLongitude != null &&
                           (LocationHeight != null);
                }
                else
                {
                    // Otherwise the given factor must lie in [0.75, 1.25]. The default 0 fails,
                    // and a null site also fails the other branch, so a null site is never valid.
                    return GroundScalefactor >= 0.75 && GroundScalefactor <= 1.25;
                }           
            }
        }


        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Every field is a value or nullable value, so this member-wise copy shares nothing
            // with the source.
            ZoneLocalSiteParameters clone = new ZoneLocalSiteParameters
            {
                NorthingOffset = NorthingOffset,
                EastingOffset = EastingOffset,
                LocationLatitude = LocationLatitude,
                LocationLongitude = LocationLongitude,
                LocationHeight = LocationHeight,
                IsGroundScaleFactorComputed = IsGroundScaleFactorComputed,
                GroundScalefactor = GroundScalefactor
            };
            return clone;
        }

        #endregion     
     
        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            ZoneLocalSiteParameters p = obj as ZoneLocalSiteParameters;
            if (p == null)
                return false;
            // Numbers compare approximately, the flag exactly.
            bool ok = NorthingOffset.ApproxEqual(p.NorthingOffset) &&
                EastingOffset.ApproxEqual(p.EastingOffset) &&
                GroundScalefactor.ApproxEqual(p.GroundScalefactor) &&
                LocationLatitude.ApproxEqual(p.LocationLatitude) &&
                LocationLongitude.ApproxEqual(p.LocationLongitude) &&
                LocationHeight.ApproxEqual(p.LocationHeight) &&
                IsGroundScaleFactorComputed == p.IsGroundScaleFactorComputed;
            return ok;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Only nullness and the flag are hashed, since approximately equal numbers may differ
            // in their bits. Equal instances therefore always share a hash.
            int hashCode = 1848903807;
            hashCode = hashCode * -1521134295 + this.LocationLatitude.HasValue.GetHashCode();
            hashCode = hashCode * -1521134295 + this.LocationLongitude.HasValue.GetHashCode();
            hashCode = hashCode * -1521134295 + this.LocationHeight.HasValue.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<bool?>.Default.GetHashCode(this.IsGroundScaleFactorComputed);
            return hashCode;
        }
    }

}
