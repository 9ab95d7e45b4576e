using System.Collections.Generic;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Base datum description. Clone copies every field here, but Equals and GetHashCode leave out
    /// the two correction flags.
    /// </summary>
    public class DatumX : System.ICloneable
    {
        /// <summary>
        /// Gets or sets the datum system identifier
        /// </summary>
        public int DatumSystemId { get; set; }
        /// <summary>
        /// Gets or sets the datum type
        /// </summary>
        public DatumType DatumType { get; set; }
        /// <summary>
        /// Gets or sets the datum name
        /// </summary>
        public string DatumName { get; set; }
        /// <summary>
        /// Gets or sets the datum preferred area in kilometers squared.
        /// </summary>
        public double? Area { get; set; }
        /// <summary>
        /// Gets or sets the datum extents
        /// </summary>
        public Extents Extents { get; set; }
        /// <summary>
        /// Gets or sets whether the datum's transformation corrects horizontal positions
        /// </summary>
        public bool m_bSupports2DCorrections { get; set; }
        /// <summary>
        /// Gets or sets whether the datum's transformation corrects heights as well
        /// </summary>
        public bool m_bSupports3DCorrections { get; set; }
        /// <summary>
        /// Object with a copy of the link to the data member to support this interface
        /// </summary>
        /// <returns>A new instance of the DatumX</returns>
        public virtual object Clone()
        {
            // Extents is cloned so the copy can be changed without touching the source. Subclasses
            // override this to copy their own fields.
            return new DatumX()
            {
                DatumSystemId = this.DatumSystemId,
                DatumType = this.DatumType,
                DatumName = this.DatumName,
                Area = this.Area,
                Extents = (Extents)this.Extents?.Clone(),
                m_bSupports2DCorrections = this.m_bSupports2DCorrections,
                m_bSupports3DCorrections = this.m_bSupports3DCorrections
            };
        }

        /// <summary>
        /// Overridden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is DatumX datum)
            {
                // Area is compared approximately, while identifiers, type and name must match
                // exactly.
                return this.DatumSystemId == datum.DatumSystemId
                    && this.DatumType == datum.DatumType
                    && this.DatumName == datum.DatumName
                    && this.Area.ApproxEqual(datum.Area, 8)
                    && EqualityComparer<Extents>.Default.Equals(this.Extents, datum.Extents);
            }
            return false;
        }
        /// <summary>
        /// Overriden GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The arithmetic relies on the unchecked default; overflow wraps instead of throwing.
            var hashCode = 466418877;
            hashCode = hashCode * -1521134295 + this.DatumSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + this.DatumType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.DatumName);
            hashCode = hashCode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(this.Area);
            hashCode = hashCode * -1521134295 + EqualityComparer<Extents>.Default.GetHashCode(this.Extents);
            return hashCode;
        }
        /// <summary>
        /// Gets a string representation of this item
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty name and an Unknown type both count as missing.
            string name = !string.IsNullOrEmpty(this.DatumName) ? this.DatumName : null;
            string type = this.DatumType != DatumType.Unknown ? this.DatumType.FirstName() : null;
            // When both are present they are joined by " - ". When only one is present it stands
            // alone. When neither is present the result is "", because null + null concatenates to
            // an empty string.
            return name == null || type == null
                ? name + type
                : string.Join(" - ", name, type);
        }
    }
}
