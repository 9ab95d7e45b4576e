using System;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Vertical adjustment parameters; all fields zero means no adjustment.
    /// </summary>
    public class ZoneVerticalAdjustment : ICloneable
    {
        /// <summary>
        /// Gets or sets the constant adjustment.
        /// </summary>
        /// <value>
        /// The constant adjustment.
        /// </value>
        public double ConstantAdjustment { get; set; }

        /// <summary>
        /// Gets or sets the east coordinate of the origin for the calibration area. In metres.
        /// </summary>
        /// <value>
        /// The east coordinate of the origin for the calibration area.  In metres.
        /// </value>
        public double OriginEast { get; set; }

        /// <summary>
        /// Gets or sets the north coordinate of the origin for the calibration area. In metres.
        /// </summary>
        /// <value>
        /// The north coordinate of the origin for the calibration area. In metres.
        /// </value>
        public double OriginNorth { get; set; }

        /// <summary>
        /// Gets or sets the east dimension of the slopes for the calibration area.
        /// </summary>
        /// <value>
        /// The east dimension of the slopes for the calibration area.
        /// </value>
        public double SlopeEast { get; set; }
        
        /// <summary>
        /// Gets or sets the north dimension of the slopes for the calibration area.
        /// </summary>
        /// <value>
        /// The north dimension of the slopes for the calibration area.
        /// </value>
        public double SlopeNorth { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is null adjustment.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is null adjustment; otherwise, <c>false</c>.
        /// </value>
        public bool IsNullAdjustment {
            get
            {
                // These are exact zero checks, unlike Equals, which compares approximately. A tiny
                // non-zero value makes this false.
                return OriginEast == 0 &&
                OriginNorth == 0 &&
                SlopeEast == 0 &&
                SlopeNorth == 0 &&
                ConstantAdjustment == 0;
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
            // All fields are values, so the copy is independent of the source.
            ZoneVerticalAdjustment clone = new ZoneVerticalAdjustment
            {
                ConstantAdjustment = ConstantAdjustment,
                OriginEast = OriginEast,
                OriginNorth = OriginNorth,
                SlopeEast = SlopeEast,
                SlopeNorth = SlopeNorth,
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
            ZoneVerticalAdjustment p = obj as ZoneVerticalAdjustment;
            if (p == null)
                return false;
            // Every field compares approximately through ApproxEqual.
            bool ok = ConstantAdjustment.ApproxEqual(p.ConstantAdjustment) &&
                OriginEast.ApproxEqual(p.OriginEast) &&
                OriginNorth.ApproxEqual(p.OriginNorth) &&
                SlopeEast.ApproxEqual(p.SlopeEast) &&
                SlopeNorth.ApproxEqual(p.SlopeNorth); 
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
            // A constant keeps approximately equal instances hashing alike, since any hash built
            // from the doubles could split them. All instances share one bucket.
            return -484162482;
        }
    }
}
