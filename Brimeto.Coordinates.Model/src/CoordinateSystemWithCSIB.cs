using System.Collections.Generic;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Represents a CoordinateSystemWithCSID information.
    /// </summary>
    public class CoordinateSystemWithCSIB : System.ICloneable
    {
        /// <summary>
        /// Gets or sets the coordinate System
        /// </summary>
        public CoordinateSystem CoordinateSystem { get; set; }
        /// <summary>
        /// Gets or sets the array of bytes which corresponds to Csib
        /// </summary>
        public sbyte[] Csib { get; set; }

        /// <summary>
        /// Object with a copy of the link to the data member to support this interface
        /// </summary>
        /// <returns>A new instance of the CoordinateSystemWithCSIB</returns>
        public object Clone()
        {
            // The clone shares nothing with the source. The system goes through its own Clone, and
            // Array.Clone copies the sbyte values. A null source member stays null.
            return new CoordinateSystemWithCSIB()
            {
                CoordinateSystem = (CoordinateSystem)this.CoordinateSystem?.Clone(),
                Csib = (sbyte[])this.Csib?.Clone()
            };
        }

        /// <summary>
        /// Overridden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is CoordinateSystemWithCSIB coordSys)
            {
                // Csib compares element by element, so two distinct arrays holding the same bytes
                // are equal.
                return EqualityComparer<CoordinateSystem>.Default.Equals(this.CoordinateSystem, coordSys.CoordinateSystem)
                    && System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(this.Csib, coordSys.Csib);
            }
            return false;
        }
        /// <summary>
        /// Overriden GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            var hashCode = 1360903110;
            // The array is hashed with the same structural comparer that Equals uses, so equal
            // byte contents give equal hashes.
            hashCode = hashCode * -1521134295 + EqualityComparer<CoordinateSystem>.Default.GetHashCode(this.CoordinateSystem);
            hashCode = hashCode * -1521134295 + System.Collections.StructuralComparisons.StructuralEqualityComparer.GetHashCode(this.Csib);
            return hashCode;
        }
    }
}
